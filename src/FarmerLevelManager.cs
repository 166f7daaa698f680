/*
 * Shows one level at a time and advances through the levels array as each one reports completion.
 * Start resets the shared SoundManager, registers the three effect clips on the SFX channel and
 * shows the level at currentLevelIndex. Each LevelDone from the active level raises the index, and
 * running past the last level ends the game with a victory.
 */
using EduUtils.Interface;
using UnityEngine;
using EduUtils.Sound;

public class FarmerLevelManager : MainGameScript
{
    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip moveFX;
    public int currentLevelIndex;
    public MowTheWheatLevel[] levels;

    [HideInInspector]
    public SoundManager sManager;
    [HideInInspector]
    public SoundClip goodFXClip;
    [HideInInspector]
    public SoundClip badFXClip;
    [HideInInspector]
    public SoundClip moveFXClip;

    // Start is called before the first frame update
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        moveFXClip = sManager.addSound(moveFX, "SFX");

        showCurrentLevel();
    }

    void showCurrentLevel()
    {
        foreach (var level in levels)
            level.gameObject.SetActive(false);
        // Every level is first deactivated, so only the one at currentLevelIndex remains visible.
        levels[currentLevelIndex].gameObject.SetActive(true);
        levels[currentLevelIndex].LevelDone += FarmerLevelManager_LevelDone;
    }

    private void FarmerLevelManager_LevelDone()
    {
        currentLevelIndex++;
        Debug.Log("currentLevelIndex: " + currentLevelIndex);

        // With three levels, finishing index 2 makes the index 3, which equals Length and ends the
        // game.
        if (currentLevelIndex >= levels.Length)
        {
            Debug.Log("end game good!");
            die(MainScriptDieType.Victory);
        }
        else
            showCurrentLevel();
    }
}
