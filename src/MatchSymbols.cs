using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchSymbols : MainGameScript
{
    public LifeHUD lifeHUD;
    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip flipFX;
    public AudioClip[] speechFX;

    public ParticleSystemCleaner goodEffectPrefab;
    public ParticleSystemCleaner badEffectPrefab;

    public float waitTime = 3.1f;
    public float cardFlipTime = 0.5f;

    public ObjectSequence chockolateGuy;
    public ObjectSequence cardToShow;
    /// <summary>
    /// Represents the back of cardToShow.
    /// </summary>
    public GameObject cardToShowBack;

    public MultiDimensionalGameObjectArray[] levels;
    public GameObject relistenButton;

    /// <summary>
    /// A property that tells if we can click.
    /// </summary>
    public bool canClick;
    /// <summary>
    /// The index of current level.
    /// </summary>
    public int currentLevel;

    Randomizer rndCardToShow;
    Randomizer rndCardToClick;

    int goodCardIndex;
    int[] cardToClickSpriteIndexes;

    List<GameObject> clickedCards;

    SoundManager sManager;
    SoundClip goodFXClip;
    SoundClip badFXClip;
    SoundClip flipFXClip;
    SoundClip[] speechFXClip;

    AudibleSound chocolateToFindSound;

    /// <summary>
    /// First, we reset the <see cref="SoundManager"/>. Then 
    /// get its instance to use. We add our sounds to it as 
    /// <see cref="SoundClip"/>s. Initialize our <see cref="Randomizer"/> 
    /// to pick up new cards. Since we will listen for clicks on relisten 
    /// button, we add a <see cref="MouseEventSystem"/> to it and bind it to 
    /// our <see cref="RelistenButtonClicked(GameObject, MouseEventType)"/>.
    /// </summary>
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        flipFXClip = sManager.addSound(flipFX, "SFX");

        speechFXClip = new SoundClip[speechFX.Length];
        for (int i = 0; i < speechFX.Length; i++)
            speechFXClip[i] = sManager.addSound(speechFX[i], "VOICE");

        // Card children come in pairs after a first slot: odd index 2k+1 is the shown symbol and
        // 2k+2 its matching card. With 11 children this gives a range from 1 to 5, and subtracting
        // 1 later gives goodCardIndex 0 to 4.
        rndCardToShow = new Randomizer(1, (cardToShow.children.Length - 1) / 2, false);

        relistenButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += RelistenButtonClicked;

        putQuestion();

    }

    private void RelistenButtonClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            if (chocolateToFindSound != null)
            {
                // Does not restart the prompt while it is still playing, so repeated presses don't
                // stack voices.
                if (!chocolateToFindSound.isPlaying)
                    chocolateToFindSound.Play();
            }
            else
                chocolateToFindSound = sManager.Play(speechFXClip[goodCardIndex * 2]);
        }
    }

    void putQuestion()
    {
        // Cards wrongly clicked in the previous round are forgotten, so each round starts with
        // every card clickable.
        clickedCards = new List<GameObject>();

        goodCardIndex = rndCardToShow.getRandom(false) - 1;

        StartCoroutine(flipCardToShow());
        // The answer cards flip only after the prompt has had waitTime to play.
        Invoke(nameof(flipRightSideCards), waitTime);
    }

    /// <summary>
    /// We assign relevant the relevant index values to cardToClickSpriteIndexes. Initialize rndCardToClick 
    /// randomizer. First we iterate over UnityEngine.GameObjects on current level. Getting the element. 
    /// We add a MouseEventSystem component to each element; while binding its MouseEvent event to this.CardClick.
    /// So that all the clicking cards will look at CardClick method for callback.
    /// Then, if the card click randomizer hasn't used it's full numberset, we assign cardToClickSpriteIndexes at c pos
    /// with relevant goodCardIndex otherwise we take a random index and assign it to the same array. Which ever the case we check them 
    /// all not to be the sprite content index of goodCardIndex on the first level.
    /// </summary>
    void flipRightSideCards()
    {
        cardToClickSpriteIndexes = new int[levels[currentLevel].Length];
        // Values from 2 to children.Length become 1 to children.Length-1 after the -1, so any
        // symbol or card child can be drawn, but never child 0.
        rndCardToClick = new Randomizer(2, cardToShow.children.Length, false);
        // Picks the one position that receives the correct card. Every other position is a
        // distractor.
        int goodCardPosition = UnityEngine.Random.Range(0, levels[currentLevel].Length);
        for (int i = 0, randValue = 0; i < levels[currentLevel].Length; i++)
        {
            // Adds a handler each round, so repeated rounds on the same level would add more.
            // Levels change after each good click, though.
            levels[currentLevel].elements[i]
                .GetOrAddComponent<MouseEventSystem>().MouseEvent += CardClick;

            if (i == goodCardPosition)
                cardToClickSpriteIndexes[i] = goodCardIndex * 2 + 2;
            else
            {
                do
                {
                    // Refills the pool when it runs out, so a level can have more distractors than
                    // there are distinct values.
                    if (!rndCardToClick.randomRule.hasNumbersLeft())
                        rndCardToClick.randomRule.Reset();

                    randValue = rndCardToClick.getRandom(false) - 1;
                } while (randValue == goodCardIndex * 2 + 1 || randValue == goodCardIndex * 2 + 2);
                cardToClickSpriteIndexes[i] = randValue;
            }

        }
        StartCoroutine(flipCards());
        // invoke canclick
        Invoke(nameof(CanClick), cardFlipTime * 2 + 0.1f);
    }
    IEnumerator flipCardToShow()
    {
        chocolateToFindSound = sManager.Play(speechFXClip[goodCardIndex * 2]);

        var cardToShowParent = cardToShow.transform.parent.gameObject;

        cardToShowParent.transform.DOScale(Vector3.zero, cardFlipTime)
            .SetEase(Ease.Linear);
        // The swap happens while the card is scaled to zero, so the change of face is hidden.
        yield return new WaitForSeconds(cardFlipTime + 0.1f);
        cardToShow.setCurrentChildIndex(goodCardIndex * 2 + 1);
        cardToShowBack.SetActive(true);

        cardToShowParent.transform.DOScale(Vector3.one, cardFlipTime)
            .SetEase(Ease.Linear);
    }
    IEnumerator flipCards()
    {

        sManager.Play(flipFXClip);

        foreach (var element in levels[currentLevel])
            element.transform.DOScale(Vector3.zero, cardFlipTime)
                .SetEase(Ease.Linear);
        yield return new WaitForSeconds(cardFlipTime + 0.1f);
        for (int i = 0; i < levels[currentLevel].Length; i++)
        {
            var element = levels[currentLevel].elements[i];

            // render back card 
            element.transform.GetChild(0).gameObject.GetComponent<ObjectSequence>()
                .setCurrentChildIndex(cardToClickSpriteIndexes[i]);
            // Child 0 of each card holds the face sequence. Child 1 is turned on when the card is
            // shown.
            element.transform.GetChild(1).gameObject.SetActive(true);

            element.transform.DOScale(Vector3.one, cardFlipTime)
                .SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// Removes the restriction of <see cref="canClick"/> property of the class.
    /// </summary>
    void CanClick()
    {
        canClick = true;
    }
    void CardClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick && !clickedCards.Contains(target))
        {
            // Blocks further clicks while one click is being judged.
            canClick = false;
            StartCoroutine(CompareCards(target.transform.GetChild(0).gameObject.GetComponent<ObjectSequence>()));
        }
    }
    
    /// <summary>
    /// Unused, flip single card
    /// </summary>
    IEnumerator flipSingleCard(GameObject target, int targetIndex)
    {
        sManager.Play(flipFXClip);

        target.transform.DOScale(Vector3.zero, cardFlipTime)
            .SetEase(Ease.Linear);
        yield return new WaitForSeconds(cardFlipTime + 0.1f);
        target.transform.GetChild(0).gameObject.GetComponent<ObjectSequence>()
            .setCurrentChildIndex(cardToClickSpriteIndexes[targetIndex]);
        target.transform.GetChild(1).gameObject.SetActive(true);

        target.transform.DOScale(Vector3.one, cardFlipTime)
            .SetEase(Ease.Linear);
    }
    IEnumerator CompareCards(ObjectSequence targetSpriteSequence)
    {
        // A card is correct only when its face is the match half (2k+2) of the shown pair.
        if (targetSpriteSequence.CurrentChildIndex == goodCardIndex * 2 + 2)
        {
            Debug.Log("GOOD CLICK");
            StartCoroutine(changeChocolateFace(2));
            sManager.Play(goodFXClip);
            sManager.Play(speechFXClip[goodCardIndex * 2 + 1]);
            Instantiate(goodEffectPrefab, targetSpriteSequence.transform.position, Quaternion.identity);
            yield return new WaitForSeconds(waitTime);

            currentLevel++;

            if (currentLevel >= levels.Length)
            {
                Debug.Log("END GAME GOOD");
                canClick = false;
                die(MainScriptDieType.Victory);
            }
            else
            {
                // deactivate prev level and activate current level
                levels[currentLevel - 1].elements[0].transform.parent.gameObject.SetActive(false);
                levels[currentLevel].elements[0].transform.parent.gameObject.SetActive(true);
                // go on with new level
                putQuestion();
            }

        }
        else
        {
            // bad look
            Debug.Log("BAD CLICK");
            sManager.Play(badFXClip);
            // badEffecr particle
             Instantiate(badEffectPrefab, targetSpriteSequence.transform.position, Quaternion.identity);
            StartCoroutine(changeChocolateFace(1));

            // Losing the last life ends the game with a result of 0. Otherwise the wrong card
            // stays unclickable for the rest of the round.
            if (lifeHUD.decreaseLifes() == 0)
            {
                Debug.Log("END GAME BAD");
                canClick = false;
                die(MainScriptDieType.Dead);
            }
            else
            {
                canClick = true;
                clickedCards.Add(targetSpriteSequence.transform.parent.gameObject);
            }



        }
    }

    IEnumerator changeChocolateFace(int index)
    {
        chockolateGuy.setCurrentChildIndex(index);
        // After two seconds the face returns to the neutral child 0.
        yield return new WaitForSeconds(2.0f);
        chockolateGuy.setCurrentChildIndex(0);
    }
}
