/*
 * Runs a grid puzzle where the player places the shown animal face into an empty cell, or
 * dismisses a bad face by clicking a separate zone. Start registers sounds and mouse handlers.
 * Then generateGrid fills the board with rocks and spaced starting animals, and putQ picks the
 * next face. A cell click adds an animal and flood-fills same-type neighbours through
 * getGoodNeighbors. Three or more matches start doGoodMatch, which merges them into a milk bottle,
 * raises the progress bar, and then queues the next face, rebuilds the grid at the next
 * difficulty, or ends the game. canClick and canClickBad gate input across all these paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EduUtils.GameUtil;
using RandomizerRules = EduUtils.GameUtil.RandomizerRules;
using EduUtils.Common;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Visual;

public class MilkCollector : EduUtils.Interface.MainGameScript
{
    public LifeHUD lifeHUD;

    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;

    public Transform progressBar;

    public GameObject milkEffectPrefab;

    public ObjectSequence badAnimal;

    /// <summary>
    /// Master input gate: it is cleared while a merge plays or after the game ends, and putQ sets
    /// it again.
    /// </summary>
    public bool canClick;

    public GridRep grid;
    public ObjectSequence animalPrefab;
    public ObjectSequence animalFace;
    public GameObject milkPrefab, rockPrefab;

    /// <summary>
    /// Rocks are placed first and block their cells; generateGrid retries random cells until one is
    /// empty, so this must stay below the number of cells.
    /// </summary>
    public int rockCount = 5;
    public int pregenAnimalsCounts = 2;
    /// <summary>
    /// Minimum straight-line distance between any two pre-placed animals, checked through
    /// isOutOfRange.
    /// </summary>
    public int pregenAnimalMinDistance = 4;

    /// <summary>
    /// Index into both per-difficulty arrays; doGoodMatch raises it after each level, so each array
    /// needs an entry for every level reached.
    /// </summary>
    public int difficulty = 0;
    public int[] milkToCollectPerDificutyLevel;
    /// <summary>
    /// Percentage threshold per level: putQ shows a good face when the draw from procRandom is at
    /// or below it.
    /// </summary>
    public int[] goodAnimalProcPerDifficulty;

    public GameObject badZone;

    /// <summary>
    /// Faces below index 3 count as good and those at 3 and above as bad; these randomizers supply
    /// good faces for levels 1 and 2+ and bad faces for every level.
    /// </summary>
    private Randomizer goodAnimalMediumRandom = new Randomizer(0, 1, false);
    private Randomizer goodAnimalHardRandom = new Randomizer(0, 2, false);
    private Randomizer badAnimalRandom = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(3, 5, false);

    private Randomizer procRandom = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(1, 100, false);

    /// <summary>
    /// Lets a wrong click cost only one life per shown face; putQ sets it again for each new face.
    /// </summary>
    bool canClickBad;

    /// <summary>
    /// Progress-bar rise per bottle, 10 divided by the current level's bottle target.
    /// </summary>
    float proggresbarIncreaseAmmount;

    EduUtils.Sound.SoundManager sManager;

    EduUtils.Sound.SoundClip goodFXClip, badFXClip, clickFXClip;


    void Start()
    {
        // reset runs before getInstance, so the clips below are added to the instance obtained
        // after the reset.
        EduUtils.Sound.SoundManager.reset();
        sManager = EduUtils.Sound.SoundManager.getInstance();

        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");



        // Every cell gets its own handler, and cellClick receives the clicked cell as its target.
        foreach (GameObject cell in grid)
        {
            cell.AddComponent<MouseEventSystem>().MouseEvent += cellClick;
        }

        badZone.AddComponent<MouseEventSystem>().MouseEvent += badZoneClick;

        // Example: a target of 5 bottles gives a step of 2, so five bottles lift the bar by 10
        // units.
        proggresbarIncreaseAmmount = 10f / milkToCollectPerDificutyLevel[difficulty];
        // The grid is built before putQ because putQ opens input.
        generateGrid();
        putQ(); 
    }

    private void putQ()
    {
        // Good faces come from getGoodAnimalIndex, so they match the types generateGrid places.
        // Example: with a threshold of 70, any draw at or below 70 gives a good face and higher
        // draws give a bad one.
        int faceIndex = -1;
        if(procRandom.getRandom() <= goodAnimalProcPerDifficulty[difficulty])
        {
            faceIndex = getGoodAnimalIndex();
        }
        else
        {
            faceIndex = badAnimalRandom.getRandom();
        }

        animalFace.setCurrentChildIndex(faceIndex);
        // Each new face reopens both gates, so a wrong click on it can cost one more life.
        canClick = true;
        canClickBad = true;
    }

    private void badZoneClick(GameObject target, MouseEventType type)
    {
        if(canClick)
        {
            if (type == MouseEventType.OnMouseDown)
            {
                // Indices 3 and above are bad faces, so dismissing one here is the correct move.
                if (animalFace.CurrentChildIndex >= 3)
                {
                    //Play badAnimal animation, one shot
                    UnityEngine.Debug.Log("Bad animal, good click!");

                    sManager.Play(clickFXClip);

                    // Killing the earlier fade by its id stops it from fading the sprite that is
                    // reset to opaque just below.
                    DOTween.Kill("BAD_ANIMAL_COLOR_TWEEN");
                    badAnimal.gameObject.SetActive(true);

                    // The dismissed face's index selects the child shown in badAnimal.
                    badAnimal.CurrentChildIndex = animalFace.CurrentChildIndex;

                    //play animation

                    SpriteRenderer spriteRendererBadAnimal = badAnimal.CurrentChild.GetComponent<SpriteRenderer>();

                    spriteRendererBadAnimal.color = Color.white;

                    Color endColor = new Color(1f, 1f, 1f, 0f);
                    // The sprite stays fully visible for 1 second, then fades to transparent over
                    // 1 second.
                    spriteRendererBadAnimal.DOColor(endColor, 1).SetEase(Ease.Linear)
                         .SetId("BAD_ANIMAL_COLOR_TWEEN")
                         .SetDelay(1f);

                    putQ();
                }
                else
                {
                    // A good face clicked here costs a life only on the first such click, since
                    // canClickBad stays false until the next face. A return of 0 from
                    // decreaseLifes ends the game BAD.
                    if (canClickBad == true)
                    {
                        sManager.Play(badFXClip);

                        if (lifeHUD.decreaseLifes() == 0)
                        {
                            UnityEngine.Debug.Log("END GAME BAD");
                            canClick = false;
                            canClickBad = false;

                            die((int)EduUtils.MainGameInfo.OutcomeType.BAD);
                        }
                        else
                        {
                            UnityEngine.Debug.Log("Good animal, bad click!");
                            canClickBad = false;
                        }
                    }
                }
            }
        }
    }

    private void cellClick(GameObject target, MouseEventType type)
    {
        if (canClick)
        {
            if(type == MouseEventType.OnMouseDown)
            {
                // Only empty cells accept a face; rocks, animals and milk bottles are all children
                // of their cell.
                if(target.transform.childCount == 0)
                {
                    // Faces below 3 are good and may be placed; a bad face clicked onto the grid
                    // is a mistake, handled in the else branch.
                    if (animalFace.CurrentChildIndex < 3)
                    {
                        sManager.Play(clickFXClip);

                        GridPoint targetPoint = grid.getPositionOfDirectChild(target);
                        addAnimal(targetPoint, (int)animalFace.CurrentChildIndex);

                        // The clicked point is seeded first, so it ends up as group[0] and becomes
                        // the merge origin in doGoodMatch.
                        List<GridPoint> foundMatches = new List<GridPoint>();
                        foundMatches.Add(targetPoint);
                        List<GridPoint> goodMatches = getGoodNeighbors(grid.getNeighbors(targetPoint), animalFace.CurrentChildIndex, foundMatches);
                        // The count includes the new animal, so 3 means the new animal plus at
                        // least two connected animals of its type.
                        if (goodMatches.Count < 3)
                        {
                            // After a placement with no match, a board with no empty cell left
                            // cannot take another face, so the game ends BAD. The nested loops
                            // stop at the first empty cell found.
                            bool gridFull = true;
                            for (int i = 0; i < grid.rows; i++)
                            {
                                for (int j = 0; j < grid.cols; j++)
                                {
                                    if (grid[i][j].transform.childCount == 0)
                                    {
                                        gridFull = false;
                                        break;
                                    }
                                }
                                if (gridFull == false)
                                    break;
                            }

                            if (gridFull)
                            {
                                UnityEngine.Debug.Log("GRID FULL, END GAME BAD");
                                canClick = false;
                                canClickBad = false;

                                die((int)EduUtils.MainGameInfo.OutcomeType.BAD);
                            }
                            else
                            {
                                UnityEngine.Debug.Log("no good group yet!");
                                putQ();
                            }
                        }
                        else
                        {
                            UnityEngine.Debug.Log("Good group found!");
                            // Input stays closed until the merge has finished and queued the next face.
                            canClick = false;
                            StartCoroutine(doGoodMatch(goodMatches));
                        }
                    }
                    else
                    {
                        // Same one-life-per-face rule as in badZoneClick.
                        if (canClickBad == true)
                        {
                            sManager.Play(badFXClip);

                            if (lifeHUD.decreaseLifes() == 0)
                            {
                                UnityEngine.Debug.Log("END GAME BAD");
                                canClick = false;
                                canClickBad = false;
                                die((int)EduUtils.MainGameInfo.OutcomeType.BAD);
                            }
                            else
                            {
                                UnityEngine.Debug.Log("Bad animal bad click");
                                canClickBad = false;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Animates the merge in fixed steps. The members slide to group[0] over 0.5 s, and the effect
    /// spawns after 0.6 s. After a further 0.8 s the animals are replaced by one milk bottle on the
    /// origin cell.
    /// </summary>
    private IEnumerator doGoodMatch(List<GridPoint> group)
    {
        sManager.Play(goodFXClip);

        Transform origin = grid[group[0].x][group[0].y].transform;

        // Index 0 is skipped because its animal already sits at the origin.
        for(int i = 1; i < group.Count; i++)
        {
            GridPoint point = group[i];
            Transform child = grid[point.x][point.y].transform.GetChild(0);

            child.DOMove(origin.position, 0.5f);
        }

        yield return new WaitForSeconds(0.6f);

        //Spawn effect

        Instantiate(milkEffectPrefab, origin.position, Quaternion.identity);

        yield return new WaitForSeconds(0.8f);

        // The childCount check skips cells that have no child left.
        foreach (GridPoint point in group)
        {
            if (grid[point.x][point.y].transform.childCount > 0)
                Destroy(grid[point.x][point.y].transform.GetChild(0).gameObject);
        }


        GameObject milk = Instantiate(milkPrefab, origin.position, Quaternion.identity);
        // Parenting the bottle to the cell keeps the cell occupied, so cellClick ignores it from
        // then on.
        milk.transform.parent = origin;
        milk.transform.localPosition = Vector2.zero;

        // Example with 3 bottles per level: the step is about 3.33, so after three bottles
        // rounding may leave the sum just below 0. That is above minus half a step, about -1.67,
        // so it is set to exactly 0.
        float newProgressYVal = progressBar.position.y + proggresbarIncreaseAmmount;

        // Clamps the bar at 0, the full height, so the last bottle can't overshoot it, nor fall
        // short of it by rounding.
        if (newProgressYVal > -proggresbarIncreaseAmmount / 2)
            newProgressYVal = 0;

        progressBar.position = new Vector3(progressBar.position.x, newProgressYVal, 0);

        // A full bar ends the level. difficulty rises, and then either the next level is set up
        // after 0.5 s or, past the last entry of milkToCollectPerDificutyLevel, the game ends
        // GOOD.
        if (progressBar.position.y >= 0)
        {
            canClick = false;

            difficulty++;

            if(difficulty < milkToCollectPerDificutyLevel.Length)
            {
                UnityEngine.Debug.Log("end level good");
                yield return new WaitForSeconds(0.5f);

                proggresbarIncreaseAmmount = 10f / milkToCollectPerDificutyLevel[difficulty];
                // The bar restarts 10 units below full, matching a step of 10 divided by the new
                // target.
                progressBar.position = new Vector3(progressBar.position.x, -10, 0);

                // generateGrid clears every animal, rock and bottle before the new level starts.
                generateGrid();
                putQ();
            }
            else
            {
                UnityEngine.Debug.Log("End game good!");

                canClick = false;
                die((int)EduUtils.MainGameInfo.OutcomeType.GOOD);
            }
        }
        else
            putQ();
    }

    /// <summary>
    /// Depth-first flood fill. Each occupied neighbour not yet collected whose ObjectSequence shows
    /// typeToCheck is added, and then its own neighbours are searched. alreadyKnown is the same
    /// list that is filled and returned, and the Contains check keeps each point from being added
    /// twice. Example: a new animal next to one match, which touches another match, yields three
    /// points.
    /// </summary>
    private List<GridPoint> getGoodNeighbors(GridPoint[] neighbors, uint typeToCheck, List<GridPoint> alreadyKnown)
    {
        List<GridPoint> result = alreadyKnown;
        foreach(GridPoint p in neighbors)
        {
            if (grid[p.x][p.y].transform.childCount != 0)
            {
                if (!result.Contains(p))
                {
                    // A cell whose children hold no ObjectSequence is skipped.
                    ObjectSequence animal = grid[p.x][p.y].GetComponentInChildren<ObjectSequence>();

                    if (animal != null)
                    {
                        if (animal.CurrentChildIndex == typeToCheck)
                        {
                            result.Add(p);
                            getGoodNeighbors(grid.getNeighbors(p), typeToCheck, result);
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Rebuilds the board. It clears all cells, puts rockCount rocks on distinct random cells, then
    /// places pregenAnimalsCounts good animals spaced apart.
    /// </summary>
    private void generateGrid()
    {
        foreach (GameObject cell in grid)
        {
            while(cell.transform.childCount > 0)
            {
                // DestroyImmediate is needed because Destroy only takes effect at the end of the
                // frame, so childCount would never drop and this loop would not end. The
                // empty-cell checks below also rely on the children being gone.
                DestroyImmediate(cell.transform.GetChild(0).gameObject);
            }
        }

        for (int i = 0; i < rockCount; i++)
        {
            GameObject rock = Instantiate(rockPrefab);
            GridPoint randP = grid.getRandomPoint();

            // Retries until an empty cell is drawn, so rocks never share a cell.
            while (grid[randP.x][randP.y].transform.childCount != 0)
                randP = grid.getRandomPoint();

            rock.transform.parent = grid[randP.x][randP.y].transform;
            rock.transform.localPosition = Vector2.zero;
        }

        List<GridPoint> existingPointsAnimals = new List<GridPoint>();
        for(int i = 0; i < pregenAnimalsCounts; i++)
        {
            bool pointFound = false;
            GridPoint randomPoint = null;
            // Retries until an empty cell is found at the minimum distance from every earlier
            // animal; if too few such cells exist, the loop cannot finish.
            while (pointFound == false)
            {
                randomPoint = grid.getRandomPoint();
                if (grid[randomPoint.x][randomPoint.y].transform.childCount == 0)
                {
                    if (existingPointsAnimals.Count == 0)
                        pointFound = true;
                    else
                        pointFound = isOutOfRange(randomPoint, existingPointsAnimals, pregenAnimalMinDistance);
                }

            }

            // Starting animals use getGoodAnimalIndex, so they are valid types for the current
            // level.
            addAnimal(randomPoint, getGoodAnimalIndex());
            existingPointsAnimals.Add(randomPoint);
        }
    }

    /// <summary>
    /// The animal is parented to the cell and centred on it, which marks the cell as occupied.
    /// </summary>
    private void addAnimal(GridPoint point, int animalIndex)
    {
        ObjectSequence animal = Instantiate(animalPrefab);
        animal.transform.parent = grid[point.x][point.y].transform;
        animal.transform.localPosition = Vector2.zero;

        animal.setCurrentChildIndex(animalIndex);
    }

    /// <summary>
    /// Returns false at the first placed animal closer than pregenAnimalMinDistance. Example with a
    /// minimum of 4: points 3 and 3 apart on each axis are about 4.24 apart and pass, while 2 and 3
    /// apart give about 3.61 and fail.
    /// </summary>
    private bool isOutOfRange(GridPoint randomPoint, List<GridPoint> existingPoints, float range)
    {
        foreach(GridPoint p in existingPoints)
        {
            if(Vector2.Distance(randomPoint, p) < pregenAnimalMinDistance)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Level 0 always uses face 0; level 1 draws from the medium randomizer, and every higher level
    /// draws from the hard one.
    /// </summary>
    private int getGoodAnimalIndex()
    {
        if(difficulty == 0)
        {
            return 0;
        }
        else if(difficulty == 1)
        {
            return goodAnimalMediumRandom.getRandom(true);
        }
        else
        {
            return goodAnimalHardRandom.getRandom(true);
        }
    }


}
