using DG.Tweening;
using UnityEngine;

/// <summary>
/// A class that manipulates the power bar that 
/// you see in the game in <see cref="MowTheWheatLevel"/>.
/// </summary>
public class PowerBar : MonoBehaviour
{
    /// <summary>
    /// The transform the power bar sprite.
    /// </summary>
    public Transform bar;
    /// <summary>
    /// The internal field of <see cref="BarIsActive"/>
    /// </summary>
    [ReadOnly]
    public bool barIsActive;
    /// <summary>
    /// Speed of the bar
    /// </summary>
    public float barSpeed = 3;

    /// <summary>
    /// The property that manipulates the <see cref="bar"/> visually.
    /// </summary>
    public bool BarIsActive
    {
        get => barIsActive;
        set
        {
            barIsActive = value;
            // DOPlay and DOPause act on the looping scale tween made in Start. Pausing freezes the
            // bar at its current scale.
            if (value)
                bar.transform.DOPlay();
            else
                bar.transform.DOPause();
        }
    }

    /// <summary>
    /// Gets current value of the <see cref="PowerBar"/>
    /// </summary>
    public float currentValue
    {
        // Read from the x scale, which runs between 0 and 1 while the yoyo tween goes back and
        // forth.
        get => bar.transform.localScale.x;
    }

    /// <summary>
    /// Initialize the bar scale. Send a scale to it that loops da infinity and more.
    /// Ease it. Then pause it.
    /// </summary>
    void Start()
    {
        bar.transform.localScale = new Vector3(0, 1, 1);

        // One pass takes barSpeed seconds, so a larger value means a slower bar. With -1 loops it
        // goes from 0 to 1 and back forever.
        bar.transform
            .DOScale(Vector3.one, barSpeed)
            .SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

        // Assigned after the tween exists, so that the pause has something to act on.
        BarIsActive = false;

    }
}
