using System.Linq;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using Headless;
using UnityEngine;
using Xunit;

public class MilkCollectorToNecklaceBuilderTests
{
    static ObjectSequence Seq(GameObject go, int children)
    {
        for (int i = 0; i < children; i++)
            Build.Go(i.ToString(), go).AddComponent<SpriteRenderer>();
        return go.AddComponent<ObjectSequence>();
    }

    static float Y(GameObject go) => go.transform.position.y;

    static MilkCollector Collector(params int[] milkPerLevel)
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<MilkCollector>();
        game.lifeHUD = Build.Lives(3);
        (game.goodFX, game.badFX, game.clickFX) = (Build.Clip("good"), Build.Clip("bad"), Build.Clip("click"));
        game.progressBar = Build.Go("bar", null, 0, -10).transform;
        game.milkEffectPrefab = Player.NewPrefab("effect");
        game.badAnimal = Seq(Build.Go("badAnimal", null, 0, 5), 6);
        game.badAnimal.gameObject.SetActive(false);
        game.animalFace = Seq(Build.Go("face", null, 0, 8), 6);
        game.animalPrefab = Seq(Player.NewPrefab("animal"), 6);
        (game.milkPrefab, game.rockPrefab) = (Player.NewPrefab("milk"), Player.NewPrefab("rock"));
        (game.rockCount, game.pregenAnimalsCounts) = (1, 0);
        game.milkToCollectPerDificutyLevel = milkPerLevel;
        game.goodAnimalProcPerDifficulty = new[] { 50, 50 };
        game.badZone = Build.Button("badZone", null, 6);
        game.grid = Build.Go("grid").AddComponent<GridRep>();
        game.grid.grid = new MultiDimensionalGameObjectArray[2];
        for (int row = 0; row < 2; row++)
        {
            game.grid.grid[row] = new MultiDimensionalGameObjectArray(2);
            for (int column = 0; column < 2; column++)
                game.grid.grid[row][column] = Build.Button("cell", game.grid.gameObject, column * 2, -row * 2);
        }
        Build.Play();
        return game;
    }

    static GameObject[] EmptyCells(MilkCollector game) => game.grid.Where(cell => cell.transform.childCount == 0).ToArray();

    static void SendBadAnimalsAway(MilkCollector game)
    {
        for (uint face; (face = game.animalFace.CurrentChildIndex) >= 3;)
        {
            Build.Click(game.badZone);
            Assert.Equal(face, game.badAnimal.CurrentChildIndex);
        }
    }

    static void Place(MilkCollector game, GameObject cell)
    {
        SendBadAnimalsAway(game);
        Build.Click(cell);
    }

    [Fact]
    public void MilkCollectorMergesThreeAlikeIntoMilkRaisesTheBarAndEndsOnFullBarOrFullGrid()
    {
        var game = Collector(1, 1);
        Assert.Equal(3, EmptyCells(game).Length);
        SendBadAnimalsAway(game);
        Build.Click(game.badZone);
        Build.Click(game.badZone);
        Assert.Equal(2, Build.Shown(game.lifeHUD));
        Assert.Contains("bad", Build.Playing());
        Assert.Null(MainGameInfo.outcome);

        var empty = EmptyCells(game);
        Place(game, empty[0]);
        Assert.Equal(0u, empty[0].GetComponentInChildren<ObjectSequence>().CurrentChildIndex);
        Place(game, empty[1]);
        Place(game, empty[2]);
        Player.Run(1.5f);
        Assert.Equal("milk(Clone)", empty[2].transform.GetChild(0).name);
        Assert.Equal(2, EmptyCells(game).Length);
        Assert.Equal(0, game.progressBar.position.y);
        Player.Run(0.5f);
        Assert.Equal(1, game.difficulty);
        Assert.Equal(-10, game.progressBar.position.y);
        foreach (var cell in EmptyCells(game))
            Place(game, cell);
        Assert.Equal(MainGameInfo.OutcomeType.BAD, MainGameInfo.outcome);
        Assert.False(game.canClick);
        Assert.True(game.badAnimal.gameObject.activeSelf);

        game = Collector(1);
        foreach (var cell in EmptyCells(game))
            Place(game, cell);
        Assert.Null(MainGameInfo.outcome);
        Player.Run(1.5f);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);

        // A click during a merge places nothing; the merge leaves its bottle and reopens input.
        game = Collector(2);
        Object.DestroyImmediate(game.grid.Single(cell => cell.transform.childCount > 0).transform.GetChild(0).gameObject);
        var cells = game.grid.ToArray();
        foreach (var cell in cells)
            Place(game, cell);
        Player.Run(2);
        Assert.Equal(-5, game.progressBar.position.y);
        Assert.Equal(new[] { 0, 0, 1, 0 }, cells.Select(cell => cell.transform.childCount));
        Assert.True(game.canClick);
    }

    static int FullBottlesShown(MilkCrate crate) => crate.milkBottles.Count(bottle => bottle.transform.GetChild(2).gameObject.activeSelf);

    [Fact]
    public void MilkCounterShowsTheRightCrateNumberTakesLivesForWrongOrMissedCratesAndWinsAfterTheEffect()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<MilkCounter>();
        game.lifeHUD = Build.Lives(3);
        (game.goodFX, game.badFX, game.clickFX) = (Build.Clip("good"), Build.Clip("bad"), Build.Clip("click"));
        game.goodEffectPrefab = game.badEffectPrefab = Build.Effect();
        var cratePrefab = Player.NewPrefab("crate");
        cratePrefab.AddComponent<BoxCollider2D>();
        game.cratePrefab = cratePrefab.AddComponent<MilkCrate>();
        game.cratePrefab.milkBottles = Enumerable.Range(0, 5).Select(i => Seq(Build.Go("bottle", cratePrefab), 3)).ToArray();
        game.cratePrefab.number = Seq(Build.Go("number", cratePrefab), 5);
        game.spawnPosition = Build.Go("spawn", null, 3).transform;
        game.targetPosition = Build.Go("target", null, -3).transform;
        game.crateSpawnInterval = 5;
        game.endGameAtGoodAnswers = 2;
        var buttons = game.numberButtons = Enumerable.Range(1, 5).Select(i => Build.Button("n" + i, null, i * 2 - 6, 5.01f)).ToArray();
        Build.Play();

        Player.Run(1);
        var crate = Object.FindObjectOfType<MilkCrate>();
        int bottles = FullBottlesShown(crate);
        Assert.False(crate.number.gameObject.activeSelf);
        Build.Click(buttons[bottles % 5]);
        Assert.Equal(3.86f, Y(buttons[bottles % 5]));
        Build.Click(crate);
        Build.Click(crate);
        Assert.Equal(2, Build.Shown(game.lifeHUD));
        Build.Click(buttons[bottles - 1]);
        Assert.Equal(new[] { 3.86f }, buttons.Select(Y).Where(y => y != 5.01f));
        Build.Click(crate);
        Assert.True(crate.number.gameObject.activeSelf);
        Assert.Equal((uint)bottles - 1, crate.number.CurrentChildIndex);
        Assert.All(Object.FindObjectsOfType<ParticleSystemCleaner>(), effect => Assert.Equal(crate.transform, effect.transform.parent));
        Assert.All(buttons, button => Assert.Equal(5.01f, Y(button)));

        Player.Run(10.3f);
        Assert.Equal(1, Build.Shown(game.lifeHUD));
        crate = Object.FindObjectOfType<MilkCrate>();
        Build.Click(buttons[FullBottlesShown(crate) - 1]);
        Build.Click(crate);
        Assert.Null(MainGameInfo.outcome);
        Player.Run(1.1f);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }

    [Theory]
    [InlineData(0.5f, MainGameInfo.OutcomeType.GOOD)]
    [InlineData(0.55f, MainGameInfo.OutcomeType.BAD)]
    public void MilkTransporterJumpsPausesOnAnObstacleHitAndAtTheRoadEndWinsWithHalfTheBarLeft(float damage, MainGameInfo.OutcomeType outcome)
    {
        GameObject car = null, map = null;
        MilkTransporter Scene(params float[] obstacleXs)
        {
            Build.Scene();
            var game = Build.Go("game").AddComponent<MilkTransporter>();
            (game.jumpFX, game.badFX, game.goodFX) = (Build.Clip("jump"), Build.Clip("bad"), Build.Clip("good"));
            game.goodEffectPrefab = Build.Effect();
            car = game.car = Build.Button("car");
            car.AddComponent<Rigidbody2D>().isKinematic = true;
            game.carAnimator = car.AddComponent<Animator>();
            game.greenBar = Build.Go("bar");
            game.damage = damage;
            map = Build.Go("map");
            game.obstacles = obstacleXs.Select(x => Build.Button("obstacle", map, x)).ToArray();
            foreach (var obstacle in game.obstacles)
                obstacle.GetComponent<BoxCollider2D>().isTrigger = true;
            var road = map.AddComponent<SceneTween>();
            (road.moveTo, road.time, road.onDone, road.onDoneMethod) = (new Vector3(-16, 0, 0), 4, game, "RoadEnd");
            Build.Play();
            return game;
        }
        var game = Scene(4.3f, 11);

        Player.Click(0, -5);
        Assert.Contains("jump", Build.Playing());
        Player.Run(0.5f);
        Assert.True(Y(car) > 0.5f);
        Player.Run(1.6f);
        Assert.Equal(0, Y(car));
        Assert.Equal(1, game.greenBar.transform.localScale.x);
        Player.Run(0.5f);
        Assert.Equal(1 - damage, game.greenBar.transform.localScale.x);
        Assert.Equal("hit", game.carAnimator.playedState);
        Assert.True(game.obstacles[0] && !game.obstacles[1]);
        float mapX = map.transform.position.x;
        Player.Click(0, -5);
        Player.Run(1.5f);
        Assert.Equal(mapX, map.transform.position.x);
        Assert.Equal(0, Y(car));
        Player.Run(0.5f);
        Assert.Equal("cistern", game.carAnimator.playedState);
        Player.Run(2);
        Assert.Equal(-16, map.transform.position.x);
        Assert.InRange(car.transform.position.x, 1, 11);
        Assert.Null(MainGameInfo.outcome);
        Player.Run(3);
        Assert.Equal(game.mapEndXCoord, car.transform.position.x);
        Assert.Equal(outcome, MainGameInfo.outcome);

        // A hit in the rise: a click after the pause waits for the jump's own descent to land.
        game = Scene(2.2f);
        Player.Click(0, -5);
        Player.Run(0.4f);
        Assert.Equal("hit", game.carAnimator.playedState);
        Player.Run(2);
        Assert.Equal("cistern", game.carAnimator.playedState);
        Player.Click(0, -5);
        Player.Run(1.8f);
        Assert.Equal(0, Y(car));
        Player.Click(0, -5);
        Player.Run(0.5f);
        Assert.True(Y(car) > 0.5f);
    }

    static void Solve(NecklaceBuilder game, GameObject hidden)
    {
        Build.Click(game.selectShapes.First(shape => shape.name == hidden.name));
        Build.Click(game.coloredFormSpawnPoints[hidden.GetComponent<ObjectSequence>().CurrentChildIndex].gameObject);
        Build.Click(hidden);
    }

    [Fact]
    public void NecklaceBuilderShowsTheHiddenFormOfThePickedShapeAndColourAndWinsAfterToAskSets()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<NecklaceBuilder>();
        game.lifeHUD = Build.Lives(3);
        (game.goodFX, game.badFX, game.clickFX) = (Build.Clip("good"), Build.Clip("bad"), Build.Clip("click"));
        game.toAsk = 2;
        game.goodEffectPrefab = Build.Effect();
        string[] shapes = { "circle", "square" };
        game.selectShapes = shapes.Select((shape, i) => Build.Button(shape, null, i * 2, 6)).ToArray();
        foreach (var shape in game.selectShapes)
            shape.AddComponent<SpriteRenderer>().gameObject.AddComponent<SelectableGameObject>();
        game.formPrefabs = shapes.Select(shape =>
        {
            var prefab = Player.NewPrefab(shape + "Colours");
            prefab.AddComponent<BoxCollider2D>();
            Seq(prefab, 5);
            prefab.AddComponent<SelectableGameObject>();
            return prefab;
        }).ToArray();
        game.coloredFormSpawnPoints = Enumerable.Range(0, 5).Select(i => Build.Go("spawn", null, i * 2 - 4, -4).transform).ToArray();
        game.sets = shapes.Select(_ =>
        {
            var set = Build.Go("set");
            Build.Go("background", set);
            var hidden = Build.Go("hidden", set);
            var toClick = Build.Go("toClick", set);
            for (int i = 0; i < 2; i++)
            {
                Seq(Build.Button(shapes[i], hidden, i * 2 - 1), 5);
                Seq(Build.Go(shapes[i], toClick, i * 2 - 1, 2), 5);
            }
            set.SetActive(false);
            return set;
        }).ToArray();
        Build.Play();

        var first = game.sets.Single(set => set.activeSelf);
        GameObject Hidden(int i) => game.sets.Single(set => set.activeSelf).transform.GetChild(1).GetChild(i).gameObject;
        var circle = Hidden(0).GetComponent<ObjectSequence>();
        Build.Click(game.selectShapes[0]);
        Assert.True(game.selectShapes[0].GetComponent<SelectableGameObject>().selected);
        Assert.NotNull(game.selectShapes[0].transform.Find("SelectionGameObject"));
        var colours = Object.FindObjectsOfType<ObjectSequence>().Where(form => form.name == "circleColours(Clone)");
        Assert.Equal(new uint[] { 0, 1, 2, 3, 4 }, colours.Select(form => form.CurrentChildIndex));
        Assert.Equal(game.coloredFormSpawnPoints.Select(point => point.position), colours.Select(form => form.transform.position));
        Build.Click(game.selectShapes[0]);
        Assert.False(game.selectShapes[0].GetComponent<SelectableGameObject>().selected);
        Assert.DoesNotContain(Object.FindObjectsOfType<ObjectSequence>(), form => form.name == "circleColours(Clone)");
        Build.Click(game.selectShapes[0]);
        colours = Object.FindObjectsOfType<ObjectSequence>().Where(form => form.name == "circleColours(Clone)");
        Build.Click(game.coloredFormSpawnPoints[circle.CurrentChildIndex].gameObject);
        Assert.Equal(0.4f, colours.ElementAt((int)circle.CurrentChildIndex).CurrentChild.GetComponent<SpriteRenderer>().color.a);
        Build.Click(Hidden(1));
        Assert.Equal(2, Build.Shown(game.lifeHUD));
        Assert.False(circle.CurrentChild.GetComponent<SpriteRenderer>().enabled);
        Build.Click(Hidden(0));
        Assert.True(circle.CurrentChild.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(2, Build.Shown(game.lifeHUD));

        Solve(game, Hidden(1));
        Player.Run(1.1f);
        Assert.False(first.activeSelf);
        Assert.NotSame(first, game.sets.Single(set => set.activeSelf));
        Solve(game, Hidden(0));
        Solve(game, Hidden(1));
        Assert.Null(MainGameInfo.outcome);
        Player.Run(1.1f);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }
}
