/*
 * Plays the LineDragger prefabs in order. Start registers the sounds, builds the level at
 * currentLevelIndex and hooks up the start, pause and restart buttons. The start and pause buttons
 * call the level's Play or Pause and swap which button shows only when that call returns true. A
 * failed level is rebuilt at the same index after one second. A passed level advances the index
 * and either builds the next level after one second or ends the game with victory.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class LineDragerLevelManager : MainGameScript
{
    public AudioClip goodFX;
    public AudioClip badFX;

    public LineDragger[] levels;
    private LineDragger currentLevel;


    [HideInInspector]
    public SoundManager sManager;

    [HideInInspector]
    public SoundClip goodFXClip;

    [HideInInspector]
    public SoundClip badFXClip;

    public int currentLevelIndex;

    public GameObject restart;
    public GameObject start;
    public GameObject pause;


    private void Start()
    {
        SoundManager.reset();

        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");

        badFXClip = sManager.addSound(badFX, "SFX");

        
        renderLevel();
        
        start.AddComponent<MouseEventSystem>().MouseEvent += startClick;
        pause.AddComponent<MouseEventSystem>().MouseEvent += pauseClick;
        
        restart.AddComponent<MouseEventSystem>().MouseEvent += restartClick;
        
        pause.SetActive(false);
    }

    private void restartClick(GameObject target, MouseEventType type)
    {
        // Once the index has run past the last level, a restart would read outside levels, so it
        // is ignored.
        if (type != MouseEventType.MouseDown || currentLevelIndex >= levels.Length) return;

        renderLevel();
    }

    private void pauseClick(GameObject target, MouseEventType type)
    {
        if(type != MouseEventType.MouseDown || !canStart) return;

        if (currentLevel.Pause())
        {
            pause.SetActive(false);
            start.SetActive(true);
        }
    }

    private void startClick(GameObject target, MouseEventType type)
    {
        if(type != MouseEventType.MouseDown || !canStart) return;

        if (currentLevel.Play())
        {
            pause.SetActive(true);
            start.SetActive(false);
        }
    }

    private bool canStart = true;
    private void renderLevel()
    {
        // Only one level instance exists at a time; the old one is destroyed along with its
        // LevelDone subscription.
        if (currentLevel != null) Destroy(currentLevel.gameObject);

        currentLevel = Instantiate(levels[currentLevelIndex]);
        currentLevel.gameObject.SetActive(true);
        pause.SetActive(false);
        start.SetActive(true);
        currentLevel.LevelDone += CurrentLevel_LevelDone;

    }

    private void CurrentLevel_LevelDone(bool status)
    {
        if (!status)
        {
            Debug.Log("level end bad!");
            
            
            // The index is unchanged, so the same level is rebuilt.
            Invoke("renderLevel", 1f);
            
            return;
        }
        
        // After the last level the index equals levels.Length, which also blocks restartClick.
        currentLevelIndex++;

        if (currentLevelIndex >= levels.Length)
        {
            Debug.Log("end game good");
            die(MainScriptDieType.Victory);
        }
        else
        {
            Invoke("renderLevel", 1f);
        }
    }
}
