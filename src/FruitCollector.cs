using EduUtils.Events;
using EduUtils.Common;
using EduUtils.GameUtil;
using RandomizerRules = EduUtils.GameUtil.RandomizerRules;
using EduUtils.Interface;
using EduUtils.Visual;
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using EduUtils.Sound;

/// <summary>
/// Fruit colector in PC
/// </summary>
public class FruitCollector : MainGameScript
{
    /// <summary>
    /// Life hud
    /// </summary>
    public LifeHUD lifeHUD;
    /// <summary>
    /// Amount of fruits user needs to collect
    /// </summary>
    public float fruitsToCollect = 20.0f;
    /// <summary>
    /// FX
    /// </summary>
    public AudioClip goodFX, badFX, eatenByBirdFX;
    /// <summary>
    /// Progress bar transform
    /// </summary>
    public Transform progressBar;

    // >>>>>>>>>>>
    // Feather bird members
    /// <summary>
    /// On screen position that the bird transform should move back to after clicked.
    /// </summary>
    public float birdOriginalX = 11.24f;
    /// <summary>
    /// Effect randered when feather bird hits fruit
    /// </summary>
    public ParticleSystemCleaner birdTakeEffectPrefab;

    // >>>>>>>>>>>
    // User interaction effects
    /// <summary>
    /// Effect rendered when user collects good fruit
    /// </summary>
    public ParticleSystemCleaner userTakeGoodEffectPrefab;
    /// <summary>
    /// Effect rendered when user collects bad fruit
    /// </summary>
    public ParticleSystemCleaner userTakeBadEffectPrefab;

    // >>>>>>>>>>>
    // Members connected to generation of bird
    /// <summary>
    /// The bird prefab
    /// </summary>
    public Transform birdPrefab;
    /// <summary>
    /// How fast is bird flying
    /// </summary>
    public float birdFlySpedd;
    /// <summary>
    /// Min time that can pass from one bird generation to another.
    /// </summary>
    public int birdGenerationIntervalMin = 5;
    /// <summary>
    /// Max time that can pass from one bird generation to another.
    /// </summary>
    public int birdGenerationIntervalMax = 10;

    // >>>>>>>>>>>
    // Members connected to generation of fruits
    /// <summary>
    /// The fruit prefab that will be randomly generated.
    /// </summary>
    public CocoaFruit fruitPrefab;
    /// <summary>
    /// All the positions at which the fruit can be generated.
    /// </summary>
    [ReadOnly]
    public List<Vector3> positions;
    /// <summary>
    /// Parent where the positions are stored.
    /// </summary>
    public Transform positionHolder;
    /// <summary>
    /// Min time that can pass from one fruit generation to another.
    /// </summary>
    public int fruitGenerationIntervalMin = 3;
    /// <summary>
    /// Max time that can pass from one fruit generation to another.
    /// </summary>
    public int fruitGenerationIntervalMax = 7;
    /// <summary>
    /// Max ammount of fruits on screen at the same time.
    /// </summary>
    public int maxFruitsOnScreen = 7;
    /// <summary>
    /// Sets if new fruits can be generated.
    /// </summary>
    [ReadOnly]
    public bool canGenerateFruit = true;
    /// <summary>
    /// Sets if new bird can be generated.
    /// </summary>
    [ReadOnly]
    public bool canGenerateBird = true;
    /// <summary>
    /// Sets if fruits or birds can be clicked on.
    /// </summary>
    [ReadOnly]
    public bool canClick = true;
    /// <summary>
    /// Currently active fruits, used to check which random fruit should move to an action when bird is generated.
    /// </summary>
    private List<CocoaFruit> currentFruits = new List<CocoaFruit>();

    // Randomizers
    /// <summary>
    /// Randomizer of the random interval between fruit generation.
    /// </summary>
    private Randomizer fruitTimeRandom;
    /// <summary>
    /// Randomizer of the random interval between bird generation.
    /// </summary>
    private Randomizer birdTimeRandom;
    /// <summary>
    /// Randomizer of positions so that object wount me created always on the same locations.
    /// </summary>
    private Randomizer positionRandom;
    /// <summary>
    /// Time calculator that is used to compensate fruit bird flying speed.
    /// </summary>
    private TimeCalculator tCalc;
    /// <summary>
    /// How much does the progress bar need to increase.
    /// </summary>
    private float proggresbarIncreaseAmmount;

    // Sounds
    private SoundManager sManager;
    private SoundClip goodFXClip, badFXClip, eatenByBirdFXClip;

    /// <summary>
    /// On start add all the listens, generate intervals and initiate generation loop
    /// </summary>
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        eatenByBirdFXClip = sManager.addSound(eatenByBirdFX, "SFX");

        // The bird's full flight distance of 22.48 takes birdFlySpedd seconds, and tCalc uses that
        // pace to time the return flight after a click.
        tCalc = new TimeCalculator(22.48f, birdFlySpedd);
        // The bar has 15.47 units of travel, so with 20 fruits each good pick moves it up by about
        // 0.77.
        proggresbarIncreaseAmmount = 15.47f / fruitsToCollect;

        positions = new List<Vector3>();
        foreach (Transform point in positionHolder)
        {
            positions.Add(point.position);
        }

        // positionRandom hands out indexes into positions, and removeFruit gives a slot back so it
        // can be used again.
        positionRandom = new Randomizer(positions, false);
        fruitTimeRandom = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(fruitGenerationIntervalMin, fruitGenerationIntervalMax, false);
        birdTimeRandom = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(birdGenerationIntervalMin, birdGenerationIntervalMax, false);

        // A bird is planned for the first time right away, and after that every addBird call plans
        // the next one.
        Invoke("addBird", birdTimeRandom.getRandom(false));
        addFruit();
    }

    /// <summary>
    /// Bird generation logic.
    /// </summary>
    private void addBird()
    {
        if (!canGenerateBird)
             Invoke("addBird", birdTimeRandom.getRandom(false));
        else
        {
            CocoaFruit birdMainFruit = null;

            List<CocoaFruit> notGoodFruits = new List<CocoaFruit>();
            foreach (CocoaFruit fruit in currentFruits)
            {
                // notGoodFruits collects fruit that is not ripe yet or
                // already rotten; the bird aims at one of those first.
                if (fruit.currentState != CocoaFruit.FruitState.GOOD)
                    notGoodFruits.Add(fruit);
            }

            if (notGoodFruits.Count > 0)
            {
                ArrayUtils.randomizeList(ref notGoodFruits);
                birdMainFruit = notGoodFruits[0];
            } else if (currentFruits.Count > 0)
            {
                Randomizer fruitRandomizer = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(currentFruits, false);
                // If every fruit is ripe, the bird picks any current fruit.
                birdMainFruit = currentFruits[fruitRandomizer.getRandom(false)];
            }

            if (birdMainFruit == null)
            {
                Invoke("addBird", birdTimeRandom.getRandom(false));
                return;
            }

            Transform bird = Instantiate(birdPrefab);
            Vector3 startPosition = bird.position;
            startPosition.y = birdMainFruit.transform.position.y;
            bird.position = startPosition;
            Vector3 endPos = startPosition;
            // Mirroring x makes the bird fly across the screen to the other side at the height of
            // the fruit.
            endPos.x *= -1;
            bird.DOMove(endPos, birdFlySpedd).SetEase(Ease.Linear).OnComplete(() => {
                birdDone(bird);
            });
            // The trigger handler removes whatever fruit the bird touches along its path, not only
            // the fruit it aimed at.
            bird.gameObject.AddComponent<ColliderEventSystem>().TriggerEntered += birdHitFruit;
            bird.gameObject.AddComponent<MouseEventSystem>().MouseEvent += birdClick;
            Invoke("addBird", birdTimeRandom.getRandom(false));
        }
    }

    /// <summary>
    /// User clicks fruit bird.
    /// </summary>
    /// <param name="target">Bird object.</param>
    /// <param name="type">Mouse event type.</param>
    private void birdClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN && canClick)
        {
            // The flight tween is killed first, so its OnComplete cannot destroy the bird while it
            // is flying back.
            target.transform.DOKill(false);
            Vector3 endPos = target.transform.position;
            endPos.x = birdOriginalX;
            float dur = tCalc.calcTime(target.transform.position, endPos);
            target.transform.DOMove(endPos, dur).SetEase(Ease.Linear).OnComplete(() => {
                birdDone(target.transform);
            });
            // The sprite is flipped to face the way back.
            target.transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    /// <summary>
    /// Bird feather hit a fruit.
    /// </summary>
    /// <param name="eventTarget">Current object</param>
    /// <param name="other">Object with which das been crashed into</param>
    private void birdHitFruit(ColliderEventSystem eventTarget, Collider2D other)
    {
        sManager.Play(eatenByBirdFXClip);
        Instantiate(birdTakeEffectPrefab, other.transform.position, Quaternion.identity);
        removeFruit(other.gameObject);
    }

    /// <summary>
    /// Add new fruit generation (random direction) logic.
    /// </summary>
    private void addFruit()
    {
        if (maxFruitsOnScreen > currentFruits.Count && canGenerateFruit)
        {
            Vector3 newPos = positions[positionRandom.getRandom(false)];
            CocoaFruit fruit = Instantiate(fruitPrefab);
            fruit.transform.position = newPos;
            // The index is read right after getRandom, so it matches the position chosen on the
            // line above.
            fruit.positionIndex = positionRandom.randomRule.getLastBlock();
            fruit.FruitRottedAway += fruitRottedAway;
            currentFruits.Add(fruit);
            fruit.gameObject.AddComponent<CocoaFruitEvent>().MouseEvent += fruitClick;
            Invoke("addFruit", fruitTimeRandom.getRandom(false));
        } else
        {
            Debug.Log("Cant generate now, trying again later!");
            // While there are too many fruits, or generation has stopped, the loop keeps
            // rescheduling itself; CancelInvoke in stopGame is what ends it.
            Invoke("addFruit", fruitTimeRandom.getRandom(false));
        }
    }

    /// <summary>
    /// User clicked a fruit.
    /// </summary>
    /// <param name="target">Fruit object</param>
    /// <param name="type">Mouse event type</param>
    private void fruitClick(CocoaFruit target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN && canClick)
        {
            if (target.currentState == CocoaFruit.FruitState.GOOD)
            {
                Debug.Log("Good click");
                sManager.Play(goodFXClip);
                ParticleSystemCleaner cleaner = Instantiate(userTakeGoodEffectPrefab, target.transform.position, Quaternion.identity);
                float newY = progressBar.position.y + proggresbarIncreaseAmmount;
                // -5.21 is the top of the bar; the value is clamped so the bar never goes past it,
                // and reaching it wins.
                if (newY > -5.21f) newY = -5.21f;
                progressBar.position = new Vector3(progressBar.position.x, newY, 0);
                if (progressBar.position.y >= -5.21f)
                {
                    // The win is delayed until the good effect finishes, while stopGame freezes
                    // play straight away.
                    cleaner.ParticleSystemDone += finalGoodEffectDone;
                    stopGame();
                }
            } else
            {
                ParticleSystemCleaner cleaner = Instantiate(userTakeBadEffectPrefab, target.transform.position, Quaternion.identity);
                cleaner.ParticleSystemDone += finalBadEffectDone;
                Debug.Log("Bad click");
                sManager.Play(badFXClip);
                if (lifeHUD.decreaseLifes() == 0)
                {
                    Debug.Log("END GAME BAD");
                    canClick = false;
                    DOTween.KillAll(false);
                    die(MainScriptDieType.Dead);
                }
            }
            // Every click that passes the guard removes the fruit, whether it was ripe or not.
            removeFruit(target);
        }
    }

    /// <summary>
    /// Finished bad effect callback.
    /// </summary>
    /// <param name="target">Effect object</param>
    private void finalBadEffectDone(ParticleSystemEvent target) { }

    /// <summary>
    /// Stop all game actions.
    /// </summary>
    private void stopGame()
    {
        foreach (CocoaFruit fruit in currentFruits)
            Destroy(fruit.gameObject);
        canClick = false;
        canGenerateBird = false;
        canGenerateFruit = false;
        // CancelInvoke stops the pending addBird and addFruit loops; birds already flying keep
        // their tweens until die.
        CancelInvoke();
    }

    /// <summary>
    /// Finish level on good effect finished.
    /// </summary>
    /// <param name="target">Effect object</param>
    private void finalGoodEffectDone(ParticleSystemEvent target)
    {
        Debug.Log("End game good!");
        canClick = false;
        DOTween.KillAll(false);
        die(MainScriptDieType.Victory);
    }

    /// <summary>
    /// General bird flyby done callback.
    /// </summary>
    /// <param name="target">Bird object</param>
    private void birdDone(Transform target)
    {
        Destroy(target.gameObject);
    }

    /// <summary>
    /// Fruit rotted away callback.
    /// </summary>
    /// <param name="target">Fruit object</param>
    private void fruitRottedAway(CocoaFruit target) {
        removeFruit(target);
    }


    /// <summary>
    /// Helper removal method to cover removal by game object.
    /// </summary>
    /// <param name="fruit">Game object</param>
    private void removeFruit(GameObject fruit)
    {
        CocoaFruit castedFruit = fruit.GetComponent<CocoaFruit>();
        if (castedFruit == null)
        {
            Debug.LogWarning("Cannot remove that fruit because its not a fruit!");
            return;
        }
        removeFruit(castedFruit);
    }

    /// <summary>
    /// Fruit removal helper function, covers randomizer availability of place.
    /// </summary>
    /// <param name="fruit">Fruit object</param>
    private void removeFruit(CocoaFruit fruit)
    {
        // The slot is freed before the fruit is destroyed, because positionIndex is read from the
        // live component.
        positionRandom.randomRule.removeBlock(fruit.positionIndex);
        currentFruits.Remove(fruit);
        Destroy(fruit.gameObject);
    }
}
