using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Task RollingCheese.
/// </summary>
public class RollingCheese : MainGameScript {

    /// <summary>
    /// HUD that holds lifes
    /// </summary>
    public LifeHUD lifeHUD;
    /// <summary>
    /// FX
    /// </summary>
    public AudioClip goodFX, badFX, clickFX;
    /// <summary>
    /// Collection of cheese thad roll on start
    /// </summary>
    public GameObject[] rollingCheese;
    /// <summary>
    /// Collection of chesse that sit on the shelf
    /// </summary>
    public GameObject[] shelfCheese;
    /// <summary>
    /// Transform of the shelf's bench
    /// </summary>
    public Transform benchTransform;
    /// <summary>
    /// Speed of my bench down the y-axis
    /// </summary>
    public float benchMoveSpeed = 1.0f;
    /// <summary>
    /// Ammount of times user has to select correct cheese option
    /// </summary>
    public int toAsk = 3;
    /// <summary>
    /// Stops all click recognition
    /// </summary>
    public bool canClick = false;
    /// <summary>
    /// Effect randered when in dissapear
    /// </summary>
    public ParticleSystemCleaner dissapearEffectPrefab;
    /// <summary>
    /// Effect rendered when onject appears
    /// </summary>
    public ParticleSystemCleaner appearEffectPrefab;
    /// <summary>
    /// Effect render on correct asnwer
    /// </summary>
    public ParticleSystemCleaner goodEffectPrefab;

    /// <summary>
    /// How many times user was asked a question
    /// </summary>
    private int asked = 0;
    /// <summary>
    /// How many correct actions user has done
    /// </summary>
    private int currentGoodCheeseIndex = 0;
    /// <summary>
    /// Number of cheese in the current question
    /// </summary>
    private int nrOfCheese = 2;
    /// <summary>
    /// Current cheese array
    /// </summary>
    private GameObject[] currentCheese;
    /// <summary>
    /// Start coords of the cheese
    /// </summary>
    private float[] initialCoords;
    /// <summary>
    /// Sprites to be shown on the cheese
    /// </summary>
    private int[] spriteIndexes;
    /// <summary>
    /// Generated how to navigate the shelf
    /// </summary>
    private int[] shelfIndexes;
    /// <summary>
    /// Which cheese was user already clicked
    /// </summary>
    private List<GameObject> alreadyClicked;

    // Sounds
    private SoundManager sManager;
    private SoundClip goodFXClip, badFXClip, clickFXClip;

    /// <summary>
    /// Will randomly generate the current game state and stor it into variables
    /// </summary>
    void Start()
    {
        // Resetting the sound manager first drops clips registered by an earlier game, so the
        // three effects below are the only SFX this game adds.
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        // Initial start store so we could move the cheese back in the future.
        initialCoords = new float[rollingCheese.Length];
        // Only x is kept, because benchMoveDone restores x alone and leaves each piece's y and z
        // as they are.
        for (int i = 0; i < rollingCheese.Length; i++)
        {
            initialCoords[i] = rollingCheese[i].transform.position.x;
        }
        
        // Start stuff.
        putQ();
    }

    /// <summary>
    /// Mouse evnet handler
    /// </summary>
    /// <param name="target">Clicked game object</param>
    /// <param name="type">Mouse event type</param>
    private void cheeseClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN && canClick)
        {
            if (!alreadyClicked.Contains(target)) {
                // The clicked child's name must parse as an integer; any other name throws here.
                int clickedNumber = Int32.Parse(target.name);
                // The shelf piece name must have the form "prefix_number", and the number after
                // the underscore is compared with the clicked child's name.
                int shelfNumber = Int32.Parse(shelfCheese[shelfIndexes[currentGoodCheeseIndex]].name.Split('_')[1]);

                if (clickedNumber == shelfNumber)
                {
                    Debug.Log("GOOD CLICK");
                    sManager.Play(clickFXClip);
                    // A correct click clears the wrong-click list, so pieces that were wrong for
                    // the previous slot can be tried again for the next one.
                    alreadyClicked = new List<GameObject>();
                    Instantiate(dissapearEffectPrefab, target.transform.position, Quaternion.identity);
                    // Unsubscribing stops the hidden piece from raising more clicks if its parent
                    // is shown again.
                    target.GetComponent<MouseEventSystem>().MouseEvent -= cheeseClicked;
                    target.transform.parent.gameObject.SetActive(false);
                    shelfCheese[shelfIndexes[currentGoodCheeseIndex]].SetActive(true);
                    Instantiate(appearEffectPrefab, shelfCheese[shelfIndexes[currentGoodCheeseIndex]].transform.position, Quaternion.identity);
                    currentGoodCheeseIndex++;
                    // The round ends once every piece of the round is placed, for example three
                    // correct clicks when nrOfCheese is 3.
                    if (currentGoodCheeseIndex >= nrOfCheese)
                    {
                        canClick = false;
                        sManager.Play(goodFXClip);
                        Instantiate(goodEffectPrefab, Vector3.zero, Quaternion.identity);
                        // The bench slides up to y = 7, and benchMoveDone then either ends the
                        // game or resets the pieces for the next round.
                        benchTransform.DOMoveY(7, benchMoveSpeed).SetEase(Ease.Linear).OnComplete(benchMoveDone);
                    }
                }
                else
                {
                    Debug.Log("BAD CLICK");
                    sManager.Play(badFXClip);
                    // A wrong piece is recorded so that clicking it again for the same slot costs
                    // no further life.
                    alreadyClicked.Add(target);
                    if (lifeHUD.decreaseLifes() == 0)
                    {
                        Debug.Log("END GAME BAD");
                        canClick = false;
                        die(MainScriptDieType.Dead);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Done when bench has moved
    /// </summary>
    private void benchMoveDone() {
        // asked is raised in putQ before a round starts, so the game ends after the toAsk-th round
        // is finished.
        if (asked >= toAsk)
        {
            Debug.Log("END GAME GOOD");
            canClick = false;
            die(MainScriptDieType.Victory);
        }
        else
        {
            foreach (GameObject cheese in shelfCheese)
                cheese.SetActive(false);
            for (int i = 0; i < rollingCheese.Length; i++) 
            {        
                // Pieces are put back to their starting x because putQ moves them 20.1 units to
                // the right in each round.
                rollingCheese[i].transform.position = new Vector3(initialCoords[i], rollingCheese[i].transform.position.y, rollingCheese[i].transform.position.z);
                rollingCheese[i].SetActive(true);
            }
            benchTransform.DOMoveY(0, benchMoveSpeed).SetEase(Ease.Linear).OnComplete(() => {
                Debug.Log("START NEW TURN");
                putQ();
            });
        }
    }

    /// <summary>
    /// Done when new question is loaded. Meaning it will generate the accually method that will be inside a question.
    /// </summary>
    private void putQ()
    {
        // Update control status variabels.
        asked++;
        // nrOfCheese starts at 2 and is raised before use, so the first round has 3 pieces, the
        // next 4, and so on; rollingCheese needs at least 2 + toAsk entries.
        nrOfCheese++;
        currentCheese = new GameObject[nrOfCheese];
        alreadyClicked = new List<GameObject>();
        currentGoodCheeseIndex = 0;

        // The three-piece round always uses rolling pieces 0, 2 and 4 with fixed sprite and shelf
        // indexes; only their order on screen is shuffled below.
        if (nrOfCheese == 3)
        {
            spriteIndexes = new int[3];
            shelfIndexes = new int[3];
            currentCheese[0] = rollingCheese[0];
            spriteIndexes[0] = 0;
            shelfIndexes[0] = 0;

            currentCheese[1] = rollingCheese[2];
            spriteIndexes[1] = 2;
            shelfIndexes[1] = 2;

            currentCheese[2] = rollingCheese[4];
            spriteIndexes[2] = 4;
            shelfIndexes[2] = 4;
        }
        else
        {
            spriteIndexes = new int[nrOfCheese];
            shelfIndexes = new int[nrOfCheese];

            for (int i = 0; i < nrOfCheese; i++)
                currentCheese[i] = rollingCheese[i];
        }

        Randomizer spriteRandomizer, orderRandomizer;
        if (nrOfCheese == 3)
        {
            spriteRandomizer = new Randomizer(1, 3, false);
        } 
        else
        {
            // Larger rounds use pieces 0 to n-1 and draw a shuffled set of sprite indexes from 0
            // to n-1.
            spriteRandomizer = new Randomizer(1, nrOfCheese, false);
            for (int i = 0; i < nrOfCheese; i++)
            {
                spriteIndexes[i] = spriteRandomizer.getRandom(false) - 1;
            }
        }
        orderRandomizer = new Randomizer(1, nrOfCheese, false);

        for (int i = 0; i < nrOfCheese; i++)
        {
            ObjectSequence sequence = currentCheese[i].GetComponent<ObjectSequence>();
            // The second randomizer chooses which of the prepared sprite indexes this rolling
            // piece shows.
            sequence.setCurrentChildIndex(spriteIndexes[orderRandomizer.getRandom(false) - 1]);

            if (nrOfCheese != 3)
                shelfIndexes[i] = orderRandomizer.randomRule.getLastBlock() - 1;

            GameObject cheeseChild = sequence.CurrentChild;
            cheeseChild.GetOrAddComponent<MouseEventSystem>().MouseEvent += cheeseClicked;
            if (i > 0)
            {
                CircleCollider2D mainCollider = cheeseChild.GetComponent<CircleCollider2D>();
                CircleCollider2D otherCollider = currentCheese[i - 1].GetComponent<ObjectSequence>().CurrentChild.GetComponent<CircleCollider2D>();
                // Each piece is pushed right in steps of 0.01 until its collider no longer
                // overlaps the piece before it, so no two pieces start on top of each other.
                while (mainCollider.bounds.Intersects(otherCollider.bounds))
                {
                    currentCheese[i].transform.position = new Vector3(currentCheese[i].transform.position.x + 0.01f, currentCheese[i].transform.position.y, currentCheese[i].transform.position.z);
                    // Collider bounds follow a moved transform only after a physics sync.
                    Physics2D.SyncTransforms();
                }
            }
            // Every piece calls cheeseMoveDone when it arrives, and the first call kills all
            // tweens, including the other moves and the spins.
            currentCheese[i].transform.DOMoveX(currentCheese[i].transform.position.x + 20.1f, 3.0f).SetEase(Ease.Linear).OnComplete(cheeseMoveDone);
            cheeseChild.transform.DORotate(new Vector3(0, 0, -360), 2.0f, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
        }
        // Sorting means the shelf is filled from left to right, whatever order the pieces roll in.
        Array.Sort(shelfIndexes);
    }

    /// <summary>
    /// Done when cheese has finished moving
    /// </summary>
    private void cheeseMoveDone()
    {
        // Killing all tweens stops every piece where it is; clicks are only enabled once the
        // pieces are at rest.
        DOTween.KillAll(false);
        canClick = true;
    }

}
