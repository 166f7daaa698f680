/*
 * Seven xUnit tests check shared framework parts: mouse and keyboard events, the particle cleaner,
 * the randomizers, grid neighbours, the life HUD, and how die sets MainGameInfo.outcome. Each test
 * starts a fresh scene through Build.Scene and gives input through Player. Events are gathered
 * into lists and compared with an exact expected order.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.GameUtil.RandomizerRules;
using EduUtils.Interface;
using Headless;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    /// <summary>
    /// Gives the test a way to call MainGameScript's die with an int or a MainScriptDieType.
    /// </summary>
    class Ending : MainGameScript
    {
        public void End(int outcome) => die(outcome);

        public void End(MainScriptDieType type) => die(type);
    }

    /// <summary>
    /// Turns each point into an "xy" string and sorts them, so the order of neighbours does not
    /// matter; (1,0),(0,1) gives "01 10".
    /// </summary>
    static string Points(GridPoint[] points) => string.Join(" ", points.Select(p => p.x + "" + p.y).OrderBy(s => s));

    [Fact]
    public void MouseEventsFollowPressDragOffAndRelease()
    {
        Build.Scene();
        var button = Build.Button("button", x: 5, y: 5);
        var seen = new List<MouseEventType>();
        GameObject got = null;
        button.AddComponent<MouseEventSystem>().MouseEvent += (target, type) => { got = target; seen.Add(type); };
        Build.Play();

        Player.Click(5, 5);
        // This is set before the drag, and the EXIT and ENTER events appear only in that part.
        MouseEventProccessor.Instance.captureMouseMouveEvents = true;
        Player.Press();
        Player.Step(2);
        Player.Pointer(0, 0);
        Player.Step();
        Player.Release();
        Player.Step();
        Player.Pointer(5, 5);
        Player.Step();

        Assert.Same(button, got);
        // The release happens with the pointer off the button, so this part holds a plain UP where
        // the first click gave UP and UP_INSIDE.
        Assert.Equal(new[] { MouseEventType.DOWN, MouseEventType.UP, MouseEventType.UP_INSIDE, MouseEventType.DOWN, MouseEventType.PRESSED,
            MouseEventType.EXIT, MouseEventType.PRESSED, MouseEventType.UP, MouseEventType.ENTER }, seen);
    }

    [Fact]
    public void KeyboardReportsAddedAndMappedKeys()
    {
        Build.Scene();
        var keys = Build.Go("keys").AddComponent<KeyboardEventSystem>();
        keys.addKey(KeyCode.Space);
        // A is mapped and reported as LeftArrow. D is neither added nor mapped, so
        // Player.Key(KeyCode.D) adds nothing to the list.
        keys.addMap(KeyCode.A, KeyCode.LeftArrow);
        var seen = new List<string>();
        keys.KeyBoardEvent += (type, key) => seen.Add(type + " " + key);
        Build.Play();

        Player.KeyDown(KeyCode.Space);
        Player.Step(2);
        Player.KeyUp(KeyCode.Space);
        Player.Step();
        Player.Key(KeyCode.A);
        Player.Key(KeyCode.D);

        Assert.Equal(new[] { "DOWN Space", "PRESSED Space", "PRESSED Space", "UP Space", "DOWN LeftArrow", "PRESSED LeftArrow", "UP LeftArrow" }, seen);
    }

    [Fact]
    public void ParticleSystemCleanerTellsOnceWhenDoneThenGoes()
    {
        Build.Scene();
        var cleaner = Build.Effect("sparks", 0.1f);
        var mover = Build.Go("mover");
        Build.Play();
        ParticleSystemCleaner sparks = null;
        int done = 0;
        // The 0.02 s move ends in the first step, which is where the effect is instantiated.
        mover.transform.DOMove(Vector3.one, 0.02f).OnComplete(() =>
        {
            sparks = Object.Instantiate(cleaner);
            sparks.ParticleSystemDone += target => done++;
        });

        Player.Step();
        Assert.True(sparks != null);
        // Run(0.06f) is 3 frames. After 3 frames the 0.1 s effect is not done; after 6 it has
        // reported once and been destroyed, and five more steps report nothing.
        Player.Run(0.06f);
        Assert.Equal(0, done);
        Assert.True(sparks != null);
        Player.Run(0.06f);
        Assert.Equal(1, done);
        Assert.True(sparks == null);
        Player.Step(5);
        Assert.Equal(1, done);
    }

    [Fact]
    public void RandomizersDrawEachValueOnceUntilReset()
    {
        Build.Scene();
        var indexes = new Randomizer(new int[3], false);
        var drawn = new[] { indexes.getRandom(), indexes.getRandom(), indexes.getRandom() };
        Assert.Equal(new[] { 0, 1, 2 }, drawn.OrderBy(v => v));
        // Three draws from three values give each value once, getLastBlock returns the last one
        // drawn, and a fourth draw throws.
        Assert.Equal(drawn[2], indexes.randomRule.getLastBlock());
        Assert.Throws<System.InvalidOperationException>(() => indexes.getRandom());
        Assert.InRange(indexes.getRandom(true), 0, 2);
        indexes.randomRule.Reset();
        // After Reset, blocking 1 leaves only 0 and 2 to draw.
        indexes.randomRule.addBlock(1);
        Assert.Equal(new[] { 0, 2 }, new[] { indexes.getRandom(), indexes.getRandom() }.OrderBy(v => v));
        Assert.Throws<System.InvalidOperationException>(() => indexes.getRandom());

        var auto = new Randomizer(0, 1);
        Assert.Equal(2, new[] { auto.getRandom(), auto.getRandom() }.Distinct().Count());
        Assert.InRange(auto.getRandom(), 0, 1);

        // SemiRandom over 0 to 2: every group of three draws holds all three values, and no value
        // comes twice in a row, even across groups.
        var semi = Randomizer.CreateRandomizer<SemiRandom>(0, 2, false);
        var series = Enumerable.Range(0, 30).Select(i => semi.getRandom()).ToList();
        for (int i = 0; i < 30; i += 3)
            Assert.Equal(3, series.Skip(i).Take(3).Distinct().Count());
        Assert.DoesNotContain(Enumerable.Range(1, 29), i => series[i] == series[i - 1]);

        // While the drawn index is tied to an item it is left out of six draws. After
        // removeSecondaryBlock it comes back within three.
        var spawn = Randomizer.CreateRandomizer<SecondaryBlockRule>(new int[3]);
        var item = Build.Go("item").transform;
        int used = spawn.getRandom();
        ((SecondaryBlockRule)spawn.randomRule).addSecondaryBlock(used, item);
        Assert.DoesNotContain(used, Enumerable.Range(0, 6).Select(i => spawn.getRandom()).ToList());
        ((SecondaryBlockRule)spawn.randomRule).removeSecondaryBlock(item);
        Assert.Contains(used, Enumerable.Range(0, 3).Select(i => spawn.getRandom()).ToList());
    }

    [Fact]
    public void GridsFindNeighboursAndStopAtTheBorder()
    {
        Build.Scene();
        var cells = Build.Go("cells");
        var rep = cells.AddComponent<GridRep>();
        var farm = cells.AddComponent<FarmerGrid>();
        // The grids have 2 rows of 3 cells, named row then column. Row 0 is the top: getBelow of
        // [0][0] is [1][0].
        rep.grid = new MultiDimensionalGameObjectArray[2];
        farm.grid = new MultiDimensionalFarmerElementArray[2];
        for (int row = 0; row < 2; row++)
        {
            rep.grid[row] = new MultiDimensionalGameObjectArray(3);
            farm.grid[row] = new MultiDimensionalFarmerElementArray(3);
            for (int col = 0; col < 3; col++)
            {
                rep.grid[row][col] = Build.Go(row + "" + col, cells);
                farm.grid[row][col] = rep.grid[row][col].AddComponent<FarmerGridElement>();
            }
        }

        // Without the second argument only side neighbours count; with true the diagonal 11 is
        // added.
        Assert.Equal("01 10", Points(rep.getNeighbors(new GridPoint(0, 0))));
        Assert.Equal("01 10 11", Points(rep.getNeighbors(new GridPoint(0, 0), true)));
        Assert.True(rep.isNeighbor(new GridPoint(1, 1), new GridPoint(0, 1)));
        // (1,1) and (0,2) are diagonal, and isNeighbor does not count them.
        Assert.False(rep.isNeighbor(new GridPoint(1, 1), new GridPoint(0, 2)));
        Assert.Equal(new GridPoint(1, 2), rep.getPositionOfDirectChild(rep.grid[1][2]));
        // Only the cells are direct children, so the parent object itself has no position.
        Assert.Null(rep.getPositionOfDirectChild(cells));

        var corner = farm.grid[0][0];
        Assert.False(farm.hasToLeft(corner) || farm.hasAbove(corner) || farm.hasBelow(farm.grid[1][2]) || farm.hasToRight(farm.grid[1][2]));
        Assert.Null(farm.getAbove(corner));
        Assert.Same(farm.grid[0][1], farm.getToRight(corner));
        Assert.Same(farm.grid[1][0], farm.getBelow(corner));
        Assert.Same(corner, farm.getAbove(farm.grid[1][0]));
        Assert.Same(farm.grid[1][1], farm.getToLeft(farm.grid[1][2]));
    }

    [Fact]
    public void LifeHudCountsLivesDownToZeroAndStays()
    {
        Build.Scene();
        var lives = Build.Lives(2);
        Build.Play();

        // decreaseLifes returns the lives left and stays at 0, and at 0 no life child is shown.
        Assert.Equal(1, lives.decreaseLifes());
        Assert.Equal(0, lives.decreaseLifes());
        Assert.Equal(0, lives.decreaseLifes());
        Assert.Equal(0, Build.Shown(lives));
    }

    [Fact]
    public void DieReportsTheLastOutcome()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<Ending>();
        Build.Play();
        Assert.Null(MainGameInfo.outcome);

        // The outcome follows the last die call. Victory and 1 give GOOD, Dead gives BAD.
        game.End(MainScriptDieType.Victory);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
        game.End(MainScriptDieType.Dead);
        Assert.Equal(MainGameInfo.OutcomeType.BAD, MainGameInfo.outcome);
        game.End(1);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }
}
