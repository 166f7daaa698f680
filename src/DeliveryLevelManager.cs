/*
 * Registers the delivery game's sound clips in a freshly reset SoundManager, subscribes to
 * LevelDone on every BreadDeliveryLevel, and shows one randomly picked level at a time. Each
 * finished level either brings up another random level or, after toComplete finishes, ends the
 * game with victory.
 */
using UnityEngine;
using EduUtils.GameUtil;
using UnityEngine.Events;
using EduUtils.Sound;

public class DeliveryLevelManager : EduUtils.Interface.MainGameScript
{
    public int toComplete = 2;

    public LifeHUD lifeHUD;
    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip moveFX;
    public AudioClip[] speechFX;
    public BreadDeliveryLevel[] levels;
    public int currentLevelIndex;
    public BreadDeliveryLevel currentLevel;
    public int completed = 0;

    private Randomizer levelRandom;

    [HideInInspector] public SoundManager sManager;
    [HideInInspector] public SoundClip goodFXClip;
    [HideInInspector] public SoundClip badFXClip;
    [HideInInspector] public SoundClip moveFXClip;
    [HideInInspector] public SoundClip[] speechFXClip;

    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        moveFXClip = sManager.addSound(moveFX, "SFX");
        // speechFXClip mirrors speechFX index for index; levels play entry correctIndex-1 from it.
        speechFXClip = new SoundClip[speechFX.Length];
        for (int i = 0; i < speechFX.Length; i++)
        {
            speechFXClip[i] = sManager.addSound(speechFX[i], "VOICE");
        }

        levelRandom = new Randomizer(levels);

        foreach (BreadDeliveryLevel level in levels)
        {
            level.LevelDone += levelDone;
        }

        currentLevelIndex = levelRandom.getRandom();

        showCurrentLevel();
    }

    private void levelDone()
    {
        completed++;
        // With toComplete 2, the first LevelDone shows another level and the second ends the game.
        if (completed < toComplete)
        {
            currentLevelIndex = levelRandom.getRandom();
            showCurrentLevel();
        }
        else
        {
            // Closes clicks on the last level so nothing more counts after victory.
            currentLevel.canClick = false;
            Debug.Log("end game good!");
            die(EduUtils.Interface.MainScriptDieType.Victory);
        }
    }

    private void showCurrentLevel()
    {
        // Null only on the first call from Start; after that the previous level is hidden before
        // the next one is shown.
        if (null != currentLevel)
            currentLevel.gameObject.SetActive(false);
        currentLevel = levels[currentLevelIndex];
        currentLevel.gameObject.SetActive(true);
    }
}
