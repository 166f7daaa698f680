/*
 * Drives a grid level where a tractor moves cell to cell by arrow keys or on-screen arrows,
 * clearing wheat as it goes. Each move first asks checkMove whether the target cell may be
 * entered; checkMove also scores plain wheat and makes numbered wheat be taken in ascending order.
 * doMove then reparents the tractor to the new cell and tweens it there. tractorIsMoving blocks
 * further moves until the tween ends, and then checkEnd raises LevelDone once no wheat is left.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Visual;
using System;
using System.Linq;
using EduUtils.GameUtil;

public class MowTheWheatLevel : MonoBehaviour
{
    public FarmerLevelManager mainScript;

    public ScoreBag score;

    public float tractorSpeed = 0.5f;

    public GameObject wheatGatherEffect;

    /// <summary>
    /// Number of the last numbered wheat taken; only the cell numbered one higher may be entered
    /// next.
    /// </summary>
    public int lastGoodWheat;
    public GameObject upArrow, downArrow, leftArrow, rightArrow;

    [SerializeField]
    public FarmerGrid grid;

    private GameObject tractor;

    public GameObject tractorPrefab;

    /// <summary>
    /// True from the start of a move until its tween completes, and left true once the level is
    /// done so that input stays blocked.
    /// </summary>
    public bool tractorIsMoving;

    public GameObject startingCellBgPrefab;

    private GameObject startingCellBg;


    private FarmerGridElement current;

    public event UnityEngine.Events.UnityAction LevelDone;

    private EduUtils.Events.KeyboardEventSystem keyboard;
    /// <summary>
    /// The cell being left; its type is set to EMPTY again when the tween finishes.
    /// </summary>
    private FarmerGridElement previouse;
    /// <summary>
    /// Numbered cells refused since the last good take, so each refusal sounds once until a good
    /// take clears the list.
    /// </summary>
    private List<FarmerGridElement> badTakes = new List<FarmerGridElement>();

    // Use this for initialization
    void Start()
    {

        FarmerGridElement spawn = null;
        // The first cell flagged isSpawn is the start; the tractor and the starting background are
        // placed there.
        foreach (FarmerGridElement cell in grid)
        {
            if (cell.isSpawn)
            {
                spawn = cell;

                break;
            }
        }

        int count = 0;
        // Every cell whose type name starts with WHEAT counts toward the maximum score, plain and
        // numbered alike.
        foreach (FarmerGridElement cell in grid)
        {
            if (cell.elementType.ToString().StartsWith("WHEAT"))
            {
                count++;
            }
        }

        // maxValue is set before currentValue because the currentValue setter divides by it.
        score.maxValue = count;
        score.currentValue = 0;
        score.Reset();

        current = spawn;
        tractor = Instantiate(tractorPrefab, current.transform.position, Quaternion.identity);
        // Parenting the tractor to its cell lets doMove tween its local position to zero to reach
        // each new cell.
        tractor.transform.parent = current.transform;

        startingCellBg = Instantiate(startingCellBgPrefab, current.transform.position, Quaternion.identity);

        keyboard = this.gameObject.AddComponent<KeyboardEventSystem>();
        keyboard.addKey(KeyCode.UpArrow);
        keyboard.addKey(KeyCode.DownArrow);
        keyboard.addKey(KeyCode.RightArrow);
        keyboard.addKey(KeyCode.LeftArrow);

        // These addMap calls tie W, S, D and A to the arrow keys that the keyboard handler checks.
        keyboard.addMap(KeyCode.W, KeyCode.UpArrow);
        keyboard.addMap(KeyCode.S, KeyCode.DownArrow);
        keyboard.addMap(KeyCode.D, KeyCode.RightArrow);
        keyboard.addMap(KeyCode.A, KeyCode.LeftArrow);

        keyboard.KeyBoardEvent += Keyboard_KeyBoardEvent;


        upArrow.AddComponent<SequenceMouseEvent>().MouseEvent += arrowClick;
        downArrow.AddComponent<SequenceMouseEvent>().MouseEvent += arrowClick;
        leftArrow.AddComponent<SequenceMouseEvent>().MouseEvent += arrowClick;
        rightArrow.AddComponent<SequenceMouseEvent>().MouseEvent += arrowClick;

        MouseEventProccessor.Instance.captureMouseMouveEvents = true;
    }

    public void doMove()
    {
        // The gather effect only plays when the entered cell still held something.
        if (current._elementType != FarmerGridElement.ElementType.EMPTY)
        {
            Instantiate(wheatGatherEffect, current.transform.position, Quaternion.identity);
        }

        current.elementType = FarmerGridElement.ElementType.EMPTY;
        // Setting parent keeps the world position, so the local move to zero slides the tractor
        // from the old cell to the new one over tractorSpeed seconds.
        tractor.transform.parent = current.transform;
        tractor.transform.DOLocalMove(Vector3.zero, tractorSpeed).SetEase(Ease.Linear).OnComplete(() =>
		{
			previouse.elementType = FarmerGridElement.ElementType.EMPTY;
			tractorIsMoving = false;
			checkEnd();
		});
        mainScript.sManager.Play(mainScript.moveFXClip);
        // From here until the tween completes, every move method returns at once.
        tractorIsMoving = true;
    }

    private void arrowClick(ObjectSequence target, MouseEventType type)
    {
        // DOWN and PRESSED both move and show child 1 as the pressed look, while UP restores child
        // 0; the direction comes from the arrow object's name prefix.
        if (type == MouseEventType.DOWN || type == MouseEventType.PRESSED)
        {
            target.setCurrentChildIndex(1);
            if (target.name.StartsWith("up"))
            {
                moveUp();
            }
            else if (target.name.StartsWith("down"))
            {
                moveDown();
            }
            else if (target.name.StartsWith("left"))
            {
                moveLeft();
            }
            else if (target.name.StartsWith("right"))
            {
                moveRight();
            }
        }
        if (type == MouseEventType.UP)
        {
            target.setCurrentChildIndex(0);
        }

    }

    void Keyboard_KeyBoardEvent(KeyboardEventType keyboardEventType, KeyCode keyCode)
    {
        // Only PRESSED keyboard events move the tractor.
        if (keyboardEventType == KeyboardEventType.PRESSED)
        {
            if (keyCode == KeyCode.LeftArrow)
            {
                moveLeft();
            }
            else if (keyCode == KeyCode.RightArrow)
            {
                moveRight();
            }
            else if (keyCode == KeyCode.DownArrow)
            {
                moveDown();
            }
            else if (keyCode == KeyCode.UpArrow)
            {
                moveUp();
            }
        }
    }

    public void moveLeft()
    {
        if (tractorIsMoving)
        {
            return;
        }
        // A move past the grid edge is ignored, and a refused cell leaves current and previouse
        // untouched.
        if (grid.hasToLeft(current))
        {
            FarmerGridElement nextPt = grid.getToLeft(current);
            if (!checkMove(nextPt)) { return; }

            previouse = current;
            current.elementType = FarmerGridElement.ElementType.EMPTY;
            current = nextPt;
            // Rotations by direction: up 0, left 90, right -90, down 180 degrees.
            tractor.transform.set2DRotation(90);
            doMove();
        }
    }

    public void moveRight()
    {
        if (tractorIsMoving)
        {
            return;
        }
        if (grid.hasToRight(current))
        {
            FarmerGridElement nextPt = grid.getToRight(current);
            if (!checkMove(nextPt)) { return; }

            previouse = current;
            current.elementType = FarmerGridElement.ElementType.EMPTY;
            current = nextPt;
            tractor.transform.set2DRotation(-90);
            doMove();
        }
    }

    public void moveUp()
    {
        if (tractorIsMoving)
        {
            return;
        }
        if (grid.hasAbove(current))
        {
            FarmerGridElement nextPt = grid.getAbove(current);
            if (!checkMove(nextPt)) { return; }

            previouse = current;
            current.elementType = FarmerGridElement.ElementType.EMPTY;
            current = nextPt;
            tractor.transform.set2DRotation(0);
            doMove();
        }
    }

    public void moveDown()
    {
        if (tractorIsMoving)
        {
            return;
        }
        if (grid.hasBelow(current))
        {
            FarmerGridElement nextPt = grid.getBelow(current);
            if (!checkMove(nextPt)) { return; }

            previouse = current;
            current.elementType = FarmerGridElement.ElementType.EMPTY;
            current = nextPt;
            tractor.transform.set2DRotation(180);
            doMove();
        }
    }

    private bool checkMove(FarmerGridElement cell)
    {
        // BAD cells block the tractor, and EMPTY cells are entered without scoring.
        if (cell.elementType == FarmerGridElement.ElementType.BAD)
        {
            return false;
        }

        if (cell.elementType == FarmerGridElement.ElementType.EMPTY )
        {
            return true;
        }

        if (cell.elementType == FarmerGridElement.ElementType.WHEAT) 
        {
            score.currentValue++;
            return true;
        }

        // Any other type must be named with an underscore followed by its number, which int.Parse
        // reads; with lastGoodWheat at 2, only number 3 is accepted.
        int wheatNumber = int.Parse(cell.elementType.ToString().Split('_')[1]);
        if (this.lastGoodWheat + 1 == wheatNumber)
        {
            //its a good take
            Debug.Log("Good wheat index take here. Add sound maybe?");
            mainScript.sManager.Play(mainScript.goodFXClip);

            score.currentValue++;
            this.lastGoodWheat = wheatNumber;

            //clear the balck list
            badTakes = new List<FarmerGridElement>();
            return true;
        }

        //add to the black list to take an error
        if (!badTakes.Contains(cell))
        {
            badTakes.Add(cell);

            Debug.Log("Bad wheat index code here. Take lives maybe?");
            mainScript.sManager.Play(mainScript.badFXClip);
        }

        return false;
    }

    private void checkEnd()
    {
        // Any cell whose type name still starts with WHEAT keeps the level going.
        foreach (FarmerGridElement cell in grid)
        {
            if (cell.elementType.ToString().StartsWith("WHEAT"))
            {
                return;
            }
        }

        // Left true so that no further moves are accepted after the level ends.
        tractorIsMoving = true;

        // The starting background is destroyed only when LevelDone has a listener.
        if (LevelDone != null)
        {
            Destroy(startingCellBg);
            LevelDone();
        }
    }
}
