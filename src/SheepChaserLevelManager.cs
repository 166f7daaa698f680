/*
 * Drives the two-round sheep game: Start registers the three effect clips with a freshly reset
 * SoundManager that both rounds play through, then enables the chasing round. When that round
 * reports done, it swaps to the counting round, hands over the sheep counts, shows the lives
 * display, and declares victory once counting finishes.
 */
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using UnityEngine;

public class SheepChaserLevelManager : MainGameScript
{
    public LifeHUD lifeHUD;
    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;

    public SheepChaser level1;
    public SheepCounter level2;

    [HideInInspector]
    public SoundManager sManager;
    [HideInInspector]
    public SoundClip goodFXClip;
    [HideInInspector]
    public SoundClip badFXClip;
    [HideInInspector]
    public SoundClip clickFXClip;

    // Use this for initialization
    void Start ()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");


        level1.gameObject.SetActive(true);
       
        level1.levelDone += level1_levelDone;

      
    }

    void level1_levelDone(int white, int black)
    {
        level1.gameObject.SetActive(false);
        level2.gameObject.SetActive(true);
        level2.levelDone += level2_levelDone;

        // level2 reads these counts in its Start, which Unity runs after this method returns, so
        // setting them after SetActive still takes effect.
        level2.whiteCount = white;
        level2.blackCount = black;

        lifeHUD.gameObject.SetActive(true);
    }

    void level2_levelDone()
    {
        Debug.Log("end game good!");
        die(MainScriptDieType.Victory);
    }
}
