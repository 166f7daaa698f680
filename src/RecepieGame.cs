/*
 * Runs a recipe game: a random recipe is shown and the player must click item sprites in the order
 * given by that recipe's good-index array. A correct click flies the item away and moves a
 * selector ring to the next circle placeholder. A wrong click costs a life and locks that item
 * until the next correct click. After the sixth item a bowl animates out of an opened door. Then
 * cleanUp and askRecepie set up another recipe, or the game is won once toAsk recipes have been
 * asked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Sound;

public class RecepieGame : MainGameScript
{
    /// <summary>
    /// Indexed first by recepieIndex, then by CurrentRecepieItemIndex; each value is compared with
    /// a clicked item's CurrentChildIndex.
    /// </summary>
    private List<int[]> goodIndexes;
    private int currentRecepieItemIndex;

    /// <summary>
    /// Filled in Start in the same order as items, so cleanUp can restore each item's position by
    /// index.
    /// </summary>
    private List<Vector3> originalItemPositions = new List<Vector3>();

    public LifeHUD lifeHUD;

    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;



    public ObjectSequence[] items;
    public Transform[] recepies;
    public bool canClick;
    public Transform bowlSpawnPosition;
    public Transform bowlTargetPosition;
    public Transform itemSelector;
    public GameObject doorOpened;
    public GameObject doorClosed;
    public ObjectSequence bowlPrefab;
    public GameObject recepieItemSelectorPrefab;
    public Transform flyPosition;
    /// <summary>
    /// Counts recipes asked so far; finishCurrent compares it with toAsk. With toAsk 2, the first
    /// recipe finishes with asked 1 and starts another, and the second finishes with asked 2 and
    /// wins.
    /// </summary>
    public int asked;
    public Transform[] circlePlaceholders;

    public int[] recepie1GoodIndexes;
    public int[] recepie2GoodIndexes;
    public int[] recepie3GoodIndexes;
    public int[] recepie4GoodIndexes;
    public int[] recepie5GoodIndexes;

    public int toAsk = 2;

    // Start is called before the first frame update
    void Start()
    {
        EduUtils.Sound.SoundManager.reset();
        sManager = EduUtils.Sound.SoundManager.getInstance();

        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        goodIndexes = new List<int[]>();

        // Added in fixed order, so the recipe at recepies[i] uses recepie(i+1)GoodIndexes.
        goodIndexes.Add(recepie1GoodIndexes);
        goodIndexes.Add(recepie2GoodIndexes);
        goodIndexes.Add(recepie3GoodIndexes);
        goodIndexes.Add(recepie4GoodIndexes);
        goodIndexes.Add(recepie5GoodIndexes);

        recepieRandom = new Randomizer(recepies, false);
        // Item sprite indices are drawn from the range of the first item's children and reset each
        // round in cleanUp.
        itemRandom = new Randomizer(items[0].children, false);


        // for each item, attach MouseEvent listener
        foreach (var item in items)
        {
            item.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += itemMouseClick;
            originalItemPositions.Add(item.transform.position);
        }


        MouseEventProccessor.Instance.captureMouseMouveEvents = true;

        // The first round skips the fade-out and asks a recipe right away. alreadyClicked is only
        // created in askRecepie.
        cleanUp(true);
    }

    Randomizer recepieRandom;
    Randomizer itemRandom;

    int recepieIndex;

    /// <summary>
    /// Setting this also animates the selector through renderSelection. cleanUp writes the backing
    /// field instead, so no tween starts on the selector it is about to destroy.
    /// </summary>
    int CurrentRecepieItemIndex
    {
        get => currentRecepieItemIndex;
        set
        {
            currentRecepieItemIndex = value;
            renderSelection();
        }
    }

    GameObject recepieItemSelector;
    ObjectSequence currentBowl;

    List<GameObject> alreadyClicked;

    SoundManager sManager;
    SoundClip goodFXClip;
    SoundClip badFXClip;
    SoundClip clickFXClip;

    private void renderSelection()
    {
        // Placeholders are the current recipe's children, so the index selects the circle for the
        // next expected item.
        recepieItemSelector.transform.DOMove(circlePlaceholders[currentRecepieItemIndex].position, .5f)
            .SetEase(Ease.Linear);

        recepieItemSelector.transform.DOScale(circlePlaceholders[currentRecepieItemIndex].localScale, .5f)
            .SetEase(Ease.Linear);
    }
    private void itemMouseClick(ObjectSequence target, MouseEventType type)
    {


        // Hover moves the highlight regardless of canClick.
        if (type == MouseEventType.ENTER)
        {
            itemSelector.transform.position = target.transform.position;
        }

        // Items already in alreadyClicked are ignored, so the same wrong item cannot cost more
        // than one life.
        if (type == MouseEventType.CLICK && canClick && !alreadyClicked.Contains(target.gameObject))
        {

            // if the button is correct
            if (target.CurrentChildIndex == goodIndexes[recepieIndex][CurrentRecepieItemIndex])
            {
                // A correct click clears the wrong-click list, so items refused for the previous
                // slot can be tried for the next one.
                alreadyClicked = new List<GameObject>();
                Debug.Log("Good click!");
                sManager.Play(clickFXClip);
                target.transform.DOMove(flyPosition.position, .5f)
                    .SetEase(Ease.Linear);

                target.transform.DOScale(Vector3.zero, .5f)
                    .SetEase(Ease.Linear);

                // Clicks stay blocked for the half second the fly and shrink tweens take.
                canClick = false;

                // check if this is the last item
                if (CurrentRecepieItemIndex + 1 < 6)
                {
                    CurrentRecepieItemIndex++;

                    Invoke(nameof(resetCanClick), 0.5f);
                }

                else
                {
                    StartCoroutine(finishCurrent());
                }
            }

            else
            {
                Debug.Log("Bad click!");
                sManager.Play(badFXClip);
                alreadyClicked.Add(target.gameObject);

                // decrease the life
                if (lifeHUD.decreaseLifes() == 0)
                {
                    Debug.Log("END GAME BAD");
                    canClick = false;

                    die(MainScriptDieType.Dead);
                }

            }
        }

    }


    /// <summary>
    /// Animates final item and open the door
    /// </summary>
    IEnumerator finishCurrent()
    {
        // Waits for the last item's half-second fly tween before opening the door.
        yield return new WaitForSeconds(.5f);

        sManager.Play(goodFXClip);

        doorClosed.SetActive(false);
        doorOpened.SetActive(true);

        currentBowl = Instantiate(bowlPrefab);
        currentBowl.transform.position = bowlSpawnPosition.transform.position;
        currentBowl.transform.localScale = Vector3.zero;
        // The bowl sprite is chosen by the same index as the recipe.
        currentBowl.setCurrentChildIndex(recepieIndex);

        currentBowl.transform.DOScale(Vector3.one, .5f)
        .SetEase(Ease.Linear);

        currentBowl.transform.DOMove(bowlTargetPosition.position, .5f)
        .SetEase(Ease.Linear);

        yield return new WaitForSeconds(2.0f); // wait for animation

        Debug.Log("maybe add particle effect?");

        yield return new WaitForSeconds(.5f);

        // if this isnt the last yet
        if (asked < toAsk)
        {
            cleanUp();
        }
        else
        {
            Debug.Log("end game good");
            canClick = false;

            die(MainScriptDieType.Victory);
        }
    }

    void resetCanClick()
    {
        canClick = true;
    }

    void askRecepie()
    {
        alreadyClicked = new List<GameObject>();

        recepieIndex = recepieRandom.getRandom(false);

        var recepieTransform = recepies[recepieIndex];

        recepieTransform.gameObject.SetActive(true);

        // The placeholder array is rebuilt from the chosen recipe's children, replacing whatever
        // was assigned in the inspector.
        circlePlaceholders = new Transform[recepieTransform.childCount];

        for (int i = 0; i < circlePlaceholders.Length; i++)
            circlePlaceholders[i] = recepieTransform.GetChild(i);

        recepieItemSelector = Instantiate(recepieItemSelectorPrefab);
        recepieItemSelector.transform.position = circlePlaceholders[0].position;
        recepieItemSelector.transform.localScale = circlePlaceholders[0].localScale;

        // randomize items
        foreach (var item in items)
            item.setCurrentChildIndex(itemRandom.getRandom(false));

        canClick = true;

        // Incremented only after the recipe is ready, so asked includes the recipe now in play.
        asked++;
    }

    void cleanUp(bool isFirst = false)
    {
        // The randomizer is reset so each new round can draw item sprites again.
        itemRandom.randomRule.Reset();
        // Set before the old selector is destroyed and a new one created at placeholder 0 in
        // askRecepie.
        currentRecepieItemIndex = 0;
        // destroy the bowl
        if (currentBowl != null)
            Destroy(currentBowl.gameObject);


        doorOpened.SetActive(false);
        doorClosed.SetActive(true);

        if (recepieItemSelector != null)
        {
            Destroy(recepieItemSelector);
        }


        if (!isFirst)
        {
            var receipeRenderer = recepies[recepieIndex].gameObject.GetComponent<SpriteRenderer>();
            // The old recipe fades to black first; only when that tween completes are items
            // restored and the next recipe asked.
            receipeRenderer.DOColor(Color.black, 0.5f)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    // inactivate all recepies
                    foreach (var rp in recepies)
                        rp.gameObject.SetActive(false);
                    // make items true
                    for (int i = 0; i < items.Length; i++)
                    {
                        items[i].transform.position = originalItemPositions[i];
                        // Correct clicks shrank items to zero, so scale is restored here; the
                        // first round starts with unchanged items and only resets positions.
                        items[i].transform.localScale = Vector3.one;
                    }
                    askRecepie();
                    // This fades back the renderer of the previous recipe, now inactive, so it
                    // shows normally if it is chosen again.
                    receipeRenderer.DOColor(Color.white, 0.5f)
                    .SetEase(Ease.Linear);
                });
        }
        else
        {
            // inactivate all recepies
            foreach (var rp in recepies)
                rp.gameObject.SetActive(false);
            // make items true
            for (int i = 0; i < items.Length; i++)
            {
                items[i].transform.position = originalItemPositions[i];
            }
            askRecepie();
        }


    }



}
