/*
 * Runs a counting game: crates cross the screen at a fixed interval, and the player selects a
 * number button, then clicks a crate whose full bottles match it. InvokeRepeating calls putQ to
 * spawn and tween each crate. crateClick checks the selection against the crate's FullBottles, and
 * crateDone charges a life when a crate leaves with its number still hidden. When goodAnswers
 * reaches endGameAtGoodAnswers, spawning stops and the game ends GOOD once the success effect
 * finishes; running out of lives ends it BAD.
 */
using UnityEngine;
using EduUtils.Events;
using EduUtils.GameUtil;
using RandomizerRules = EduUtils.GameUtil.RandomizerRules;
using EduUtils.Visual;
using DG.Tweening;

public class MilkCounter : EduUtils.Interface.MainGameScript
{
    public LifeHUD lifeHUD;

    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;

    public ParticleSystemCleaner goodEffectPrefab, badEffectPrefab;

    public MilkCrate cratePrefab;

    public Transform spawnPosition, targetPosition;

    public float crateSpawnInterval;

    [ReadOnly]
    public int goodAnswers;

    public int endGameAtGoodAnswers = 10;

    [ReadOnly]
    public int cratesOnScreen;

    private Randomizer bottlesToShow = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(1, 5);

    private TimeCalculator tCalc = new TimeCalculator(new Vector3(19.18f, 0), new Vector3(-19.18f, 0), 32);

    public GameObject[] numberButtons;

    [ReadOnly]
    public int currentSelection = -1;

    public bool canClick;

    [ReadOnly]
    public bool canGenerate = true;

    EduUtils.Sound.SoundManager sManager;

    EduUtils.Sound.SoundClip goodFXClip, badFXClip, clickFXClip;

    void Start()
    {
        EduUtils.Sound.SoundManager.reset();
        sManager = EduUtils.Sound.SoundManager.getInstance();

        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");



        // putQ is invoked by its name string, so the method name must stay as written.
        InvokeRepeating("putQ", 1, crateSpawnInterval); //First shows up at 1 second

        foreach(GameObject button in numberButtons)
        {
            button.AddComponent<MouseEventSystem>().MouseEvent += numberButtonClick;
        }
    }

    private void numberButtonClick(GameObject target, MouseEventType type)
    {
        if(type == MouseEventType.OnMouseDown && canClick)
        {
            sManager.Play(clickFXClip);

            //Resetting all the buttons so they are all unpressed
            foreach (GameObject button in numberButtons)
            {
                // Every button goes back to the raised y of 5.01 before the clicked one is lowered
                // to 3.86.
                Vector3 pos = button.transform.position;
                pos.y = 5.01f;
                button.transform.position = pos;
            }

            // The number is the last character of the button's name, so each name must end in a
            // digit or int.Parse throws. Example: a name ending in "3" selects 3.
            int clickedNumber = int.Parse(target.name.Substring(target.name.Length - 1));

            // Clicking the selected button again clears the selection, leaving every button
            // raised.
            if (clickedNumber == currentSelection)
            {
                currentSelection = -1;
                return;
            }

            currentSelection = clickedNumber;

            //Pressing the currently selected button
            Vector3 p = target.transform.position;
            p.y = 3.86f;
            target.transform.position = p;
        }
    }


    /// <summary>
    /// Each call spawns one crate at spawnPosition with a random full-bottle count and tweens it
    /// linearly to targetPosition, calling crateDone on arrival.
    /// </summary>
    void putQ()
    {
        if(!canGenerate)
        {
            CancelInvoke();
            return;
        }

        MilkCrate tempCrate = Instantiate<MilkCrate>(cratePrefab);
        tempCrate.transform.position = spawnPosition.transform.position;

        // The travel time is computed by tCalc from the spawn and target positions.
        float travelTime = tCalc.calcTime(spawnPosition.position, targetPosition.position);

        tempCrate.FullBottles = bottlesToShow.getRandom();

        tempCrate.transform.DOMove(targetPosition.position, travelTime).SetEase(Ease.Linear).OnComplete(()=>{
            crateDone(tempCrate);
        });

        tempCrate.gameObject.AddComponent<MilkCrateEvent>().MouseEvent += crateClick;
        cratesOnScreen += 1;
        // Input first opens when the first crate appears.
        canClick = true;
    }

    private void crateClick(MilkCrate target, MouseEventType type)
    {
        if (type == MouseEventType.OnMouseDown)
        {
            // A click counts only with a number selected, on a crate not yet answered, while input
            // is open.
            if (target.canClick && currentSelection != -1 && canClick == true)
            {
                ParticleSystemCleaner spawnEffect = null;
                if (currentSelection == target.FullBottles)
                {
                    // Revealing the number marks the crate as answered, and crateDone reads it to
                    // decide whether the exit costs a life.
                    target.number.gameObject.SetActive(true);
                    UnityEngine.Debug.Log("Good click");

                    sManager.Play(goodFXClip);

                    goodAnswers += 1;
                    target.canClick = false;

                    spawnEffect = Instantiate(goodEffectPrefab, target.number.transform.position, Quaternion.identity);
                    
                    // On the winning answer, all tweens pause and spawning stops; the game ends
                    // only in goodEffectDone, when the effect finishes.
                    if (goodAnswers == endGameAtGoodAnswers)
                    {
                        DOTween.PauseAll();
                        canGenerate = false;
                        CancelInvoke();
                        spawnEffect.ParticleSystemDone += goodEffectDone;
                    }
                    else
                    {
                        //Resetting all the buttons so they are all unpressed
                        foreach (GameObject button in numberButtons)
                        {
                            Vector3 pos = button.transform.position;
                            pos.y = 5.01f;
                            button.transform.position = pos;
                        }

                        currentSelection = -1;
                    }
                }
                else
                {
                    // Each wrong number costs a life once per crate; repeating the same wrong
                    // guess on that crate does nothing.
                    if (target.canClickBad(currentSelection))
                    {
                        spawnEffect = Instantiate(badEffectPrefab, target.number.transform.position, Quaternion.identity);
                        UnityEngine.Debug.Log("Bad click!");


                        sManager.Play(badFXClip);


                        if (lifeHUD.decreaseLifes() == 0)
                        {
                            UnityEngine.Debug.Log("END GAME BAD");
                            canClick = false;
                            DOTween.KillAll();
                            CancelInvoke();
                            die((int)EduUtils.MainGameInfo.OutcomeType.BAD);
                        }
                    }
                }

                if (spawnEffect != null)
                {
                    // Parenting the effect to the crate makes it travel with the crate.
                    spawnEffect.transform.parent = target.transform;
                    spawnEffect.transform.localPosition = Vector3.zero;
                }
            }
        }
    }

    private void goodEffectDone(ParticleSystemEvent target)
    {
        UnityEngine.Debug.Log("end game good");
        canClick = false;
        DOTween.KillAll();
        CancelInvoke();
        die((int)EduUtils.MainGameInfo.OutcomeType.GOOD);
    }

    /// <summary>
    /// A crate that arrives with its number still hidden was never answered, so it costs a life;
    /// the crate is destroyed in both cases.
    /// </summary>
    private void crateDone(MilkCrate crate)
    {
        cratesOnScreen -= 1;

        //bad exit
        if (!crate.number.gameObject.activeSelf)
        {
            UnityEngine.Debug.Log("bad Exit!");

            if (!crate.number.gameObject.activeSelf)
            {
                UnityEngine.Debug.Log("No number on crate, take life");
                sManager.Play(badFXClip);


                if (lifeHUD.decreaseLifes() == 0)
                {
                    UnityEngine.Debug.Log("END GAME BAD");
                    canClick = false;
                    DOTween.KillAll();
                    CancelInvoke();
                    die((int)EduUtils.MainGameInfo.OutcomeType.BAD);
                }
            }
        }
        else
        {
            UnityEngine.Debug.Log("Good exit");
        }

        crate.transform.DOKill();
        Destroy(crate.gameObject);
    }
}
