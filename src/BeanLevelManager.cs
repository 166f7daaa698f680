using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class BeanLevelManager : MainGameScript
{
    // FX's
    public AudioClip goodFX, shootFX;

    /// <summary>
    /// Levels prefab collection
    /// </summary>
    public BeanShooterLevel[] levels;
    /// <summary>
    /// Replay button
    /// </summary>
    public GameObject replayButton;

    /// <summary>
    /// Interval of waiting after completed level before game deactivates (in s).
    /// </summary>
    public float levelDelay = 1.0f;
    /// <summary>
    /// Stops all interctions with beans.
    /// </summary>
    [ReadOnly]
    public bool canClick = true;
    /// <summary>
    /// Index of current level in levels
    /// </summary>
    public int currentLevelIndex = 0;
    /// <summary>
    /// Current active level
    /// </summary>
    [ReadOnly]
    public BeanShooterLevel currentLevel;
    // Sounds
    [HideInInspector]
    public SoundManager sManager;
    [HideInInspector]
    public SoundClip goodFXClip, shootFXClip;

    /// <summary>
    /// Add listener to replay button and run game.
    /// </summary>
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFXClip = sManager.addSound(goodFX, "SFX");
        shootFXClip = sManager.addSound(shootFX, "SFX");

        // The replay button rebuilds the current level, because currentLevelIndex only goes up in
        // levelDone.
        replayButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += ReplayLevel;
        addNextLevel();
    }

    /// <summary>
    /// Level generation method.
    /// </summary>
    private void addNextLevel()
    {
        // Running out of levels is the only way this game ends, and it always ends with a win.
        if (currentLevelIndex >= levels.Length)
        {
            Debug.Log("End game good!");
            die(MainScriptDieType.Victory);
            return;
        }

        // Destroy old prefab
        if (currentLevel != null)
            Destroy(currentLevel.gameObject);

        // Generate new prefab
        currentLevel = Instantiate(levels[currentLevelIndex]);
        currentLevel.gameObject.SetActive(true);
        currentLevel.BeanLevelDone += levelDone;

        canClick = true;
    }

    /// <summary>
    /// Restart level logic on replay button clicked.
    /// </summary>
    /// <param name="target">Replay button object</param>
    /// <param name="type">Mouse event type</param>
    private void ReplayLevel(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN && canClick)
        {
            // Clicks are blocked until addNextLevel turns them on again at its end.
            canClick = false;
            addNextLevel();
        }
    }

    /// <summary>
    /// Done method when level InteractionStatus is done.
    /// </summary>
    private void levelDone()
    {
        canClick = false;
        // The index is raised now, while the next level is loaded after levelDelay with clicks
        // turned off.
        currentLevelIndex++;
        // Load next level with a delay
        Invoke("addNextLevel", levelDelay);
    }
}
