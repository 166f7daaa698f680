using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class ArrowAndBar : MonoBehaviour
{

    /// <summary>
    /// Shoot power bar object
    /// </summary>
    public PowerBar bar;
    /// <summary>
    /// Bean arrow that sets the flyby direction
    /// </summary>
    public Transform arrow;

    /// <summary>
    /// State of the shoot params setup process
    /// </summary>
    private int state = 0;

    /// <summary>
    /// Event called when shooting direction and speed is defined.
    /// </summary>
    public event UnityAction<float, Transform> SpeedAndDirectionDone;

    /// <summary>
    /// Update loop used for catching input and interacting with scene
    /// </summary>
    void Update()
    {
        // Any mouse button or Space moves to the next step: the first press fixes the direction,
        // the second fixes the power.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2) || Input.GetKeyDown(KeyCode.Space)) {
            if (state == 0) {
                state = 1;
                // Pausing the tween with id "ARROW_ANIM" freezes the arrow at the angle the player
                // chose.
                DOTween.Pause("ARROW_ANIM");
                bar.BarIsActive = true;
            }
            else if (state == 1) {
                state = 2;
                bar.BarIsActive = false;
                if (SpeedAndDirectionDone != null) {
                    // Child 0 of the arrow is its head, and the level uses its position as the
                    // point the bean is launched toward.
                    SpeedAndDirectionDone(bar.currentValue, arrow.GetChild(0));
                }
                // The object removes itself, so the step value 2 is never seen again; each shot
                // creates a new ArrowAndBar.
                Destroy(gameObject);
            }
        }
    }
}
