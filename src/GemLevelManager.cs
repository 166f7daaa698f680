/*
 * Registers the shared sound effects and speech clips on a fresh SoundManager, then shows one
 * entry of levels at a time, starting at currentLevelIndex. A finished GemClicker level advances
 * to the next index. A finished shooter level ends the game with victory one second later.
 */
using EduUtils.Interface;
using UnityEngine;
using EduUtils.GameUtil;
using EduUtils.Sound;

public class GemLevelManager : MainGameScript
{ 

    public LifeHUD lifeHUD;

    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip shootFX;
    public AudioClip explodeFX;
    public AudioClip[] speechFX;

    public MonoBehaviour[] levels;//The gem question to click OR gem cannon question

    [HideInInspector] public SoundManager sManager;
    [HideInInspector] public SoundClip goodFXClip;
    [HideInInspector] public SoundClip badFXClip;
    [HideInInspector] public SoundClip shootFXClip;
    [HideInInspector] public SoundClip explodeFXClip;
    /// <summary>
    /// Filled in speechFX order. GemClicker plays these by its speechIndex, which ranges from 0 to
    /// 8, so speechFX needs at least nine clips.
    /// </summary>
    [HideInInspector] public SoundClip[] speechFXClip;

    public int currentLevelIndex = 0;

    // Use this for initialization
    void Start()
    {
        //Set the sound manager
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        shootFXClip = sManager.addSound(shootFX, "SFX");
        explodeFXClip = sManager.addSound(explodeFX, "SFX");
        speechFXClip = new SoundClip[speechFX.Length];
        for (var i = 0; i < speechFX.Length; i++)
        {
            speechFXClip[i] = sManager.addSound(speechFX[i], "VOICE");
        }

        this.showCurrentLevel();
    }

    private void showCurrentLevel()
    {
        //Hide all the levels
        for (int i = 0; i < this.levels.Length; ++i)
        {
            levels[i].gameObject.SetActive(false);
        }

        //And show the current level
        this.levels[this.currentLevelIndex].gameObject.SetActive(true);

        // Entries that are not GemClicker are cast to GemShooter, and the life HUD is hidden for
        // them. The handler is added each time a level is shown.
        if (this.levels[this.currentLevelIndex] is GemClicker)
        {
            (this.levels[this.currentLevelIndex] as GemClicker).LevelDone += this.clickerLevelDone;
        }
        else
        {
            (this.levels[this.currentLevelIndex] as GemShooter).LevelDone += this.shooterLevelDone;
            lifeHUD.gameObject.SetActive(false);
        }
    }

    private void shooterLevelDone()
    {
        //Call end game
        Invoke("endGame",1f);
    }

    private void clickerLevelDone()
    {
        Debug.Log("Clicker level done!");

        // Finishing a clicker level shows the next entry, so a shooter entry is what ends the
        // sequence.
        this.currentLevelIndex++;
        this.showCurrentLevel();
    }
	
    void endGame()
    {
        Debug.Log("end game good!");
        die(MainScriptDieType.Victory);
    }
}
