/*
 * Plays the RecycleLevel objects in order. It loads the sound clips that the levels play through
 * mainScript and activates levels[currentLevel]. On each level's LevelDone event it hides that
 * level and moves to the next, calling die(Victory) after the last one.
 */
using DG.Tweening;
using EduUtils.Interface;
using EduUtils.Sound;
using UnityEngine;
using UnityEngine.Events;

public class RecycleLevelManager : MainGameScript
{
    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;

    public RecycleLevel[] levels;
    /// <summary>
    /// Index into levels; RecycleLevel reads it to show bifas only after the first level.
    /// </summary>
    public int currentLevel = 0;

    [HideInInspector] public SoundManager sManager;
    [HideInInspector] public SoundClip goodFXClip;
    [HideInInspector] public SoundClip badFXClip;
    [HideInInspector] public SoundClip clickFXClip;

    // Start is called before the first frame update
    void Start()
    {
        // Loading sounds
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        renderLevel();
    }

    private void renderLevel()
    {
        levels[currentLevel].LevelDone += levelDone;
        levels[currentLevel].gameObject.SetActive(true);
    }

    private void levelDone()
    {
        levels[currentLevel].gameObject.SetActive(false);
        currentLevel++;

        if (currentLevel >= levels.Length)
        {
            Debug.Log("end game good!");
            die(MainScriptDieType.Victory);
        }
        else
        {
            renderLevel();
        }
    }
}
