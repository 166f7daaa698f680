/*
 * Runs a timed colour-matching round: one repeating timer picks a target colour and shows it on
 * the monitor, and another spawns pairs of papers that slide across the screen, each showing
 * either that colour or a different one. Clicking a paper whose child index equals goodPaperIndex
 * scores a point and flies it away, and clicking any other paper costs a life. goodPaperIndex is
 * shared by both timers and the click handler, so a paper is judged by the colour that is current
 * when it is clicked, not when it spawned. The round ends with die(Victory) at ScoreToWin points
 * or die(Dead) when lives run out.
 */
using DG.Tweening;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Visual;
using EduUtils.Sound;
using EduUtils.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DryingPaper : MainGameScript
{
    public LifeHUD lifeHUD;

    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip dryingFX;

    /// <summary>
    /// Seconds between monitor colour changes, used as the InvokeRepeating period.
    /// </summary>
    public float changeMonitorColorTime = 10f;
    /// <summary>
    /// Passed to DOMoveX as the tween duration in seconds, so a larger value makes papers cross
    /// more slowly.
    /// </summary>
    public float paperMoveSpeed = 10f;
    /// <summary>
    /// Seconds between paper pairs.
    /// </summary>
    public float spawnPaperSpeed = 2f;

    [ReadOnly]public int score = 0;
    public int ScoreToWin = 30;

    public GameObject paperPrefab;
    public GameObject monitorHighlight;
    public ObjectSequence monitorColor;
    public Transform[] spawnPoints;
    public Transform goodPaperPositionToFly;


    public bool canClick;

    private TimeCalculator timeCalc = new TimeCalculator(1, 0.1f);
    private Randomizer rndPaperColor;
    private Randomizer rndMonitorColor;
    private int goodPaperIndex;
    
    /// <summary>
    /// Papers that were already clicked wrongly. PaperClicked ignores them, so one wrong paper
    /// costs at most one life, and DestroyPaper drops each entry when its paper is destroyed.
    /// </summary>
    private List<GameObject> clickedPapers;

    //Sound variables
    SoundManager sManager;
    SoundClip goodFXClip;
    SoundClip badFXClip;
    SoundClip dryingFXClip;

    // Start is called before the first frame update
    void Start()
    {
        // Loading sounds
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        dryingFXClip = sManager.addSound(dryingFX, "SFX");

        // Both randomizers start at 1, and their callers subtract 1 to turn each draw into a child
        // index.
        rndPaperColor = new Randomizer(1, 15, false);
        rndMonitorColor = new Randomizer(1, monitorColor.children.Length, false);
        PutQ();
    }

    private void PutQ()
    {
        clickedPapers = new List<GameObject>();

        // Both calls repeat from time zero, so the monitor colour and the first pair appear as
        // soon as the round starts.
        InvokeRepeating("ChangeMonitorColor", 0, changeMonitorColorTime);
        InvokeRepeating("SpawnPaper", 0, spawnPaperSpeed);
        canClick = true;
    }

    private void SpawnPaper()
    {
        GameObject[] papers = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            papers[i] = Instantiate(paperPrefab, spawnPoints[i].position, Quaternion.identity);
            ObjectSequence seq = papers[i].GetComponent<ObjectSequence>();

            // About half of the papers get the current target colour.
            if (Random.value < 0.5f)
            {
                seq.setCurrentChildIndex(goodPaperIndex);
            }
            else
            {
                int index = 0;
                do
                {
                    // Draws until the index differs from the target, resetting the randomizer
                    // whenever it runs out of numbers so the loop can keep drawing.
                    if(!rndPaperColor.randomRule.hasNumbersLeft())
                    {
                        rndPaperColor.randomRule.Reset();
                    }
                    
                    index = rndPaperColor.getRandom(false) -1 ;
                } while (index == goodPaperIndex);
                seq.setCurrentChildIndex(index);
            }
            papers[i].GetOrAddComponent<MouseEventSystem>().MouseEvent += PaperClicked;
        }
        // Paper 0 slides to x = -11 and paper 1 to x = 11, and each is destroyed through
        // DestroyPaper when it arrives.
        papers[0].transform.DOMoveX(-11, paperMoveSpeed).SetEase(Ease.Linear).OnComplete(() => { DestroyPaper(papers[0]); });
        papers[1].transform.DOMoveX(11, paperMoveSpeed).SetEase(Ease.Linear).OnComplete(() => { DestroyPaper(papers[1]); });
    }

    private void DestroyPaper(GameObject paper)
    {
        clickedPapers.Remove(paper);
        Destroy(paper);
    }

    private void PaperClicked(GameObject target, MouseEventType type)
    {
        
        if (type == MouseEventType.MouseClicked && canClick && !clickedPapers.Contains(target))
        {
            if(target.GetComponent<ObjectSequence>().CurrentChildIndex == goodPaperIndex)
            {
                // Unsubscribing stops a second click on the flying paper from scoring again,
                // because good papers are never added to clickedPapers.
                target.GetComponent<MouseEventSystem>().MouseEvent -= PaperClicked;
                Debug.Log("GOOD CLICK");
                sManager.Play(goodFXClip);
                // Killing the sideways move keeps its OnComplete from destroying the paper during
                // the flight.
                target.transform.DOKill();
                target.transform.GetChild(0).gameObject.SetActive(false);
                target.transform.GetChild(1).gameObject.SetActive(false);

                float time = timeCalc.calcTime(target.transform.position, goodPaperPositionToFly.position);

                target.transform.DOMove(goodPaperPositionToFly.position, time).SetEase(Ease.Linear).OnComplete(() =>
                {
                    sManager.Play(dryingFXClip);
                });
                // Because this drop is delayed by the flight time, it starts when the flight ends,
                // and DestroyPaper then removes the paper.
                target.transform.DOMoveY(-5, 0.5f).SetEase(Ease.Linear).SetDelay(time).OnComplete(() => { DestroyPaper(target); });
                
                if (++score >= ScoreToWin)
                {
                    canClick = false;
                    // With no arguments, CancelInvoke stops both repeating calls.
                    CancelInvoke();
                    Debug.Log("END GAME GOOD");
                    die(MainScriptDieType.Victory);
                }
            }
            else
            {
                Debug.Log("BAD CLICK");
                sManager.Play(badFXClip);
                clickedPapers.Add(target);
                // A return of 0 from decreaseLifes ends the round as a loss.
                if (lifeHUD.decreaseLifes() == 0)
                {
                    Debug.Log("END GAME BAD");
                    canClick = false;
                    die(MainScriptDieType.Dead);
                }
            }
        }
    }

    private void ChangeMonitorColor()
    {
        if (!rndMonitorColor.randomRule.hasNumbersLeft())
        {
            rndMonitorColor.randomRule.Reset();
        }

        // The same 1-based-to-index conversion is used here, and the chosen index sets both the
        // monitor display and the colour that clicks are judged by.
        goodPaperIndex = rndMonitorColor.getRandom(false) - 1;
        monitorColor.setCurrentChildIndex(goodPaperIndex);
        StartCoroutine(MonitorHighlight());
    }

    IEnumerator MonitorHighlight()
    {
        monitorHighlight.SetActive(true);
        // The highlight shows for two seconds after each colour change.
        yield return new WaitForSeconds(2);
        monitorHighlight.SetActive(false);
    }
}
