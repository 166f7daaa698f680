/*
 * Headless xUnit tests that build four game scenes from code (wheat mowing, shade picking into
 * cauldrons, fruit collecting and gem questions followed by gem shooting) and drive each with
 * simulated keys, clicks and time steps. Every test first calls Build.Scene, then adds components
 * and fills their fields, and only then calls Build.Play; input comes after that. The checks cover
 * positions, sequence frames, which clips are playing and the shared static MainGameInfo.outcome,
 * which each test expects to stay null until the final win. The helpers At, Sounds, Pick, Fruits
 * and Gem keep the tests short.
 */
using System.Linq;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using Headless;
using UnityEngine;
using Xunit;
using Cell = FarmerGridElement.ElementType;

public class MowTheWheatToGemsTests
{
    /// <summary>
    /// Unity's Vector3 == treats nearly equal vectors as equal, so positions reached by tweens
    /// still match; the failure message gives the object's name and its actual position.
    /// </summary>
    static void At(float x, float y, Component c) => Assert.True(c.transform.position == new Vector3(x, y, 0), c.name + " at " + c.transform.position);

    /// <summary>
    /// Assert.Equal compares the two sequences item by item against the sorted playing list, so
    /// callers must pass the expected names in alphabetical order, and a missing or extra clip
    /// fails.
    /// </summary>
    static void Sounds(params string[] clips) => Assert.Equal(clips, Build.Playing().OrderBy(c => c));

    /// <summary>
    /// Builds one MowTheWheatLevel whose cells are laid out row by row: cells.Chunk(columns) cuts
    /// the flat list into rows, and the cell at row r, column c is placed at (2c, -2r). spawn is
    /// the flat index r * columns + c, so with 2 columns, spawn 0 is the top-left cell at (0, 0).
    /// </summary>
    static MowTheWheatLevel WheatLevel(FarmerLevelManager farm, int spawn, int columns, params Cell[] cells)
    {
        var go = Build.Go("level");
        var level = go.AddComponent<MowTheWheatLevel>();
        level.mainScript = farm;
        level.score = go.AddComponent<ScoreBag>();
        (level.score.bar, level.score.gold, level.score.maxGoldY) = (Build.Go("bar", go).transform, Build.Go("gold", go).transform, 2);
        level.tractorPrefab = Player.NewPrefab("tractor");
        // One prefab serves as both the starting cell background and the wheat gather effect.
        level.startingCellBgPrefab = level.wheatGatherEffect = Player.NewPrefab("effect");
        // The four arrows are 2-frame sequences in a row at y -10, with x 0, 2, 4 and 6 in the
        // order up, down, left, right.
        var arrows = new[] { "up", "down", "left", "right" }.Select((name, i) => Build.Seq(name, 2, go, i * 2, -10).gameObject).ToArray();
        (level.upArrow, level.downArrow, level.leftArrow, level.rightArrow) = (arrows[0], arrows[1], arrows[2], arrows[3]);
        // The colliders let Build.Click hit the arrows; the first test steers once by clicking the
        // up arrow.
        foreach (var arrow in arrows)
            arrow.AddComponent<BoxCollider2D>();
        level.grid = go.AddComponent<FarmerGrid>();
        // The grid is indexed as grid[row][column], which is how the test reads first.grid[0][1]
        // and first.grid[1][0].
        level.grid.grid = cells.Chunk(columns).Select((row, r) => new MultiDimensionalFarmerElementArray(columns)
        {
            elements = row.Select((type, c) =>
            {
                var cell = Build.Go("cell", go, c * 2, -r * 2).AddComponent<FarmerGridElement>();
                cell._elementType = type;
                // Only the cell whose flat index equals spawn is marked as the spawn cell.
                cell.isSpawn = r * columns + c == spawn;
                // Each cell draws through a 10-frame sequence; the test reads its frame, expecting
                // 5 for an untouched WHEAT_2 and 9 once a wheat cell has been mowed.
                cell.elementGraphics = Build.Seq("look", 10, cell.gameObject);
                return cell;
            }).ToArray()
        }).ToArray();
        return level;
    }

    [Fact]
    public void MowTheWheatMovesByKeysAndArrowsTakesNumberedWheatInOrderAndWinsAfterTheLastLevel()
    {
        Build.Scene();
        var farm = Build.Go("farm").AddComponent<FarmerLevelManager>();
        (farm.goodFX, farm.badFX, farm.moveFX) = (Build.Clip("good"), Build.Clip("bad"), Build.Clip("move"));
        // Layout of the first level: top row EMPTY (the spawn, at (0,0)) and WHEAT_2 (at (2,0));
        // bottom row WHEAT_1 (at (0,-2)) and BAD (at (2,-2)).
        var first = WheatLevel(farm, 0, 2, Cell.EMPTY, Cell.WHEAT_2, Cell.WHEAT_1, Cell.BAD);
        // The second level is a single column with WHEAT on top and the spawn on the EMPTY cell
        // below it.
        var last = WheatLevel(farm, 1, 1, Cell.WHEAT, Cell.EMPTY);
        farm.levels = new[] { first, last };
        Build.Play();
        // Only the first level is active after Build.Play.
        Assert.False(last.gameObject.activeSelf);
        var tractor = GameObject.Find("tractor(Clone)").transform;
        var wheat2 = first.grid[0][1].elementGraphics;
        Assert.Equal(5u, wheat2.CurrentChildIndex);

        // Moving right would reach WHEAT_2 before WHEAT_1, so only "bad" plays and no "move" sound
        // follows.
        Player.Key(KeyCode.RightArrow);
        Sounds("bad");
        // Each 0.6 s run gives the tractor time to finish acting on the last input before the next
        // one.
        Player.Run(0.6f);
        Player.Key(KeyCode.DownArrow);
        Sounds("good", "move");
        Player.Run(0.6f);
        At(0, -2, tractor);
        // With two numbered wheat and maxGoldY 2, mowing the first one puts the gold at y 1.
        At(0, 1, first.score.gold);
        Assert.Equal(9u, first.grid[1][0].elementGraphics.CurrentChildIndex);
        // Right of (0,-2) is the BAD cell, so the tractor stays where it is.
        Player.Key(KeyCode.RightArrow);
        Player.Run(0.6f);
        At(0, -2, tractor);
        // Clicking the on-screen up arrow steers the same way the up key would, bringing the
        // tractor back to (0,0).
        Build.Click(first.upArrow);
        Player.Run(0.6f);
        At(0, 0, tractor);
        // D also moves right, this time onto WHEAT_2, the last numbered wheat. The gold reaches
        // maxGoldY 2, and the first level gives way to the second.
        Player.Key(KeyCode.D);
        Player.Run(0.6f);
        At(2, 0, tractor);
        At(0, 2, first.score.gold);
        Assert.Equal(9u, wheat2.CurrentChildIndex);
        Assert.False(first.gameObject.activeSelf);
        Assert.True(last.gameObject.activeSelf);
        // No outcome yet, because another level remains.
        Assert.Null(MainGameInfo.outcome);

        // W moves up from the spawn onto the only wheat of the last level, and finishing the last
        // level sets a good outcome.
        Player.Key(KeyCode.W);
        Player.Run(0.6f);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }

    /// <summary>
    /// Advances one Player.Step at a time, for up to 1000 frames, until some blob on a strip clone
    /// left of x 10 shows a frame that satisfies shade. It clicks the first match and returns it,
    /// without stepping when a match already exists.
    /// </summary>
    static ObjectSequence Pick(System.Func<uint, bool> shade)
    {
        for (int frame = 0; frame < 1000; frame++, Player.Step())
        {
            var blob = Object.FindObjectsOfType<ObjectSequence>().FirstOrDefault(s => s.transform.parent?.name == "strip(Clone)" && s.transform.position.x < 10 && shade(s.CurrentChildIndex));
            if (blob != null)
            {
                Build.Click(blob);
                return blob;
            }
        }
        // The test fails if no blob with the wanted frame shows up within the frame limit.
        throw new Xunit.Sdk.XunitException("no such shade on the strips");
    }

    [Fact]
    public void FiftyShadesFillsTheCauldronOfThreeShadesPickedLightToDarkAndWinsWhenAllAreFull()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<FiftyShadesOfClick>();
        (game.goodFX, game.badFX, game.clickFX) = (Build.Clip("good"), Build.Clip("bad"), Build.Clip("click"));
        game.resetButton = Build.Button("reset", null, 0, -4);
        (game.colorStripSpeed, game.flyCalculator) = (4, new TimeCalculator(40, 1));
        // Each strip clone starts at x -12 and its SceneTween carries it to x 12 over 6 s, taking
        // its five blobs along.
        var strip = game.colorStripPrefab = Player.NewPrefab("strip");
        strip.transform.position = new Vector3(-12, 0, 0);
        var move = strip.AddComponent<SceneTween>();
        (move.moveTo, move.time) = (new Vector3(12, 0, 0), 6);
        // The blobs sit 1.5 apart on the strip; each has 15 frames, a collider and a
        // SequenceMouseEvent, so a click on it is noticed.
        for (int k = 0; k < 5; k++)
        {
            var blob = Build.Seq("blob", 15, strip, k * 1.5f).gameObject;
            blob.AddComponent<BoxCollider2D>();
            blob.AddComponent<SequenceMouseEvent>();
        }
        // Three fly targets at (-2,4), (0,4) and (2,4).
        game.flyTargets = Enumerable.Range(0, 3).Select(s => Build.Go("target", null, s * 2 - 2, 4).transform).ToArray();
        // Five cauldrons in a row at y 8. Each has a 5-frame fill, five colours (i / 4, 0, 1) for
        // i from 0 to 4, and needs one set to complete.
        game.cauldrons = Enumerable.Range(0, 5).Select(c =>
        {
            var cauldron = Build.Go("cauldron", null, c * 4 - 8, 8).AddComponent<ColorCauldron>();
            cauldron.tick = Build.Go("tick", cauldron.gameObject);
            cauldron.colorBlob = Build.Seq("fill", 5, cauldron.gameObject);
            cauldron.blobColors = Enumerable.Range(0, 5).Select(i => new Color(i / 4f, 0, 1)).ToArray();
            cauldron.liquid = cauldron.gameObject.AddComponent<_2dxFX_Color>();
            cauldron.bubbleAnim = cauldron.gameObject.AddComponent<Animator>();
            cauldron.setsToComplete = 1;
            return cauldron;
        }).ToArray();
        Build.Play();

        // Starting with a frame that is not a multiple of 3 is refused with "bad". In the loop
        // further down, cauldron c takes frames 3c, 3c+1 and 3c+2, in that order.
        Pick(i => i % 3 != 0);
        Sounds("bad");
        // After frame 3 is picked, the reset button is pressed; one step later the picked blob has
        // been destroyed, which Unity's overloaded == reports as null.
        var reset = Pick(i => i == 3);
        Build.Click(game.resetButton);
        Player.Step();
        Assert.True(reset == null);
        Pick(i => i == 0);
        Pick(i => i == 1);
        // Waits until blobs showing frames 2 and 3 are both on the strips left of x 9, so the next
        // two picks find their blobs at once and happen back to back.
        Build.Until(() => Object.FindObjectsOfType<ObjectSequence>().Where(s => s.transform.parent?.name == "strip(Clone)" && s.transform.position.x < 9).Select(s => s.CurrentChildIndex).Intersect(new uint[] { 2, 3 }).Count() == 2, 60);
        Pick(i => i == 2);
        // Picking frame 3 straight after frames 0 to 2 still plays "bad".
        Pick(i => i == 3);
        Assert.Contains("bad", Build.Playing());
        Player.Run(1);
        // Fills every cauldron in turn, picking its three frames from lightest to darkest.
        for (int c = 0; c < 5; c++)
        {
            for (int s = 0; s < 3; s++)
            {
                var blob = Pick(i => i == c * 3 + s);
                Player.Run(0.6f);
                // Only the first two picks of each set are checked at their fly targets, x -2 and
                // 0.
                if (s < 2)
                    At(s * 2 - 2, 4, blob);
            }
            Player.Run(0.6f);
            var cauldron = game.cauldrons[c];
            Assert.True(cauldron.tick.activeSelf);
            // The liquid takes the cauldron's own colour for its index, for example (0.5, 0, 1)
            // for cauldron 2.
            Assert.True(cauldron.liquid._Color == cauldron.blobColors[c]);
            // The outcome stays null until the fifth cauldron is full.
            Assert.Equal(c == 4 ? MainGameInfo.OutcomeType.GOOD : null, MainGameInfo.outcome);
        }
    }

    /// <summary>
    /// Returns every live fruit and fails if two of them share a position, which checks that
    /// spawned fruits never stack on the same slot.
    /// </summary>
    static CocoaFruit[] Fruits()
    {
        var fruits = Object.FindObjectsOfType<CocoaFruit>();
        Assert.Equal(fruits.Length, fruits.Select(f => f.transform.position).Distinct().Count());
        return fruits;
    }

    [Fact]
    public void FruitCollectorTakesRipeFruitCostsALifeForUnripeSendsBirdsAtFruitAndWinsOnAFullBar()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<FruitCollector>();
        (game.goodFX, game.badFX, game.eatenByBirdFX) = (Build.Clip("good"), Build.Clip("bad"), Build.Clip("eaten"));
        var lives = game.lifeHUD = Build.Lives(3);
        (game.fruitsToCollect, game.progressBar) = (2, Build.Go("bar", null, 10, -20.68f).transform);
        game.birdTakeEffectPrefab = game.userTakeGoodEffectPrefab = game.userTakeBadEffectPrefab = Build.Effect("effect", 0.5f);
        var bird = Player.NewPrefab("bird");
        bird.transform.position = new Vector3(game.birdOriginalX, 0, 0);
        bird.AddComponent<BoxCollider2D>().isTrigger = true;
        bird.AddComponent<Rigidbody2D>().isKinematic = true;
        (game.birdPrefab, game.birdFlySpedd, game.birdGenerationIntervalMin, game.birdGenerationIntervalMax) = (bird.transform, 4, 2, 2);
        var fruit = game.fruitPrefab = Player.NewPrefab("fruit").AddComponent<CocoaFruit>();
        fruit.gameObject.AddComponent<BoxCollider2D>();
        (fruit.fruitAnimHelper, fruit.fruitAnim) = (fruit.gameObject.AddComponent<TweenCallbackHelper>(), fruit.gameObject.AddComponent<Animator>());
        game.positionHolder = Build.Go("positions").transform;
        // Three spawn slots at (-4,2), (0,0) and (4,-2), each at its own height.
        for (int p = 0; p < 3; p++)
            Build.Go("position", game.positionHolder.gameObject, p * 4 - 4, 2 - p * 2);
        (game.fruitGenerationIntervalMin, game.fruitGenerationIntervalMax, game.maxFruitsOnScreen) = (0, 1, 3);
        Build.Play();
        Player.Run(0.3f);
        // With a fruit interval of 0 to 1 s and a cap of 3, the test expects two fruits after 0.3
        // s and three after 1.1 s.
        Assert.Equal(2, Fruits().Length);
        Player.Run(0.8f);
        var fruits = Fruits();
        Assert.Equal(3, fruits.Length);

        // The fruit is clicked before any animation event, while it is still raw: it costs a life,
        // plays "bad" and is destroyed.
        Build.Click(fruits[0]);
        Assert.Equal(2, Build.Shown(lives));
        Sounds("bad");
        Assert.True(fruits[0] == null);
        // RawEnd makes this fruit ripe, so clicking it counts.
        fruits[1].fruitAnimHelper.TweenEvent("RawEnd");
        Build.Click(fruits[1]);
        // One of the two fruits raises the bar from y -20.68 to -12.945, a step of 7.735.
        At(10, -12.945f, game.progressBar);
        Assert.Contains("good", Build.Playing());
        // A fruit left through its raw and ripe ends plays "rotten" and reports the AFTER_GOOD
        // state.
        fruits[2].fruitAnimHelper.TweenEvent("RawEnd");
        fruits[2].fruitAnimHelper.TweenEvent("RipeEnd");
        Assert.Equal(("rotten", CocoaFruit.FruitState.AFTER_GOOD), (fruits[2].fruitAnim.playedState, fruits[2].currentState));
        fruits[2].fruitAnimHelper.TweenEvent("RottenEnd");

        // After 2.9 s more, a bird clone exists.
        Player.Run(2.9f);
        var first = GameObject.Find("bird(Clone)");
        Build.Click(first);
        // Clicking a bird flips its x scale to -1, and the bird is gone 0.3 s later.
        Assert.Equal(-1, first.transform.localScale.x);
        Player.Run(0.3f);
        Assert.True(first == null);
        Player.Run(1.7f);
        var second = GameObject.Find("bird(Clone)").transform;
        // The second bird flies at the height of exactly one fruit, and within 4 s that fruit is
        // destroyed without an outcome.
        var eaten = Object.FindObjectsOfType<CocoaFruit>().Single(f => f.transform.position.y == second.position.y);
        Player.Run(4);
        Assert.True(eaten == null);
        Assert.Null(MainGameInfo.outcome);

        fruits = Fruits();
        fruits[0].fruitAnimHelper.TweenEvent("RawEnd");
        Build.Click(fruits[0]);
        // Collecting the second fruit clears every fruit at once, but the win only comes 0.5 s
        // later.
        Assert.Empty(Object.FindObjectsOfType<CocoaFruit>());
        Assert.Null(MainGameInfo.outcome);
        Player.Run(0.5f);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }

    /// <summary>
    /// A 2-frame gem under the shared prefab holder, with a collider so it can be clicked.
    /// </summary>
    static ObjectSequence Gem(GameObject prefabs, string name)
    {
        var gem = Build.Seq(name, 2, prefabs);
        gem.gameObject.AddComponent<BoxCollider2D>();
        return gem;
    }

    [Fact]
    public void GemsAsksAGemThenShootsGemsIntoTheNearestFreeCellAndRemovesThreeAlike()
    {
        Build.Scene();
        var prefabs = Player.NewPrefab("prefabs");
        var manager = Build.Go("gems").AddComponent<GemLevelManager>();
        var lives = manager.lifeHUD = Build.Lives(3);
        (manager.goodFX, manager.badFX, manager.shootFX, manager.explodeFX) = (Build.Clip("good"), Build.Clip("bad"), Build.Clip("shoot"), Build.Clip("explode"));
        var shapes = new[] { "triangle", "circle", "square" };
        // The speech clips follow this order: triangle, circle, square, then triangle_small,
        // triangle_big, circle_small, circle_big, square_small, square_big.
        manager.speechFX = shapes.Concat(shapes.SelectMany(s => new[] { s + "_small", s + "_big" })).Select(n => Build.Clip(n)).ToArray();

        var clicker = Build.Go("clicker").AddComponent<GemClicker>();
        (clicker.mainScript, clicker.qType) = (manager, GemClicker.GemQuestionType.TYPE_AND_SIZE);
        clicker.bigGemPrefabs = shapes.Select(s => Gem(prefabs, s + "_big")).ToArray();
        clicker.smallGemPrefabs = shapes.Select(s => Gem(prefabs, s + "_small")).ToArray();
        // 36 targets in a 6 by 6 grid with spacing 2.
        clicker.gemTargets = Enumerable.Range(0, 36).Select(i => Build.Go("target", null, i % 6 * 2, i / 6 * 2).transform).ToArray();
        clicker.clickEffects = new[] { Player.NewPrefab("sparkle"), Player.NewPrefab("sparkle") };
        clicker.gemHolder = Build.Go("holder", clicker.gameObject).transform;
        clicker.progressBar = Build.Go("bar", clicker.gameObject, 20, -10.27f).transform;
        clicker.relistenButton = Build.Go("relisten", clicker.gameObject);

        var shooter = Build.Go("shooter").AddComponent<GemShooter>();
        (shooter.mainScript, shooter.gemsToCollect, shooter.fullGenTillRow, shooter.genTillRow) = (manager, 3, 1, 1);
        shooter.effects = new[] { Build.Effect("pop", 0.5f), Build.Effect("pop", 0.5f) };
        shooter.progressBar = Build.Go("bar", shooter.gameObject, 20, -10.27f).transform;
        shooter.grid = shooter.gameObject.AddComponent<GridRep>();
        // A 2-row, 3-column grid; the top row is at y 4, the bottom row at y 2, and the columns
        // are at x -2, 0 and 2.
        shooter.grid.grid = Enumerable.Range(0, 2).Select(r => new MultiDimensionalGameObjectArray(3)
        {
            elements = Enumerable.Range(0, 3).Select(c => Build.Go("cell", shooter.gameObject, c * 2 - 2, 4 - r * 2)).ToArray()
        }).ToArray();
        shooter.gemPrefab = Gem(prefabs, "gem");
        shooter.gemPrefab.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        shooter.gemSpawnPoint = Build.Go("spawn", shooter.gameObject, 0, -6).transform;
        shooter.shotTarget = Build.Go("aim", shooter.gameObject, 0, 10).transform;
        var cannon = Build.Go("cannon", shooter.gameObject, 0, -6).AddComponent<GemCannon>();
        manager.levels = new MonoBehaviour[] { clicker, shooter };
        Build.Play();

        // At the start exactly one clip plays, and its name is the gem being asked for.
        var asked = Build.Playing().Single();
        var gems = clicker.gemHolder.GetComponentsInChildren<ObjectSequence>();
        // Clicks a gem of the same shape but the other size: if "circle_big" is asked, a gem named
        // "circle_small…" matches.
        Build.Click(gems.First(g => g.name.StartsWith(asked.Split('_')[0]) && !g.name.StartsWith(asked)));
        Assert.Equal(2, Build.Shown(lives));
        Assert.Contains("bad", Build.Playing());
        var right = gems.Where(g => g.name.StartsWith(asked)).ToArray();
        // Six gems of the asked kind are expected; clicking all of them fills the clicker's bar to
        // y 0.01.
        Assert.Equal(6, right.Length);
        foreach (var gem in right)
            Build.Click(gem);
        At(20, 0.01f, clicker.progressBar);
        Player.Run(0.6f);
        Assert.False(clicker.gameObject.activeSelf || lives.gameObject.activeSelf);
        Assert.True(shooter.gameObject.activeSelf);
        Assert.Null(MainGameInfo.outcome);

        // One digit per cell, giving how many gems it holds, in the grid's enumeration order; the
        // first three digits are the top row.
        string Board() => string.Concat(shooter.grid.Select(cell => cell.transform.childCount));
        Assert.Equal("111000", Board());
        // Each click at (-5,-6) fires one gem: the first lands in the middle of the bottom row,
        // the next in its left cell, and a third fills the last free cell.
        foreach (var board in new[] { "111010", "111110" })
        {
            Player.Click(-5, -6);
            Player.Run(1);
            Assert.Equal(board, Board());
        }
        Player.Click(-5, -6);
        Build.Until(() => Board() == "111111");
        // The next shot leaves "101100", so gems were removed from the board.
        Player.Click(-5, -6);
        Player.Run(1);
        Assert.Equal("101100", Board());
        // The cannon's z rotation must be 90 degrees to 3 decimal places.
        Assert.Equal(90, cannon.transform.eulerAngles.z, 3);
        At(20, 0, shooter.progressBar);
        Assert.Null(MainGameInfo.outcome);
        Player.Run(1.8f);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
        // Once the game is won, clicking no longer plays "shoot".
        Player.Click(-5, -6);
        Assert.DoesNotContain("shoot", Build.Playing());
    }
}
