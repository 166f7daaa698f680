using System.Collections.Generic;
using System.Linq;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface.CapitolInterface;
using EduUtils.Visual;
using Headless;
using UnityEngine;
using Xunit;

public class GemFinderToMatchSymbolsTests
{
    static GameObject Prefab(string name, int children = 0)
    {
        var prefab = Player.NewPrefab(name);
        for (int i = 0; i < children; i++)
            new GameObject(i.ToString()).transform.parent = prefab.transform;
        if (children > 0)
            prefab.AddComponent<ObjectSequence>();
        return prefab;
    }

    static IEnumerable<GameObject> Holding(GridRep grid, string name) => grid.Where(c => c.transform.childCount > 0 && c.transform.GetChild(0).name.StartsWith(name));

    static GameObject Child(GameObject cell) => cell.transform.GetChild(0).gameObject;

    // Digs from cell 0,0 to goal through empty cells, one neighbour at a time.
    static void Dig(GemFinder game, GameObject goal)
    {
        var grid = game.grid;
        var from = new Dictionary<GameObject, GameObject> { [grid[0][0]] = null };
        var todo = new Queue<GridPoint>(new[] { new GridPoint(0, 0) });
        while (todo.Count > 0)
        {
            var p = todo.Dequeue();
            foreach (var n in grid.getNeighbors(p))
                if (from.TryAdd(grid[n.x][n.y], grid[p.x][p.y]) && grid[n.x][n.y].transform.childCount == 0)
                    todo.Enqueue(n);
        }
        var route = new List<GameObject>();
        for (var cell = goal; cell != grid[0][0]; cell = from[cell])
            route.Insert(0, cell);
        foreach (var cell in route)
        {
            Build.Click(cell);
            Assert.True(game.axe.activeSelf);
            Player.Run(2.2f);
        }
    }

    [Fact]
    public void GemFinderShowsThenHidesGemAndBombsDigsNeighboursBombCostsLifeEyePeeksGemEndsRounds()
    {
        Build.Scene(3);
        var game = Build.Go("game").AddComponent<GemFinder>();
        var grid = Build.Go("grid").AddComponent<GridRep>();
        grid.grid = new MultiDimensionalGameObjectArray[6];
        for (int i = 0; i < 6; i++)
        {
            grid.grid[i] = new MultiDimensionalGameObjectArray(6);
            for (int j = 0; j < 6; j++)
                grid.grid[i][j] = Build.Button("cell_" + i + "_" + j, null, 2 * j, -2 * i);
        }
        game.grid = grid;
        game.lifeHUD = Build.Lives(3);
        game.clockHand = Build.Go("clock", null, -10).transform;
        game.qualefen = Build.Go("mole");
        game.qualefen.AddComponent<Animator>();
        game.axe = Build.Go("axe");
        game.axe.SetActive(false);
        game.moleFaces = new[] { Build.Go("calm"), Build.Go("hurt") };
        var eye = Build.Button("eye", null, 20);
        game.eyes = new[] { eye };
        game.bagPosition = Build.Go("bag", null, -10, -10).transform;
        game.gemPrefab = Prefab("gems", 15);
        game.obstaclePrefab = Prefab("obstacle", 3);
        game.bombPrefab = Prefab("bomb");
        game.holePrefab = Prefab("hole");
        game.boomEffectPrefab = game.goodEffectPrefab = Build.Effect("effect", 0);
        game.toAsk = 2;
        Build.Play();

        var gem = Child(Holding(grid, "gems").Single());
        var bombs = Holding(grid, "bomb").Select(Child).ToList();
        Assert.Equal(2, bombs.Count);
        Player.Run(2);
        Assert.Equal(180, game.clockHand.eulerAngles.z, 1);
        Assert.True(gem.activeSelf && bombs.All(b => b.activeSelf));
        Player.Run(2);
        Assert.False(gem.activeSelf || bombs.Any(b => b.activeSelf));

        Build.Click(grid[2][2]);
        Assert.False(game.axe.activeSelf);

        Dig(game, bombs[0].transform.parent.gameObject);
        Assert.Equal(2, Build.Shown(game.lifeHUD));
        Assert.Same(grid[0][0].transform, game.qualefen.transform.parent);
        Assert.Null(MainGameInfo.outcome);

        Build.Click(eye);
        Assert.False(eye.activeSelf);
        Assert.True(gem.activeSelf && bombs.All(b => b.activeSelf));
        Player.Run(1);
        Assert.False(gem.activeSelf || bombs.Any(b => b.activeSelf));

        Dig(game, gem.transform.parent.gameObject);
        Assert.Null(MainGameInfo.outcome);
        Assert.True(eye.activeSelf);
        Assert.False(gem);
        Player.Run(5);
        Dig(game, Holding(grid, "gems").Single());
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }

    [Fact]
    public void IngredientGathererSpawnsOnFreePointsFadesCountsGoodItemsCostsLivesForExtraOrBadAndWins()
    {
        Build.Scene(2);
        var game = Build.Go("game").AddComponent<IngridientGatherer>();
        var hud = game.lifeHUD = Build.Lives(3);
        var item = Prefab("item", 5);
        foreach (Transform child in item.transform)
            child.gameObject.AddComponent<SpriteRenderer>();
        item.AddComponent<BoxCollider2D>();
        game.ingridientPrefab = item.GetComponent<ObjectSequence>();
        game.clickEffectPrefab = Prefab("effect");
        game.spawnPoints = Enumerable.Range(0, 4).Select(i => Build.Go("spawn", null, 3 * i).transform).ToArray();
        game.numbers = Enumerable.Range(0, 3).Select(i => Build.Seq("number", 2, null, 3 * i, 5)).ToArray();
        var indicators = Enumerable.Range(0, 3).Select(i => Enumerable.Range(0, 2).Select(j => Build.Seq("indicator", 2, null, 3 * i + j, 8)).ToArray()).ToArray();
        foreach (var indicator in indicators.SelectMany(a => a))
            indicator.setCurrentChildIndex(1);
        (game.yeastIndicators, game.saltIndicators, game.waterIndicators) = (indicators[0], indicators[1], indicators[2]);
        game.goodItemProc = 50;
        Build.Play();

        var first = Object.FindObjectOfType<SequenceMouseEvent>().GetComponent<ObjectSequence>();
        Player.Run(0.5f);
        Assert.Equal(0.5f, first.CurrentChild.GetComponent<SpriteRenderer>().color.a, 1);
        Player.Run(0.52f);
        Assert.False(first);
        game.itemDisapearSpeed = 3;
        Player.Run(3);
        Assert.Equal(4, Object.FindObjectsOfType<SequenceMouseEvent>().Length);

        var targets = game.numbers.Select(n => (int)n.CurrentChildIndex + 1).ToArray();
        var counts = new int[3];
        int lives = 3;
        for (int frame = 0; frame < 3000 && MainGameInfo.outcome == null; frame++)
        {
            Player.Step();
            var items = Object.FindObjectsOfType<SequenceMouseEvent>();
            var places = items.Select(i => i.transform.position).ToList();
            Assert.Equal(places.Count, places.Distinct().Count());
            Assert.All(places, p => Assert.Contains(p, game.spawnPoints.Select(s => s.position)));
            foreach (var shown in items)
            {
                int k = (int)shown.GetComponent<ObjectSequence>().CurrentChildIndex;
                if (k > 2 ? lives < 3 : counts[k] == targets[k] && lives != 2)
                    continue;
                Build.Click(shown);
                Assert.False(shown);
                if (k > 2 || counts[k] == targets[k])
                    Assert.Equal(--lives, Build.Shown(hud));
                else
                    Assert.Equal(++counts[k], indicators[k].Count(i => i.CurrentChildIndex == 0));
                break;
            }
        }
        Assert.Equal(1, lives);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }

    static LineDragger Level(GameObject level, LineDragerLevelManager manager, float obstacleY)
    {
        var dragger = level.AddComponent<LineDragger>();
        var creator = dragger.creator = Build.Go("path", level).AddComponent<PathCreator>();
        creator.pathRenderer = creator.gameObject.AddComponent<LineRenderer>();
        creator.startObject = Build.Go("start", level).transform;
        creator.endObject = Build.Go("end", level, 10).transform;
        creator.IntermediateObject = new[] { Build.Button("waypoint", level, 5).transform };
        dragger.character = Build.Button("character", level);
        dragger.character.GetComponent<BoxCollider2D>().isTrigger = true;
        dragger.character.AddComponent<Rigidbody2D>().isKinematic = true;
        dragger.coins = new[] { Build.Button("coin", level, 5, 3) };
        dragger.obstacles = manager ? new[] { Build.Button("rock", level, 7, obstacleY) } : null;
        dragger.goodEffectprefab = dragger.badEffectprefab = Build.Effect("effect", 0);
        dragger.mainScript = manager;
        return dragger;
    }

    // Presses the waypoint at 5,0 and drags it up to 5,3, where the coin lies.
    static void Drag(LineDragger level)
    {
        var waypoint = level.creator.IntermediateObject[0];
        Player.Pointer(5, 0);
        Player.Press();
        Player.Step();
        Player.Pointer(5, 3);
        Player.Step();
        Assert.Equal(new Vector3(5, 3, 0), waypoint.position);
        Assert.Equal(301, level.creator.pathRenderer.positions.Length);
        Player.Release();
        Player.Step();
        Player.Pointer(0, 5);
        Player.Step();
        Assert.Equal(new Vector3(5, 3, 0), waypoint.position);
    }

    [Fact]
    public void LineDraggerDragsWaypointPlaysPausesCollectsCoinsRestartsAfterObstacleAndWinsLastLevel()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<LineDragerLevelManager>();
        game.start = Build.Button("start", null, -10, 10);
        game.pause = Build.Button("pause", null, -7, 10);
        game.restart = Build.Button("restart", null, -4, 10);
        game.levels = new[] { Level(Player.NewPrefab("level"), game, -3), Level(Player.NewPrefab("level"), game, 0) };
        Build.Play();
        Player.Step();

        Build.Click(game.restart);
        var level = Object.FindObjectOfType<LineDragger>();
        Drag(level);
        Build.Click(game.start);
        Assert.False(game.start.activeSelf);
        Assert.True(game.pause.activeSelf);
        Player.Run(2);
        Build.Click(game.pause);
        var at = level.character.transform.position;
        Player.Run(1);
        Assert.Equal(at, level.character.transform.position);
        Build.Click(game.start);
        Player.Run(3);
        Assert.NotEqual(at, level.character.transform.position);
        Assert.False(level.coins[0].activeSelf);
        Player.Run(3.5f);
        Build.Click(game.pause);
        Assert.True(game.start.activeSelf);
        Player.Run(1);
        Assert.False(level);

        level = Object.FindObjectOfType<LineDragger>();
        Assert.Equal(0, level.obstacles[0].transform.position.y);
        Build.Click(game.start);
        Player.Run(5);
        Assert.False(level.character.activeSelf);
        Player.Run(1);
        Assert.False(level);
        Assert.Null(MainGameInfo.outcome);

        level = Object.FindObjectOfType<LineDragger>();
        Assert.True(level.character.activeSelf && level.coins[0].activeSelf);
        Drag(level);
        Build.Click(game.start);
        Player.Run(9);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }

    [Fact]
    public void LongSceneLineDraggerPlaysAndPausesActiveItemOnCapitolEventsAndUnlocksOnlyWhenAllCoinsCollected()
    {
        Build.Scene();
        var manager = Build.Go("manager").AddComponent<LineDragerLongSceneLevelManager>();
        var items = new[] { Build.Go("item"), Build.Go("item") };
        var levels = items.Select(item => Level(Build.Go("level", item), null, 0)).ToArray();
        items[1].SetActive(false);
        Build.Play();
        var capitol = CapitolEventSystem.getInstance();
        manager.createAction(items[0]);
        capitol.dispatchPauseEvent(items[0]);
        capitol.dispatchRunEvent(items[0]);
        Player.Run(9);
        Assert.Equal(new Vector3(10, 0, 0), levels[0].character.transform.position);
        Assert.True(levels[0].coins[0].activeSelf);
        Assert.False(manager.learningElementUnlocked);

        manager.cleanUpAction();
        items[0].SetActive(false);
        items[1].SetActive(true);
        manager.createAction(items[1]);
        Player.Step();
        Drag(levels[1]);
        capitol.dispatchRunEvent(items[1]);
        Player.Run(2);
        capitol.dispatchPauseEvent(items[1]);
        var at = levels[1].character.transform.position;
        Player.Run(1);
        Assert.Equal(at, levels[1].character.transform.position);
        capitol.dispatchRunEvent(items[1]);
        Player.Run(7);
        Assert.False(levels[1].coins[0].activeSelf);
        Assert.True(manager.learningElementUnlocked);
    }

    static GameObject Card(MatchSymbols game, int level, bool matching) => game.levels[level].elements.First(card => card.transform.GetChild(0).GetComponent<ObjectSequence>().CurrentChildIndex == game.cardToShow.CurrentChildIndex + 1 == matching);

    [Fact]
    public void MatchSymbolsShowsPromptFlipsCardsBlocksWrongCardCostingLifeRelistensAndWinsOnLastMatch()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<MatchSymbols>();
        var hud = game.lifeHUD = Build.Lives(3);
        (game.goodFX, game.badFX, game.flipFX) = (Build.Clip("good"), Build.Clip("bad"), Build.Clip("flip"));
        game.speechFX = Enumerable.Range(0, 4).Select(i => Build.Clip("say" + i)).ToArray();
        game.chockolateGuy = Build.Seq("guy", 3, null, -10, 10);
        game.cardToShow = Build.Seq("prompt", 5, Build.Go("promptCard", null, -10, 5));
        game.cardToShowBack = Build.Go("back");
        game.cardToShowBack.SetActive(false);
        game.relistenButton = Build.Button("relisten", null, -10);
        game.goodEffectPrefab = game.badEffectPrefab = Build.Effect("effect", 0);
        var rows = new GameObject[2];
        game.levels = Enumerable.Range(0, 2).Select(level =>
        {
            rows[level] = Build.Go("level");
            rows[level].SetActive(level == 0);
            var cards = new MultiDimensionalGameObjectArray(3);
            for (int i = 0; i < 3; i++)
            {
                cards[i] = Build.Button("card", rows[level], 3 * i, -3 * level);
                Build.Seq("face", 5, cards[i]);
                Build.Go("shown", cards[i]).SetActive(false);
            }
            return cards;
        }).ToArray();
        Build.Play();

        var prompt = Build.Playing();
        Player.Run(0.7f);
        Assert.Equal(new[] { "say" + (game.cardToShow.CurrentChildIndex - 1) }, prompt);
        Assert.True(game.cardToShowBack.activeSelf);
        Player.Run(2.5f);
        Assert.DoesNotContain(game.levels[0], card => card.transform.GetChild(1).gameObject.activeSelf);
        Player.Run(1.1f);
        Assert.All(game.levels[0], card => Assert.True(card.transform.GetChild(1).gameObject.activeSelf));

        var wrong = Card(game, 0, false);
        Build.Click(wrong);
        Assert.Equal(2, Build.Shown(hud));
        Assert.Equal(1u, game.chockolateGuy.CurrentChildIndex);
        Build.Click(wrong);
        Assert.Equal(2, Build.Shown(hud));
        Build.Click(game.relistenButton);
        Assert.Contains(prompt[0], Build.Playing());

        Build.Click(Card(game, 0, true));
        Assert.Equal(2u, game.chockolateGuy.CurrentChildIndex);
        Player.Run(3.2f);
        Assert.False(rows[0].activeSelf);
        Assert.True(rows[1].activeSelf);
        Assert.Null(MainGameInfo.outcome);
        Player.Run(4.5f);
        Build.Click(Card(game, 1, true));
        Player.Run(3.2f);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }
}
