using EduUtils.Events;
using EduUtils.Visual;
using UnityEngine;
using UnityEngine.Events;

public class CocoaFruit : MonoBehaviour
{

    /// <summary>
    /// State of the fruit, eery new fruit is in BEFORE
    /// </summary>
    public enum FruitState { BEFORE_GOOD, GOOD, AFTER_GOOD };

    /// <summary>
    /// Is fruit rotten or nah?
    /// </summary>
    [ReadOnly]
    public FruitState currentState = FruitState.BEFORE_GOOD;

    /// <summary>
    /// Index of the position block the fruit occupies
    /// </summary>
    [ReadOnly]
    public int positionIndex;

    /// <summary>
    /// State change tween complete helper
    /// </summary>
    public TweenCallbackHelper fruitAnimHelper;

    /// <summary>
    /// Animator that plays the actial animation
    /// </summary>
    public Animator fruitAnim;

    /// <summary>
    /// On start add listeners.
    /// </summary>
    private void Start()
    {
        // State changes come from string events on the animation helper rather than from timers in
        // this class.
        fruitAnimHelper.TweenEventString += fruitStateChange;
    }


    /// <summary>
    /// Timed callback that changes fruit state.
    /// </summary>
    /// <param name="argument">Current fruit state</param>
    private void fruitStateChange(string argument)
    {
        switch (argument)
        {
            case "RawEnd":
                fruitAnim.Play("fruit", 0);
                currentState = FruitState.GOOD;
                break;
            case "RipeEnd":
                fruitAnim.Play("rotten", 0);
                currentState = FruitState.AFTER_GOOD;
                break;
            // Any argument other than the two known names is treated as the fruit rotting away.
            default:
                dispatchFruitRottedAway();
                break;
        }
    }


    /// <summary>
    /// Event called when fruit has rotted away and needs to be removed.
    /// </summary>
    public event UnityAction<CocoaFruit> FruitRottedAway;

    /// <summary>
    /// Just a wrapper that dispatches the event.
    /// </summary>
    private void dispatchFruitRottedAway()
    {
        Debug.Log("Fruit rotted away!");
        // There is no call when no handler is attached, so a fruit with no owner is simply left in
        // place.
        if (FruitRottedAway != null)
            FruitRottedAway(this);
    }
}
