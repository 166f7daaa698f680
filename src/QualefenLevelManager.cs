/*
 * Registers the wood game's sound effects in a freshly reset SoundManager so both stages can play
 * them through sManager. It then links the stage events: QualefenWood's LevelDone switches to
 * WoodLoader, and WoodLoader's LevelDone ends the game with victory. Either stage calls EndGameBad
 * when lives run out.
 */
using UnityEngine;
using EduUtils.GameUtil;
using UnityEngine.Events;
using EduUtils.Sound;

/// <summary>
/// Runs the wood game in two stages: collecting logs in QualefenWood, then loading trucks in
/// WoodLoader, sharing lives and sounds.
/// </summary>
public class QualefenLevelManager : EduUtils.Interface.MainGameScript
{

    public LifeHUD lifeHUD;
    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;
    public AudioClip collectFX;
    public AudioClip destroyFX;
    public AudioClip loadTruckFX;
    public QualefenWood level1;
    public WoodLoader level2;

    [HideInInspector] public SoundManager sManager;
    [HideInInspector] public SoundClip goodFXClip;
    [HideInInspector] public SoundClip badFXClip;
    [HideInInspector] public SoundClip clickFXClip;
    [HideInInspector] public SoundClip collectFXClip;
    [HideInInspector] public SoundClip destroyFXClip;
    [HideInInspector] public SoundClip loadTruckFXClip;

    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");
        collectFXClip = sManager.addSound(collectFX, "SFX");
        destroyFXClip = sManager.addSound(destroyFX, "SFX");
        loadTruckFXClip = sManager.addSound(loadTruckFX, "SFX");

        level1.LevelDone += level1Done;
        level2.LevelDone += level2Done;
    }

    private void level2Done()
    {
        Debug.Log("end game good!");
        die(EduUtils.Interface.MainScriptDieType.Victory);
    }

    /// <summary>
    /// Public because both stages call it when they are lost; it ends the game with the Dead
    /// result.
    /// </summary>
    public void EndGameBad()
    {
        Debug.Log("END GAME BAD");
        die(EduUtils.Interface.MainScriptDieType.Dead);
    }

    private void level1Done()
    {
        // Deactivating level1 disables its components; if level2 was inactive, activating it runs
        // its Start, which spawns the first log.
        level1.gameObject.SetActive(false);
        level2.gameObject.SetActive(true);
    }
}
