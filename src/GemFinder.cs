/*
 * PutQ places a gem at the end of a random path from cell (0,0) and puts obstacles and bombs off
 * that path. It shows them while a clock hand turns once, then timeDone hides gem and bombs and
 * opens input. Clicking a neighbor of qualefen's cell runs AnimateAxe, which digs, moves qualefen,
 * sets off a bomb or collects the gem, depending on the cell's children. canClick gates input and
 * is closed while these animations run. A bomb costs a life and returns qualefen to the start; a
 * gem leads through GoodEffectDone to a harder round until toAsk rounds are done.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Common;
using UnityEngine;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;

public class GemFinder : MainGameScript
{
    public LifeHUD lifeHUD;
    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip axeFX;

    /// <summary>
    /// Seconds for the memorize phase. PutQ adds one before each round, so with the default 3 the
    /// first round shows the board for 4 seconds and the second for 5.
    /// </summary>
    public float timeToMemorize = 3;

    public Transform clockHand;
    /// <summary>
    /// Re-parented to the cell it stands on; qualefenX and qualefenY hold that cell's grid
    /// coordinates for the neighbor test.
    /// </summary>
    public GameObject qualefen;
    /// <summary>
    /// Shown at the clicked cell only for the 1.02 second dig in AnimateAxe.
    /// </summary>
    public GameObject axe;
    public GameObject gemPrefab;

    public GameObject obstaclePrefab, bombPrefab;

    /// <summary>
    /// Rounds to play. PutQ increments asked at the start of each round, so GoodEffectDone ends
    /// with victory after the toAsk-th gem.
    /// </summary>
    public int toAsk = 5;
    /// <summary>
    /// Changed by GoodEffectDone between rounds: obstacles drop by one per round down to a floor of
    /// 1, and bombs rise by one. With these defaults, round 2 has 4 obstacles and 3 bombs.
    /// </summary>
    [ReadOnly] public int numberOfObstacles = 5;

    [ReadOnly] public int numberOfBombs = 2;

    /// <summary>
    /// Index 0 is shown normally. Index 1 is shown from a bomb hit until the explosion effect
    /// finishes or a new round starts.
    /// </summary>
    public GameObject[] moleFaces;
    /// <summary>
    /// Each eye can be clicked once per round to reveal gem and bombs for one second; PutQ
    /// reactivates all of them.
    /// </summary>
    public GameObject[] eyes;

    /// <summary>
    /// Indexed grid[x][y] with x below rows and y below cols; cell (0,0) is the start.
    /// </summary>
    public GridRep grid;
    /// <summary>
    /// Gem, obstacles and bombs are spawned here and then parented to their cells.
    /// </summary>
    public Transform bagPosition;
    public GameObject holePrefab;

    public ParticleSystemCleaner boomEffectPrefab, goodEffectPrefab;
    
    /// <summary>
    /// Input gate shared by the click handlers. It is closed during the memorize phase and
    /// animations, and reopened by timeDone, by qualefen's move completion and by BoomEffectDone.
    /// </summary>
    public bool canClick;

    /// <summary>
    /// Randomizers that draw the child indices of gem and obstacles. Each is reset when it has no
    /// numbers left, so draws continue across rounds.
    /// </summary>
    private Randomizer rndGem;
    private Randomizer rndObstacle;

    /// <summary>
    /// Grows by one each round before the path length is chosen.
    /// </summary>
    private int correctPathLengthVar = 1;
    private int asked;
    private List<GameObject> obstacles;
    private List<GameObject> bombs;
    /// <summary>
    /// Holes dug this round. They are destroyed on a bomb hit and when a round ends, and PutQ
    /// starts a new list.
    /// </summary>
    private List<GameObject> holes;
    /// <summary>
    /// Grid cells from (0,0) to the gem's cell. Obstacles and bombs are never placed on them, so
    /// these cells stay free for a route to the gem.
    /// </summary>
    private List<GameObject> correctPath;
    private GameObject gem;

    
    /// <summary>
    /// Grid coordinates of qualefen's cell, read by GridCellClicked for the neighbor test and set
    /// every time qualefen is re-parented.
    /// </summary>
    private int qualefenX;
    private int qualefenY;

    new void Start()
    {
        // Starts a fresh SoundManager and registers this level's effects under the "SFX" group.
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        axeFXClip = sManager.addSound(axeFX, "SFX");

        // Every cell and eye gets a click handler once here. The handlers check canClick, so they
        // stay subscribed across rounds.
        for (int i = 0; i < grid.rows; i++)
        {
            for (int j = 0; j < grid.cols; j++)
            {
                grid[i][j].GetOrAddComponent<MouseEventSystem>().MouseEvent += GridCellClicked;
            }
        }

        for (int i = 0; i < eyes.Length; i++)
        {
            eyes[i].GetOrAddComponent<MouseEventSystem>().MouseEvent += EyeClicked;
        }

        rndGem = new Randomizer(1, 15,false);
        rndObstacle = new Randomizer(1,3,false);

        PutQ();
    }

    private void EyeClicked(GameObject target, MouseEventType type)
    {
        switch (type)
        {
            case MouseEventType.Click:
                if (canClick)
                {
                    target.SetActive(false);
                    StartCoroutine(ShowBombsAndGem());
                }

                break;
        }
    }

    /// <summary>
    /// Reveals the current round's gem and bombs for one second, then hides them again.
    /// </summary>
    IEnumerator ShowBombsAndGem()
    {
        gem.SetActive(true);
        
        foreach (var bomb in bombs)
        {
            bomb.SetActive(true);
        }

        yield return new WaitForSeconds(1);
        
        gem.SetActive(false);
        
        foreach (var bomb in bombs)
        {
            bomb.SetActive(false);
        }
    }

    private void GridCellClicked(GameObject target, MouseEventType type)
    {
        switch (type)
        {
            case MouseEventType.Click:
                if (canClick)
                {
                    //Axe can only be in cells without obstacles
                    if (target.transform.childCount > 0)
                    {
                        // Obstacle cells are recognised by their first child's name containing
                        // "obstacle", so the obstacle prefab name must keep that word.
                        if (target.transform.GetChild(0).name.Contains("obstacle"))
                        {
                            Debug.Log("OBSTACLE HERE");
                            return;
                        }
                    }


                    // Cell names carry coordinates after underscores. For example, a name of the
                    // form prefix_3_2 gives x = 3 and y = 2; other names make int.Parse throw.
                    var split = target.name.Split('_');
                    var x = int.Parse(split[1]);
                    var y = int.Parse(split[2]);
                    var targetPoint = new GridPoint(x, y);
                    var qualefenPoint = new GridPoint(qualefenX, qualefenY);
                    // Only cells that grid.isNeighbor reports as adjacent to qualefen's cell start
                    // the axe. Other clicks are ignored and leave canClick open.
                    if (grid.isNeighbor(qualefenPoint, targetPoint))
                    {
                        StartCoroutine(AnimateAxe(target, targetPoint));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Sound handles filled in Start. pickaxeSound keeps the playing axe sound so AnimateAxe can
    /// stop it when the swing ends.
    /// </summary>
    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;
    private SoundClip axeFXClip;
    private AudibleSound pickaxeSound;

    IEnumerator AnimateAxe(GameObject target, GridPoint targetPoint)
    {
        // Closed for the whole dig. The move tween or BoomEffectDone reopens it, while a found gem
        // leaves it closed until the next round's timeDone.
        canClick = false;
        // Digs only in an empty cell or in one whose single child is a bomb or the gem. A cell
        // holding just a hole skips straight to the move below.
        if (target.transform.childCount == 0 || target.transform.childCount == 1 &&
            (target.transform.GetChild(0).name.Contains("bomb")|| target.transform.GetChild(0).name.Contains("gems")))
        {
            axe.transform.position = target.transform.position;
            pickaxeSound = sManager.Play(axeFXClip);
            axe.SetActive(true);
            yield return new WaitForSeconds(1.02f);
            axe.SetActive(false);
            pickaxeSound.Stop();

            // The hole is offset slightly from the cell centre and parented to the cell. In an
            // empty cell it becomes child 0, so the next check moves qualefen there; under a bomb
            // or gem it comes after them.
            GameObject hole = Instantiate(holePrefab,
                new Vector3(target.transform.position.x - .07f, target.transform.position.y + 0.03f,
                    target.transform.position.z), Quaternion.identity);
            hole.transform.parent = target.transform;
            holes.Add(hole);
        }

        // Child 0's name decides the outcome: a hole means a walk, then a bomb is checked, then
        // the gem.
        if (target.transform.childCount >= 1 && target.transform.GetChild(0).name.Contains("hole"))
        {
            // Re-parenting keeps qualefen's world position, so tweening its local position to zero
            // slides it from the old cell into this one over one second.
            qualefen.transform.parent = grid[targetPoint.x][targetPoint.y].transform;
            qualefenX = targetPoint.x;
            qualefenY = targetPoint.y;
            qualefen.GetComponent<Animator>().enabled = true;
            qualefen.transform.LookAt2D(grid[targetPoint.x][targetPoint.y].transform);
            qualefen.transform.DOLocalMove(Vector3.zero, 1).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    //Goal: stop the animation at the end of the cycle, meaning the first frame after the animator is disabled.
                    qualefen.GetComponent<Animator>().enabled = false;
                    // Input reopens only once qualefen has reached the cell.
                    canClick = true;
                });
        }
        else if (target.transform.GetChild(0).name.Contains("bomb"))
        {
            Debug.Log("BOMB HIT");
            moleFaces[0].SetActive(false);
            moleFaces[1].SetActive(true);
            // DoBadExplosion handles the revealed bomb, including the life loss, and reopens input
            // through BoomEffectDone.
            StartCoroutine(DoBadExplosion(target.transform.GetChild(0).gameObject));
        }
        else if (target.transform.GetChild(0).name.Contains("gems"))
        {
            Debug.Log("GEM FOUND");
            sManager.Play(goodFXClip);
            // The gem was hidden by timeDone and is shown again in its cell while the good effect
            // plays. When the effect finishes, GoodEffectDone moves on.
            gem.SetActive(true);
            //Most of the time gem is destroyed
            Instantiate(goodEffectPrefab, target.transform.position, Quaternion.identity).ParticleSystemDone += GoodEffectDone;
            // qualefen walks onto the gem's cell as in a normal move, but the completion does not
            // reopen canClick.
            qualefen.transform.parent = grid[targetPoint.x][targetPoint.y].transform;
            qualefenX = targetPoint.x;
            qualefenY = targetPoint.y;
            qualefen.GetComponent<Animator>().enabled = true;
            qualefen.transform.LookAt2D(grid[targetPoint.x][targetPoint.y].transform);
            qualefen.transform.DOLocalMove(Vector3.zero, 1).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    //Goal: stop the animation at the end of the cycle, meaning the first frame after the animator is disabled.
                    qualefen.GetComponent<Animator>().enabled = false;
                });
        }
    }

    /// <summary>
    /// Shows the bomb for half a second, plays the bad sound and takes a life. On the last life the
    /// game ends as Dead; otherwise BoomEffectDone restores the round when the explosion effect
    /// finishes.
    /// </summary>
    IEnumerator DoBadExplosion(GameObject bomb)
    {
        bomb.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        bomb.SetActive(false);
        sManager.Play(badFXClip);
        if (lifeHUD.decreaseLifes() == 0)
        {
            Instantiate(boomEffectPrefab, bomb.transform.position, Quaternion.identity);
            Debug.Log("END GAME BAD");
            canClick = false;
            die(MainScriptDieType.Dead);
        }
        else
        {
            Instantiate(boomEffectPrefab, bomb.transform.position, Quaternion.identity).ParticleSystemDone += BoomEffectDone;
        }
    }

    /// <summary>
    /// qualefen snaps back to cell (0,0) facing (0,1) and this round's holes are removed. Gem,
    /// obstacles and bombs stay where they were.
    /// </summary>
    private void BoomEffectDone(ParticleSystemEvent target)
    {
        
        moleFaces[1].SetActive(false);
        moleFaces[0].SetActive(true);
        
        qualefen.transform.parent = grid[0][0].transform;
        qualefen.transform.localPosition = Vector3.zero;
        qualefenX = 0;
        qualefenY = 0;
        qualefen.transform.LookAt2D(grid[0][1].transform);
        
        foreach (var hole in holes)
        {
            Destroy(hole);
        }

        canClick = true;
    }

    private void GoodEffectDone(ParticleSystemEvent target)
    {
        // asked was incremented by PutQ at round start. With toAsk = 5, this check passes after
        // the fifth gem and the board is not cleared.
        if (asked >= toAsk)
        {
            Debug.Log("END GAME GOOD");
            canClick = false;
            die(MainScriptDieType.Victory);
            return;
        }

        // Unity defers Destroy to the end of the frame, so these objects still count as cell
        // children while PutQ places the next round.
        Destroy(gem);
        
        foreach (var obstacle in obstacles)
        {
            Destroy(obstacle);
        }
        foreach (var bomb in bombs)
        {
            Destroy(bomb);
        }

        foreach (var hole in holes)
        {
            Destroy(hole);
        }

        numberOfObstacles -= 1;
        if (numberOfObstacles < 1) numberOfObstacles = 1;

        numberOfBombs += 1;

        PutQ();
    }

    private void PutQ()
    {
        foreach (var eye in eyes)
        {
            eye.SetActive(true);
        }

        timeToMemorize++;
        // Input stays closed for the memorize phase until the clock tween calls timeDone.
        canClick = false;
        
        asked++;

        holes = new List<GameObject>();

        moleFaces[1].SetActive(false);
        moleFaces[0].SetActive(true);
        // qualefen starts each round on (0,0) facing (0,1). The start's neighbors (0,1) and (1,0)
        // are kept free of obstacles and bombs below.
        qualefen.transform.parent = grid[0][0].transform;
        qualefen.transform.localPosition = Vector3.zero;
        qualefen.transform.LookAt2D(grid[0][1].transform);
        qualefenX = 0;
        qualefenY = 0;

        correctPath = new List<GameObject>();
        correctPath.Add(grid[0][0]);
        

        correctPathLengthVar += 1;
        // Random.Range with integer bounds excludes the maximum, so pLength equals
        // correctPathLengthVar: 2 in the first round, 3 in the second.
        int pLength = UnityEngine.Random.Range(correctPathLengthVar, correctPathLengthVar + 1);

        int x = 0, y = 0;

        int prevX = 0;
        int prevY = 0;
        
        // Adds pLength + 1 steps, so the first round's path holds 4 cells including (0,0). Steps
        // go in -y, +x or +y only, never -x.
        for (int i = 0; i <= pLength; i++)
        {
            // Caps the retries for one step; after 1000 rejected draws the last candidate is used
            // as it is.
            int breaker = 1000;
            bool overBorder;
            do
            {
                x = prevX;
                y = prevY;
                int pathChange = UnityEngine.Random.Range(0, 3);
                overBorder = false;
                
                switch (pathChange)
                {
                    case 0:
                        y -= 1;
                        // A step off the grid is clamped and marked overBorder so the do-while
                        // draws again.
                        if (y < 0)
                        {
                            y = 0;
                            overBorder = true;
                        }

                        break;
                    case 1:
                        x += 1;
                        if (x >= grid.rows)
                        {
                            x = grid.rows - 1;
                            overBorder = true;
                        }

                        break;
                    case 2:
                        y += 1;
                        if (y >= grid.cols)
                        {
                            y = grid.cols - 1;
                            overBorder = true;
                        }

                        break;
                }

                if (!overBorder)
                {
                    // Landing on the cell before the previous one would reverse the last step, so
                    // that is rejected the same way. The loop condition also rejects stepping back
                    // onto (0,0).
                    if (correctPath.Count >= 2)
                    {
                        overBorder = grid[x][y] == correctPath[correctPath.Count - 2];
                    }
                }
                
                breaker -= 1;
                if (breaker <= 0)
                {
                    Debug.Log("1000 cicles done, break out of cicle");
                    break;
                }
            } while (overBorder || x == 0 && y == 0);

            Debug.Log("Loops done: " + (1000 - breaker));
            
            correctPath.Add(grid[x][y]);
            prevX = x;
            prevY = y;
        }

        // x and y still hold the path's last cell, so the gem lands at the path end, tweening from
        // the bag into the cell over one second.
        gem = Instantiate(gemPrefab, bagPosition.position, Quaternion.identity);
        gem.transform.parent = grid[x][y].transform;

        if (!rndGem.randomRule.hasNumbersLeft())
        {
            rndGem.randomRule.Reset();
        }
        // The drawn value minus one selects which child of the gem's ObjectSequence is shown.
        gem.GetComponent<ObjectSequence>().setCurrentChildIndex(rndGem.getRandom(false)-1);
        
        gem.transform.DOLocalMove(Vector3.zero, 1).SetEase(Ease.Linear);
        gem.transform.DOScale(Vector3.one, 1).SetEase(Ease.Linear);

        obstacles = new List<GameObject>();
        for (int i = 0; i < numberOfObstacles; i++)
        {
            GameObject obstacle = Instantiate(obstaclePrefab, bagPosition.position, Quaternion.identity);

            if (!rndObstacle.randomRule.hasNumbersLeft())
            {
                rndObstacle.randomRule.Reset();
            }
            obstacle.GetComponent<ObjectSequence>().setCurrentChildIndex(rndObstacle.getRandom(false)-1);

            // Redraws random cells until one has no children, is off the path and is neither (0,1)
            // nor (1,0). (0,0) is excluded because it holds qualefen and is on the path.
            while (true)
            {
                x = UnityEngine.Random.Range(0, grid.rows);
                y = UnityEngine.Random.Range(0, grid.cols);

                if (grid[x][y].transform.childCount > 0 || correctPath.Contains(grid[x][y]) || x == 0 && y == 1 || x == 1 && y == 0)
                {
                    continue;
                }

                break;
            }
        
            obstacle.transform.parent = grid[x][y].transform;
            obstacle.transform.localPosition = Vector3.zero;
            obstacles.Add(obstacle);
        }
        
        bombs = new List<GameObject>();
        for (int i = 0; i < numberOfBombs; i++)
        {
            GameObject bomb = Instantiate(bombPrefab, bagPosition.position, Quaternion.identity);

            while (true)
            {
                x = UnityEngine.Random.Range(0, grid.rows);
                y = UnityEngine.Random.Range(0, grid.cols);

                // Same placement rule as obstacles, plus an explicit skip of (0,0). Bombs then
                // tween in from the bag like the gem.
                if (grid[x][y].transform.childCount > 0 || correctPath.Contains(grid[x][y]) || x == 1 && y == 0 || x == 0 && y == 0 || x == 0 && y == 1)
                {
                    continue;
                }

                break;
            }
        
            bomb.transform.parent = grid[x][y].transform;
            bomb.transform.DOLocalMove(Vector3.zero, 1).SetEase(Ease.Linear);
            bomb.transform.DOScale(Vector3.one, 1).SetEase(Ease.Linear); 
            bombs.Add(bomb);
        }

        // The clock hand makes one full turn in timeToMemorize seconds and then calls timeDone,
        // ending the memorize phase.
        clockHand.eulerAngles = Vector3.zero;
        clockHand.DORotate(new Vector3(0, 0, -360), timeToMemorize, RotateMode.FastBeyond360).SetEase(Ease.Linear)
            .OnComplete(timeDone);
    }

    void timeDone()
    {
        canClick = true;
        Debug.Log("Start game");
        // KillAll stops every running DOTween tween, not only the clock's, before gem and bombs
        // are hidden for play.
        DOTween.KillAll();
        gem.SetActive(false);
        foreach (var bomb in bombs)
        {
            bomb.SetActive(false);
        }
    }
}
