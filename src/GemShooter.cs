/*
 * Runs a gem shooter on a GridRep. Start fills the upper rows and loads a gem into the barrel, and
 * each click while canShoot is set sends that gem in a straight line to shotTarget. If the gem
 * touches a placed gem, gemHit snaps it into the nearest empty cell from the hit row onward.
 * doCheckBoard then clears its same-colored connected group of three or more and raises the
 * progress bar, and after goDownCount clears goDown shifts the board one row down. canShoot is the
 * gate each of these steps sets or clears. A full last row loses and a full bar wins.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.GameUtil.RandomizerRules;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class GemShooter : MainGameScript
{
    /// <summary>
    /// Gems to clear for a full bar; Start divides the bar's travel by this value.
    /// </summary>
    public int gemsToCollect = 200;
    public GemLevelManager mainScript;
    [ReadOnly]
    public bool canShoot;

    /// <summary>
    /// Rows 0 to fullGenTillRow-1 start completely filled; rows from there up to genTillRow-1 are
    /// filled sparsely by generateGems.
    /// </summary>
    public int fullGenTillRow = 2;
    public int genTillRow = 4;
    /// <summary>
    /// Successful clears needed before goDown shifts the board; with 2, every second clear shifts
    /// it.
    /// </summary>
    public int goDownCount = 2;
    /// <summary>
    /// Percent chance a sparse-row cell gets a gem, provided it also has an occupied neighbor.
    /// </summary>
    public float semiFillProc = 50;
    public TimeCalculator tCalc = new TimeCalculator(11f, 0.8f);

    /// <summary>
    /// Indexed by gem color index, so it needs one entry per color the gem prefab can show.
    /// </summary>
    public ParticleSystemCleaner[] effects;
    
        public Transform progressBar;

    /// <summary>
    /// Gems dropped off the last row by goDown, kept here until flyDone destroys them.
    /// </summary>
    private List<GameObject> cleanUp = new List<GameObject>();

    public GridRep grid;
    public ObjectSequence gemPrefab;
    public Transform gemSpawnPoint;

    public Transform shotTarget;

    private Randomizer gemColorRandom;
    private ObjectSequence gemInBarrel;

    public event UnityAction LevelDone;

    /// <summary>
    /// Counts clears since the last shift; goDown resets it.
    /// </summary>
    private int elimination;
        private float proggresbarIncreaseAmmount;
    private void Start()
    {
        // Bar rise per cleared gem; with 200 gems each gem adds about 0.05135, so clearing 4 lifts
        // the bar by about 0.205.
        proggresbarIncreaseAmmount = 10.27f/gemsToCollect;
        gemColorRandom = Randomizer.CreateRandomizer<SemiRandom>(gemPrefab.children, false);

        generateGems();
        addGemToShooter();
    }

    private void addGemToShooter()
    {
        var gem = Instantiate(gemPrefab);
        gem.setCurrentChildIndex(gemColorRandom.getRandom(false));

        gem.transform.position = gemSpawnPoint.position;
        // gemHit runs when this barrel gem's trigger touches another collider.
        gem.gameObject.AddComponent<ColliderEventSystem>().TriggerEntered += gemHit;

        gemInBarrel = gem;
    }

    private void gemHit(ColliderEventSystem eventTarget, Collider2D other)
    {
        // A gem already parented to a cell has landed, so later contacts from it are ignored and
        // only a gem in flight gets placed.
        if (eventTarget.transform.parent != null)
        {
            return;
        }

        // Killing the flight tween keeps its OnComplete, shotDone, from destroying the gem that is
        // now being placed.
        eventTarget.transform.DOKill();
        eventTarget.GetComponent<Collider2D>().isTrigger = true;

        GameObject target = null;
        var dist = float.PositiveInfinity;
        // The hit collider's parent is taken as the grid cell of the gem that was struck.
        var hitPoint = grid.getPositionOfDirectChild(other.transform.parent.gameObject);


        // Picks the empty cell closest in world distance to the gem, looking only at rows with
        // index at or above the hit row; the cells of earlier rows are never chosen.
        foreach (GameObject cell in grid)
        {
            var point = grid.getPositionOfDirectChild(cell);

            if (cell.transform.childCount == 0 && point.x >= hitPoint.x)
            {
                var cellDist = Vector3.Distance(eventTarget.transform.position, cell.transform.position);
                if (cellDist < dist)
                {
                    target = cell;
                    dist = cellDist;
                }
            }
        }


        if (target != null)
        {
            // Parenting first lets DOLocalMove to zero slide the gem to the cell's center. It also
            // makes any later gemHit call for this gem return early.
            eventTarget.transform.parent = target.transform;

            var time = tCalc.calcTime(eventTarget.transform.position, target.transform.position);
            eventTarget.transform.DOLocalMove(Vector3.zero, time)
                .SetEase(Ease.Linear)
                .OnComplete(() => doCheckBoard(eventTarget.gameObject.GetComponent<ObjectSequence>()));
        }
        else
        {
            Debug.Log("Could not find apopriate cell, destroying");
            Destroy(eventTarget.gameObject);
            // A gem with no free cell is discarded, and the game is lost if the last row has no
            // empty cell left.
            var lastRow = grid.Length - 1;
            var hasEmptyCell = false;
            for (var i = 0; i < grid[lastRow].Length; i++)
            {
                if (grid[lastRow][i].transform.childCount == 0)
                {
                    hasEmptyCell = true;
                    break;
                }
            }

            if (!hasEmptyCell)
            {
                Debug.Log("end game bad!");
                canShoot = false;
                die(MainScriptDieType.Dead);
                return;
            }
            canShoot = true;
        }

        // Reached after a landing or a discard; a new gem is loaded at once, even while the
        // landing tween still runs, but after a landing shooting waits for doCheckBoard.
        addGemToShooter();
    }

    private void endLevel()
    {
        Debug.Log("end level good!");
        if (LevelDone != null)
            LevelDone();
    }

    private void doCheckBoard(ObjectSequence gem)
    {
        // Shooting comes back here; a row shift, the level end or a loss below turn it off again.
        canShoot = true;
        // The landed gem's cell is the start of the flood fill.
        var currentPoint = grid.getPositionOfDirectChild(gem.transform.parent.gameObject);
        // Returns every cell connected to the start through gems of the same color, the start cell
        // included.
        var hit = getGoodNeighbors(currentPoint, gem.CurrentChildIndex);

        var effectPrefab = effects[gem.CurrentChildIndex];
        
        // The count includes the landed gem. For example, a red gem touching two linked reds gives
        // 3, so all three are cleared.
        if (hit.Count >= 3)
        {

            var soundPlayed = false;

            foreach (var p in hit)
            {
                // The explosion sound plays once per clear, not once per gem.
                if (!soundPlayed)
                {
                    mainScript.sManager.Play(mainScript.explodeFXClip);
                    soundPlayed = true;
                }

                Destroy(grid[p.x][p.y].transform.GetChild(0).gameObject);
                Instantiate(effectPrefab, grid[p.x][p.y].transform.position, Quaternion.identity);

            }


            // The bar moves up by the per-gem amount and is clamped at 0, which counts as full.
            var newy = progressBar.position.y + (proggresbarIncreaseAmmount * hit.Count);
            if (newy > 0f) newy = 0f;
            
            progressBar.position = new Vector3(progressBar.position.x, newy, 0f);

            if (progressBar.position.y >= 0f)
            {
                canShoot = false;
                Invoke("endLevel", 1f);
            }
            else
            {
                // Only clears that do not finish the level count toward a row shift.
                elimination++;
                if (elimination >= goDownCount)
                {
                    StartCoroutine(goDown());
                }
            }
        }
        else
        {
            // Without a match, the game ends when no cell in the last row is empty.
            var hasEmptyCell = false;
            var lastRow = grid.Length - 1;
            for (var i = 0; i < grid[lastRow].Length; i++)
            {
                if (grid[lastRow][i].transform.childCount == 0)
                {
                    hasEmptyCell = true;
                    break;
                }
            }

            if (!hasEmptyCell)
            {
                Debug.Log("end game bad!");
                canShoot = false;
                die(MainScriptDieType.Dead);
            }
        }
    }

    private System.Collections.IEnumerator goDown()
    {
        // Shooting stays off for the whole shift.
        canShoot = false;
        elimination = 0;
        yield return new WaitForSeconds(0.5f);

        var lastRow = grid.Length - 1;
        // In the last row, only gems whose column is filled all the way up are detached and
        // dropped. Those are exactly the gems the shift below would push past the grid.
        for (var i = 0; i < grid[lastRow].Length; i++)
        {
            if (grid[lastRow][i].transform.childCount == 0) continue;
            if (hasAbove(new GridPoint(lastRow, i)))
            {
                var gemTransform = grid[lastRow][i].transform.GetChild(0);
                gemTransform.transform.parent = null;
                // With the collider off, the falling gem cannot trigger a gemHit.
                gemTransform.gameObject.GetComponent<Collider2D>().enabled = false;
                var childObject = gemTransform.gameObject;

                gemTransform.DOMoveY(-7f, 0.8f)
                    .SetEase(Ease.Linear)
                    .OnComplete(() => flyDone(ref childObject));

                cleanUp.Add(childObject);
            }
        }

        yield return new WaitForSeconds(0.5f);

        // Moves are collected before any reparenting, so moving one gem cannot change the
        // childCount checks for the others.
        var newPositions = new List<GridPoint>();
        var movedGems = new List<GameObject>();
        for (var i = 0; i < grid.Length; i++)
        {
            for (var j = 0; j < grid[i].Length; j++)
            {
                if (grid[i][j].transform.childCount > 0)
                {
                    var point = new GridPoint(i, j);

                    // Each gem in row 0, and each gem below a fully filled run down from row 0,
                    // moves one row down. Gems below a gap stay where they are.
                    if (i == 0)
                    {
                        point.x++;
                        newPositions.Add(point);
                        movedGems.Add(grid[i][j].transform.GetChild(0).gameObject);
                    }
                    else if (hasAbove(new GridPoint(i, j)))
                    {
                        point.x++;
                        newPositions.Add(point);
                        movedGems.Add(grid[i][j].transform.GetChild(0).gameObject);
                    }
                }
            }
        }


        // Index i in newPositions and movedGems refers to the same gem.
        for (var i = 0; i < movedGems.Count; i++)
        {
            movedGems[i].transform.parent = grid[newPositions[i].x][newPositions[i].y].transform;
            movedGems[i].transform.localPosition = Vector3.zero;
        }

        // Row 0 is always empty after the shift, so it is refilled completely with new gems.
        for (var i = 0; i < grid[0].Length; i++)
        {
            var gem = Instantiate(gemPrefab);
            gem.setCurrentChildIndex(gemColorRandom.getRandom(true));
            gem.transform.parent = grid[0][i].transform;
            gem.transform.localPosition = Vector3.zero;
            gem.GetComponent<Collider2D>().isTrigger = true;
        }

        canShoot = true;
    }

    /// <summary>
    /// gem has to have at least one direkt upper neighberhood, go upwards
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    private bool hasAbove(GridPoint p)
    {
        // Row 0 counts as supported. For lower rows, every cell above in the same column must hold
        // a gem, and the cell p itself is not checked.
        if (p.x == 0) return true;

        for (var i = p.x - 1; i >= 0; i--)
        {
            if (grid[i][p.y].transform.childCount == 0) return false;
        }

        return true;
    }


    /// <summary>
    /// Depth-first search that shares the known list across calls. Each cell is added once, and
    /// cells without a gem or of another color are skipped.
    /// </summary>
    private List<GridPoint> getGoodNeighbors(GridPoint currentPoint, uint typeToCheck,
        List<GridPoint> alreadyKnown = null)
    {
        var known = alreadyKnown;

        var neighbors = grid.getNeighbors(currentPoint, true);

        if (known == null)
        {
            known = new List<GridPoint>();
            known.Add(currentPoint);
        }

        foreach (var n in neighbors)
        {
            if (grid[n.x][n.y].transform.childCount == 0 || known.Contains(n))
                continue;

            var gem = grid[n.x][n.y].GetComponentInChildren<ObjectSequence>();

            if (gem == null || gem.CurrentChildIndex != typeToCheck) continue;

            known.Add(n);
            getGoodNeighbors(n, typeToCheck, known);
        }

        return known;
    }

    private void generateGems()
    {
        for (var i = 0; i < fullGenTillRow; i++)
        {
            for (var j = 0; j < grid[i].Length; j++)
            {
                var gem = Instantiate(gemPrefab);
                gem.setCurrentChildIndex(gemColorRandom.getRandom(true));
                gem.transform.parent = grid[i][j].transform;
                gem.transform.localPosition = Vector3.zero;
                gem.GetComponent<Collider2D>().isTrigger = true;
            }
        }

        for (var i = fullGenTillRow; i < genTillRow; i++)
        {
            for (var j = 0; j < grid[i].Length; j++)
            {
                // Random.Range over floats includes both ends, so with semiFillProc 50 a cell
                // passes when the draw is below 50, about 49 in 99 times. It also needs an
                // occupied neighbor.
                if (Random.Range(1f, 100f) >= semiFillProc || !hasGemInNeighberhood(new GridPoint(i, j))) continue;
                var gem = Instantiate(gemPrefab);
                gem.setCurrentChildIndex(gemColorRandom.getRandom(true));
                gem.transform.parent = grid[i][j].transform;
                gem.transform.localPosition = Vector3.zero;
                gem.GetComponent<Collider2D>().isTrigger = true;
            }
        }

        canShoot = true;
    }


    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && canShoot)
        {
            // Cleared at once so that a second click cannot fire the same gem again.
            canShoot = false;

            var time = tCalc.calcTime(gemInBarrel.transform.position, shotTarget.position);
            // Captured separately because gemHit replaces gemInBarrel with a new gem before this
            // tween's callback can run.
            var gemToMove = gemInBarrel;
            mainScript.sManager.Play(mainScript.shootFXClip);
            gemInBarrel.transform.DOMove(shotTarget.position, time)
                .SetEase(Ease.Linear)
                .OnComplete(() => shotDone(gemToMove));
        }
    }

    /// <summary>
    /// Reached only when the flight was not killed by a hit. The gem missed everything and is
    /// replaced.
    /// </summary>
    private void shotDone(ObjectSequence gem)
    {
        Destroy(gem.gameObject);
        canShoot = true;
        addGemToShooter();
    }

    private void flyDone(ref GameObject gem)
    {
        Destroy(gem.gameObject);
        // Also removes any other dropped gem that has stopped tweening.
        cleanUp.Remove(gem);

        var remove = new List<int>();
        for (var i = 0; i < cleanUp.Count; i++)
        {
            var g = cleanUp[i];

            if (DOTween.IsTweening(g.transform)) continue;

            Destroy(g);
            remove.Add(i);
        }


        // Indices are removed from last to first, so earlier removals do not shift the indices
        // still to be removed.
        for (var i = remove.Count - 1; i >= 0; i--)
        {
            cleanUp.RemoveAt(remove[i]);
        }
    }

    private bool hasGemInNeighberhood(GridPoint current)
    {
        var neighbors = grid.getNeighbors(current, false);

        foreach (var p in neighbors)
        {
            if (grid[p.x][p.y].transform.childCount != 0) return true;
        }

        return false;
    }
}
