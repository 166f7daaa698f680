/*
 * Runs a baking round. Pressing a restart button activates the paddle at the same index, which
 * starts baking, and that loaf is then sent either to a box slot or to the trash. Picking a loaf
 * that is already baked ships it at once to the last box that has a free slot. Clicking a box
 * while a loaf is selected ships the loaf there if it is baked and costs a life if it is not.
 * occupiedPlaces and takenSpots are shared by the click handlers and the tween callbacks, so a
 * paddle cannot restart and a slot cannot be claimed twice while a loaf is in flight. Filling
 * every slot wins the round, and losing every life ends it as dead.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Events;
using DG.Tweening;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Interface;


public class BakeOff : MainGameScript
{
    /// <summary>
    /// Cleared when the round ends by a win or a loss; every click handler checks it first.
    /// </summary>
    public bool canClick = true;
    public LifeHUD lifeHUD;
    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;

    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;
    private SoundClip clickFXClip;


    /// <summary>
    /// Paired by index with restartButtons: restartButtons[i] starts paddels[i], and the landing
    /// callbacks map back the same way, so both arrays need the same order and length.
    /// </summary>
    public BreadPaddle[] paddels;

    public GameObject[] restartButtons;

    /// <summary>
    /// Each box's children are slots named bread0 to bread5; an inactive slot is empty, and it
    /// becomes active when a loaf lands in it.
    /// </summary>
    public GameObject[] boxes;

    public  GameObject trash;

    /// <summary>
    /// Holds restart buttons whose paddle is busy. A button is added when pressed and removed only
    /// after its loaf has landed or reached the trash, so pressing a button that reappears
    /// mid-flight does nothing; restarting then would let the landing callback hide the freshly
    /// restarted paddle.
    /// </summary>
    private List<GameObject> occupiedPlaces = new List<GameObject>();

    /// <summary>
    /// Box slots a loaf is flying to; they stay inactive until it lands but are no longer empty.
    /// </summary>
    private List<GameObject> takenSpots = new List<GameObject>();

    /// <summary>
    /// The paddle picked by the last click, or null; box clicks and trash clicks act on it.
    /// </summary>
    private BreadPaddle currentSelected;

    // Use this for initialization
    private void Start()
    {

        // Resets the shared sound manager before this round registers its three clips in the SFX
        // group.
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        foreach (GameObject restartButton in restartButtons)
        {
            restartButton.AddComponent<MouseEventSystem>().MouseEvent += doRestartClick;
        }

        foreach (BreadPaddle paddle in paddels)
        {
            paddle.gameObject.AddComponent<BreadPaddleMouseEvent>().MouseEvent += breadClick;
            paddle.BreadStateChanged += breadStateChanged;
        }

        foreach (GameObject box in boxes)
        {
            box.AddComponent<MouseEventSystem>().MouseEvent += boxClick;
        }

        trash.AddComponent<MouseEventSystem>().MouseEvent += trashClick;
    }

    private void boxClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.DOWN && canClick && currentSelected != null)
        {
            // A null result means the box counts as full; the selection is then kept and nothing
            // else happens.
            GameObject targetBread = getEmptySpot(target);
            if (targetBread == null)
            {
                Debug.Log("No spots in that box, play sound maybe?");
                return;
            }

            // Only a BAKED loaf goes into the box. Any other state leaves the loaf on its paddle
            // and costs a life, and reaching zero lives stops all tweens and ends the round as
            // dead.
            if (currentSelected.state == BreadPaddle.BreadState.BAKED)
            {
                //bread is ok for food
                MoveBreadToBox(targetBread);
            }
            else
            {
                //bread is no ok for food
                Debug.Log("Bad click, play sound and take lives maybe?");
                sManager.Play(badFXClip);
                if (lifeHUD.decreaseLifes() == 0)
                {
                    Debug.Log("END GAME BAD");
                    canClick = false;
                    DOTween.KillAll();
                    die(MainScriptDieType.Dead);
                }
            }
            // Whatever the outcome, the selection is dropped and every highlight is cleared.
            foreach (BreadPaddle p in paddels)
            {
                p.highlight.SetActive(false);
            }
            currentSelected = null;
        }
    }

    private void MoveBreadToBox(GameObject targetBread)
    {
        sManager.Play(goodFXClip);
        // Killing the tweens on the bake bar stops it from growing, so the paddle's state stops
        // changing while the loaf is in flight.
        DOTween.Kill(currentSelected.bakeTween.target);
        // Kept in a local because callers clear currentSelected right after this returns, well
        // before the half-second tween completes.
        BreadPaddle selected = currentSelected;
        // Reserving the slot now keeps getEmptySpot and the search in breadClick from sending a
        // second loaf to it before this one lands.
        takenSpots.Add(targetBread);
        selected.bread.transform.DOMove(targetBread.transform.position, .5f);
        selected.bread.transform.DOScale(targetBread.transform.localScale, .5f).OnComplete(() =>
        {
            doneFlyToBox(selected, targetBread);
        });
        // The restart button shows at once, but occupiedPlaces keeps it inert until doneFlyToBox
        // runs.
        selected.restartButton.SetActive(true);
    }

    private void breadStateChanged(BreadPaddle target, BreadPaddle.BreadState state)
    {
        // Only an active paddle reacts, and only to VERY_BURNED: its loaf flies to the trash on
        // its own, no life is taken, and the paddle's restart button shows.
        if (target.gameObject.activeSelf)
        {
            if (state == BreadPaddle.BreadState.VERY_BURNED)
            {
                //destroy here
                Debug.Log("Bread completly burned, throwing away automaticly. Take lives maybe?");
                target.bread.transform.DOMove(trash.transform.position, .5f);
                target.bread.transform.DOScale(Vector3.zero, .5f).OnComplete(() =>
                {
                    doneBreadFlyToTrash(target);
                });
                target.restartButton.SetActive(true);
            }
        }
    }

    private void doRestartClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.DOWN && canClick)
        {
            // A button still listed here belongs to a paddle whose loaf has not finished its
            // flight.
            if (!occupiedPlaces.Contains(target))
            {
                sManager.Play(clickFXClip);
                int index = System.Array.IndexOf(restartButtons, target);
                occupiedPlaces.Add(target);
                paddels[index].gameObject.SetActive(true);
                target.SetActive(false);
            }
        }
    }

    private void breadClick(BreadPaddle target, MouseEventType type)
    {
        // A paddle whose restart button shows has already sent its loaf away.
        if (canClick && type == MouseEventType.DOWN && !target.restartButton.activeSelf)
        {
            foreach (BreadPaddle p in paddels)
            {
                p.highlight.SetActive(false);
            }
            // Clicking the selected paddle again deselects it; its highlight was already cleared
            // above.
            if (target != currentSelected)
            {
                sManager.Play(clickFXClip);
                currentSelected = target;
                currentSelected.highlight.SetActive(true);
                // A loaf that is already baked when picked is shipped without a box click; if
                // every slot is filled or reserved, it just stays selected.
                if (currentSelected.state == BreadPaddle.BreadState.BAKED)
                {
                    int targetBox = -1;
                    // The search runs from the last box down and stops at the first box with an
                    // inactive slot that no loaf is flying to.
                    for (int i = boxes.Length - 1; i >= 0 && targetBox < 0; i--)
                    {
                        foreach (Transform t in boxes[i].transform)
                        {
                            if (!t.gameObject.activeSelf && !takenSpots.Contains(t.gameObject))
                            {
                                targetBox = i;
                                break;
                            }
                        }
                    }
                    if (targetBox >= 0)
                    {
                        GameObject targetBread = getEmptySpot(boxes[targetBox]);
                        MoveBreadToBox(targetBread);
                        foreach (BreadPaddle p in paddels)
                        {
                            p.highlight.SetActive(false);
                        }
                        currentSelected = null;
                    }
                }
            }
            else
            {
                currentSelected = null;
            }
        }
    }

    private void trashClick(GameObject target, MouseEventType type)
    {
        // The trash takes the selected loaf in any state and costs no life; the bake tween is
        // killed first so the state freezes during the flight.
        if (canClick && type == MouseEventType.DOWN && currentSelected != null)
        {
            sManager.Play(clickFXClip);
            DOTween.Kill(currentSelected.bakeTween.target);

            // Copied before currentSelected is cleared so the tween callback still has the paddle.
            BreadPaddle selected = currentSelected;
            foreach (BreadPaddle p in paddels)
            {
                p.highlight.SetActive(false);
            }
            currentSelected = null;

            selected.bread.transform.DOMove(trash.transform.position, .5f);
            selected.bread.transform.DOScale(Vector3.zero, .5f).OnComplete(() =>
            {
                doneBreadFlyToTrash(selected);
            });
            selected.restartButton.SetActive(true);
        }
    }

    private void doneFlyToBox(BreadPaddle paddle, GameObject target)
    {
        // Hiding the paddle and freeing its restart button lets that button start a new loaf;
        // activating the slot marks it filled for getEmptySpot and for the win check.
        paddle.gameObject.SetActive(false);
        int index = System.Array.IndexOf(paddels, paddle);
        occupiedPlaces.Remove(restartButtons[index]);
        target.SetActive(true);

        checkIfGameDone();
    }

    private void checkIfGameDone()
    {
        // Any inactive slot in any box means the round is not over yet.
        foreach (GameObject box in boxes)
        {
            foreach (Transform b in box.transform)
            {
                if (!b.gameObject.activeSelf)
                {
                    return;
                }
            }
        }

        //end!
        DOTween.KillAll();
        canClick = false;
        Debug.Log("end game good");
        die(MainScriptDieType.Victory);
    }

    private void doneBreadFlyToTrash(BreadPaddle paddle)
    {
        paddle.gameObject.SetActive(false);
        int index = System.Array.IndexOf(paddels, paddle);
        occupiedPlaces.Remove(restartButtons[index]);
    }

    private GameObject getEmptySpot(GameObject box)
    {
        // An active bread5 makes the whole box count as full, with no further search.
        if (box.transform.Find("bread5").gameObject.activeSelf)
        {
            return null;
        }
        // Otherwise the first slot from bread0 to bread5 that is inactive and not reserved is
        // returned; with bread0 and bread1 landed and bread2 reserved, bread3 comes back.
        for (int i = 0; i < 6; i++)
        {
            Transform bread = box.transform.Find("bread" + i);
            if (!bread.gameObject.activeSelf && !takenSpots.Contains(bread.gameObject))
            {
                return bread.gameObject;
            }
        }
        return null;
    }

}
