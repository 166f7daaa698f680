/*
 * Runs the counting round: white sheep are laid out on the left and black sheep on the right, and
 * the player picks a number button and a circle in either order. Once both are picked, a number
 * equal to that side's sheep count locks both and flies the button into the circle. A wrong pair
 * costs a life and ends the game at zero. Both picks are cleared after every check, and when both
 * circles are locked the finished flight raises levelDone.
 */
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Interface;
using UnityEngine;
using UnityEngine.Events;
using EduUtils.Events;

public class SheepCounter : MainGameScript
{
    public bool canClick = true;

    public SheepChaserLevelManager mainScript;

    public SelectableGameObject leftCircle;
    public SelectableGameObject rightCircle;
    public SelectableGameObject[] numberButtons;

    public Transform[] rightSheepSpawn;
    public Transform[] leftSheepSpawn;

    public ScaredSheep whiteSheepPrefab;
    public ScaredSheep blackSheepPrefab;
    public GameObject effectPrefab;

    public int whiteCount;
    public int blackCount;

    private SelectableGameObject selectedNumber;
    private SelectableGameObject selectedTarget;

    private List<ScaredSheep> whiteSheep = new List<ScaredSheep>();
    private List<ScaredSheep> blackSheep = new List<ScaredSheep>();

    public event UnityAction levelDone;

    // Use this for initialization
    void Start()
    {
        // whiteCount and blackCount must be set first, and each spawn array needs at least that
        // many points because addSheep indexes them by position.
        addSheep(whiteSheepPrefab, whiteSheep, leftSheepSpawn, whiteCount);
        addSheep(blackSheepPrefab, blackSheep, rightSheepSpawn, blackCount);

        foreach (SelectableGameObject selectableNumber in numberButtons)
        {
            //DO SELECT NUMBERS
            selectableNumber.gameObject.AddComponent<SelectableMouseEvent>().MouseEvent += selectNumber;
        }

        //DO SELECT CIRCLE TARGETS
        leftCircle.gameObject.AddComponent<SelectableMouseEvent>().MouseEvent += selectTarget;
        rightCircle.gameObject.AddComponent<SelectableMouseEvent>().MouseEvent += selectTarget;


    }

    void selectTarget(SelectableGameObject target, EduUtils.Events.MouseEventType type)
    {
        if (canClick)
        {
            if (type == MouseEventType.Up)
            {
                if (target.Selectable)
                {
                    leftCircle.selected = false;
                    rightCircle.selected = false;
                    // Clicking the circle that is already chosen unhighlights both circles without
                    // clearing selectedTarget or running the check.
                    if (selectedTarget != target || selectedTarget == null)
                    {
                        target.selected = true;
                        selectedTarget = target;

                        checkSelection();
                    }
                }
            }
        }
    }

    void selectNumber(SelectableGameObject target, EduUtils.Events.MouseEventType type)
    {
        if (canClick)
        {
            if (type == MouseEventType.Up)
            {
                if (target.Selectable)
                {
                    Debug.Log("doing click!");
                    foreach (SelectableGameObject selectableNumber in numberButtons)
                    {
                        selectableNumber.selected = false;
                    }

                    // As with circles, re-clicking the chosen number only clears highlights, and
                    // the click sound plays only for a new choice.
                    if (selectedNumber != target || selectedNumber == null)
                    {
                        mainScript.sManager.Play(mainScript.clickFXClip);
                        selectedNumber = target;
                        target.selected = true;

                        checkSelection();
                    }
                }
            }
        }

    }

    void checkSelection()
    {
        if (selectedNumber != null && selectedTarget != null)
        {
            // Buttons are numbered by array position plus one: picking numberButtons[2] with the
            // left circle succeeds only with three white sheep.
            int chosenNumber = System.Array.IndexOf(numberButtons, selectedNumber);
            chosenNumber++;
            List<ScaredSheep> referenceArray;
            if (selectedTarget == leftCircle)
            {
                referenceArray = whiteSheep;
            }
            else
            {
                referenceArray = blackSheep;
            }

          
            if (chosenNumber == referenceArray.Count)
            {
                Debug.Log("good click!");
                mainScript.sManager.Play(mainScript.goodFXClip);
                // With Selectable false, SelectableGameObject forces these unselected and the
                // click handlers ignore them from now on.
                selectedNumber.Selectable = false;
                selectedTarget.Selectable = false;
                // The button is held in a local because selectedNumber is nulled below, before the
                // tween finishes.
                SelectableGameObject flyingButton = selectedNumber;
                // The button flies to the circle's first child, so each circle needs at least one
                // child.
                selectedNumber.transform.DOMove(selectedTarget.transform.GetChild(0).position, 1.0f, false).SetEase(Ease.Linear).OnComplete(()
                     =>
                     {
                         flyDone(flyingButton.transform.position);
                     });
            }
            else
            {
                Debug.Log("bad click!");
               mainScript.sManager.Play(mainScript.badFXClip);
                // When decreaseLifes returns 0, clicking stops and the round dies as lost.
                if (mainScript.lifeHUD.decreaseLifes() == 0)
                {
                    Debug.Log("END GAME BAD");
                    canClick = false;
                    die (MainScriptDieType.Dead);
                }
            }

            selectedNumber.selected = false;
            selectedTarget.selected = false;

            selectedNumber = null;
            selectedTarget = null;
        }
    }

    void flyDone(Vector3 target)
    {
        // The round ends only once both circles are locked; otherwise the effect prefab appears
        // where the button landed. The done path checks for listeners first, so without one
        // clicking stays enabled.
        if (leftCircle.Selectable == false && rightCircle.Selectable == false)
        {
            if (levelDone != null)
            {
                canClick = false;
                levelDone();
            }
        }
        else
        {
            Instantiate(effectPrefab, target, Quaternion.identity);
        }
    }

    void addSheep(ScaredSheep sheepPrefab, List<ScaredSheep> sheepArray, Transform[] positions, int sheepCount)
    {
        // positions[i] throws if sheepCount exceeds the spawn array's length.
        for (int i = 0; i < sheepCount; i++)
        {
            ScaredSheep newSheep = Instantiate(sheepPrefab);
            newSheep.isScared = false;
            newSheep.transform.position = positions[i].position;
            newSheep.transform.eulerAngles = positions[i].eulerAngles;
            sheepArray.Add(newSheep);
        }
    }
}
