using UnityEngine;
using EduUtils.Interface.CapitolInterface;
using EduUtils.Events;

/// <summary>
/// Handles the play/pause events of path dragger on the active item
/// </summary>
public class LineDragerLongSceneLevelManager : LongSceneLevelManager {
    /// <summary>
    /// LineDragger of the current active item, null between cleanUpAction and the next
    /// createAction.
    /// </summary>
    LineDragger lineDragger;
    CapitolEventSystem eventSystemInstance;

    protected override void Start()
    {
        base.Start();
        eventSystemInstance = CapitolEventSystem.getInstance();
        // Subscribed once in Start, and never unsubscribed here.
        eventSystemInstance.Pause += OnPauseEvent;
        eventSystemInstance.Run += OnActionEvent;
    }

    public override void createAction(GameObject actionObject)
    {
        base.createAction(actionObject);
        // The active item must contain a LineDragger, otherwise the next line fails on null.
        lineDragger = LongSceneActiveItem.GetComponentInChildren<LineDragger>();
        lineDragger.LevelDone += HandleDone;
    }

    public override void cleanUpAction()
    {
        // Removing a handler that HandleDone already removed has no effect.
        lineDragger.LevelDone -= HandleDone;
        lineDragger = null;
        base.cleanUpAction();
    }

    /// <summary>
    /// Triggered when item plays
    /// </summary>
    /// <param name="dispatcher"></param>
    /// <param name="target"></param>
    protected override void OnActionEvent(CapitolEventSystem dispatcher, GameObject target)
    {
        base.OnActionEvent(dispatcher, target);
        OnWaveButtonEvent(target);
    }

    /// <summary>
    /// Triggered when item pauses
    /// </summary>
    /// <param name="dispatcher"></param>
    /// <param name="target"></param>
    protected override void OnPauseEvent(CapitolEventSystem dispatcher, GameObject target)
    {
        base.OnPauseEvent(dispatcher, target);
        OnPauseButtonEvent(target);
    }

    //Pause animation
    void OnPauseButtonEvent(GameObject parameter)
    {
        // Unity's bool conversion also treats a destroyed LineDragger as false.
        if (lineDragger)
        {
            lineDragger.Pause();
        }
    }

    //Play animation
    void OnWaveButtonEvent(GameObject parameters)
    {
        if (lineDragger)
        {
            lineDragger.Play();
        }
    }

    /// <summary>
    /// On script complete, unlock learning element
    /// </summary>
    /// <param name="isUnlocked"></param>
    void HandleDone(bool isUnlocked)
    {
        // Only success unlocks. Either outcome unsubscribes, so only the first result per
        // createAction is acted on.
        if(isUnlocked)
            unlockLearningElement();
        lineDragger.LevelDone -= HandleDone;
    }

}
