/*
 * Plays four mini-games end to end: recycling sorting, rolling cheese, sheep herding with
 * counting, and sheep shaving. Each Scene helper wires clips, prefabs and transforms at fixed
 * positions, so the tests can find objects by where they stand and drive them through Build.Click,
 * Player.Run and pointer moves. Results are read from the static MainGameInfo.outcome, the life
 * HUD, the sounds reported by Build.Playing and active flags. Several tests build a second or
 * third scene in the same method and check the outcome again under changed settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using Headless;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RecycleToSheepShaverTests
{
    /// <summary>
    /// Short aliases for the two outcomes the tests expect from MainGameInfo.outcome.
    /// </summary>
    const MainGameInfo.OutcomeType Good = MainGameInfo.OutcomeType.GOOD, Bad = MainGameInfo.OutcomeType.BAD;

    /// <summary>
    /// Calls make once for each index from 0 to count - 1 and collects the results; for example,
    /// Each(2, make) yields make(0) and make(1).
    /// </summary>
    static T[] Each<T>(int count, Func<int, T> make) => Enumerable.Range(0, count).Select(make).ToArray();

    static GameObject Hidden(string name, GameObject parent, float x = 0, float y = 0)
    {
        var go = Build.Go(name, parent, x, y);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Adds a box collider of the given size. With body set, it also adds a kinematic Rigidbody2D,
    /// which physics forces do not move.
    /// </summary>
    static void Box(GameObject go, float width, float height, bool trigger = false, bool body = false)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        if (body)
            go.AddComponent<Rigidbody2D>().isKinematic = true;
    }

    /// <summary>
    /// Two levels sit 20 apart in x and start hidden. In each level, lane i has its spawn at (0,
    /// 6i), door collider at (5, 6i), door 1.5 above that, lever at (7, 6i - 2), bin at (5, 6i - 3)
    /// and target at (10, 6i). Level 0 needs 2 items per can and level 1 needs 1.
    /// </summary>
    static RecycleLevelManager RecycleScene()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<RecycleLevelManager>();
        game.goodFX = Build.Clip("good");
        game.badFX = Build.Clip("bad");
        game.clickFX = Build.Clip("click");
        // The item is a sequence of 15 children. Throw treats children 0 to 4 as the good ones,
        // which matches lastGoodItemIndex 4.
        var item = Build.Seq("item", 15, Player.NewPrefab("prefabs"));
        Box(item.gameObject, 1, 1, body: true);
        game.levels = Each(2, index =>
        {
            var go = Hidden("level", null, 20 * index);
            var level = go.AddComponent<RecycleLevel>();
            level.mainScript = game;
            level.itemPrefab = item;
            level.itemProc = 50;
            level.lastGoodItemIndex = 4;
            level.timeLimit = 300;
            level.toCollectPerCan = 2 - index;
            level.rotateTo = new float[] { 30, 30 };
            level.clockHand = Build.Go("clock", go).transform;
            level.spawnPoints = Each(2, i => Build.Go("spawn", go, 0, 6 * i).transform);
            level.targetPoints = Each(2, i => Build.Go("target", go, 10, 6 * i).transform);
            level.doorColliders = Each(2, i => Build.Go("doorCollider", go, 5, 6 * i));
            foreach (var door in level.doorColliders)
                Box(door, 1, 1, true);
            level.doors = Each(2, i => Build.Seq("door", 2, go, 5, 6 * i + 1.5f).transform);
            level.levers = Each(2, i => Build.Button("lever", go, 7, 6 * i - 2));
            level.bars = Each(2, i => Build.Go("bar", go).transform);
            level.trashFlyTarget = Each(2, i => Build.Go("bin", go, 5, 6 * i - 3).transform);
            level.cats = Each(2, i => Hidden("cat", go));
            level.bifas = Each(2, i => Hidden("bifa", go));
            level.correctEffects = Each(2, i => Build.Go("good", go).AddComponent<ParticleSystem>());
            level.throwOuttEffects = Each(2, i => Build.Go("bad", go).AddComponent<ParticleSystem>());
            return level;
        });
        return game;
    }

    /// <summary>
    /// Only spawned copies are named "item(Clone)", so the prefab itself is never matched.
    /// </summary>
    static IEnumerable<ObjectSequence> Items(RecycleLevel level) => level.GetComponentsInChildren<ObjectSequence>().Where(s => s.name == "item(Clone)");

    /// <summary>Waits for a recyclable (or other) item at the lane's door, then pulls its lever.</summary>
    static void Throw(RecycleLevel level, int lane, bool good)
    {
        Vector3 door = level.doorColliders[lane].transform.position;
        // The comparison parses as (CurrentChildIndex <= 4) == good, so it picks an item of the
        // wanted kind standing at the door's height within 0.4 of its x. The lever is clicked only
        // once such an item is there.
        Build.Until(() => Items(level).Any(s => s.transform.position.y == door.y && Math.Abs(s.transform.position.x - door.x) < 0.4f && s.CurrentChildIndex <= 4 == good), 100);
        Build.Click(level.levers[lane]);
    }

    [Fact]
    public void RecycleThrowsItemsIntoCansFillsThemLevelByLevelAndLosesWhenTheClockRunsOut()
    {
        var game = RecycleScene();
        Build.Play();
        Player.Run(1);
        var level = game.levels[0];
        // After one second there is one item per lane, at heights 0 and 6, near x 1.
        Assert.Equal(new[] { 0f, 6f }, Items(level).Select(s => s.transform.position.y));
        Assert.All(Items(level), s => Assert.Equal(1, s.transform.position.x, 1));

        Throw(level, 0, true);
        // The door shows child 1 while the throw is in progress and child 0 again once it closes.
        Assert.Equal(1u, level.doors[0].GetComponent<ObjectSequence>().CurrentChildIndex);
        Assert.Contains("click", Build.Playing());
        Assert.True(level.correctEffects[0].isPlaying);
        Player.Run(1.1f);
        // One good item out of the 2 needed fills the lane's bar to half.
        Assert.Equal(0.5f, level.bars[0].localScale.x);
        Assert.Equal(0u, level.doors[0].GetComponent<ObjectSequence>().CurrentChildIndex);

        Throw(level, 0, false);
        Assert.True(level.cats[0].activeSelf);
        Assert.True(level.throwOuttEffects[0].isPlaying);
        Player.Run(1.1f);
        Assert.False(level.cats[0].activeSelf);
        // A wrong item shows the cat and empties the can's bar back to 0.
        Assert.Equal(0f, level.bars[0].localScale.x);

        // Two more good throws per lane fill both cans of level 0. That ends the level without the
        // bifas and without an outcome, and level 1 is shown.
        foreach (int lane in new[] { 0, 0, 1, 1 })
        {
            Throw(level, lane, true);
            Player.Run(1.1f);
        }
        Assert.False(level.gameObject.activeSelf);
        Assert.DoesNotContain(level.bifas, b => b.activeSelf);
        Assert.Null(MainGameInfo.outcome);

        level = game.levels[1];
        Assert.True(level.gameObject.activeSelf);
        Throw(level, 0, true);
        Player.Run(1.1f);
        Throw(level, 1, true);
        Player.Run(1.1f);
        Assert.All(level.bifas, b => Assert.True(b.activeSelf));
        Assert.Equal(Good, MainGameInfo.outcome);

        game = RecycleScene();
        // With a limit of 3 s, no outcome exists at 2.9 s and the game is lost by 3.1 s.
        game.levels[0].timeLimit = 3;
        Build.Play();
        Player.Run(2.9f);
        Assert.Null(MainGameInfo.outcome);
        Player.Run(0.2f);
        Assert.Equal(Bad, MainGameInfo.outcome);

        game = RecycleScene();
        level = game.levels[0];
        // Two good throws in lane 0 with no cat fill the bar to 1.
        level.lastGoodItemIndex = 1;
        level.itemProc = 100;
        Build.Play();
        for (int thrown = 0; thrown < 2; thrown++)
        {
            Throw(level, 0, true);
            Assert.False(level.cats[0].activeSelf);
            Player.Run(1.1f);
        }
        Assert.Equal(1f, level.bars[0].localScale.x);
    }

    static RollingCheese CheeseScene()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<RollingCheese>();
        game.lifeHUD = Build.Lives(3);
        game.goodFX = Build.Clip("good");
        game.badFX = Build.Clip("bad");
        game.clickFX = Build.Clip("click");
        game.toAsk = 2;
        game.benchTransform = Build.Go("bench").transform;
        // Five shelf slots sit under the bench at (i, 3). Rolling cheese i starts at (-20 - 2i,
        // -3) and has five faces, each with a circle collider for clicks.
        game.shelfCheese = Each(5, i => Hidden("shelf_" + i, game.benchTransform.gameObject, i, 3));
        game.rollingCheese = Each(5, i =>
        {
            var cheese = Build.Seq("cheese", 5, null, -20 - 2 * i, -3);
            foreach (var child in cheese.children)
                child.AddComponent<CircleCollider2D>();
            return cheese.gameObject;
        });
        game.dissapearEffectPrefab = game.appearEffectPrefab = game.goodEffectPrefab = Build.Effect();
        return game;
    }

    /// <summary>
    /// Picks an active cheese that has rolled in past x -10 and whose current face is named as the
    /// given number.
    /// </summary>
    static GameObject Piece(RollingCheese game, int shown) => game.rollingCheese.First(c => c.activeSelf && c.transform.position.x > -10 && c.GetComponent<ObjectSequence>().CurrentChild.name == shown.ToString());

    [Fact]
    public void RollingCheeseShelvesThePiecesInOrderCostsALifeForAWrongOneAndWinsAfterTheRounds()
    {
        var game = CheeseScene();
        Build.Play();
        Player.Run(3.5f);
        // After 3.5 s, cheeses 0, 2 and 4 have each moved about 20 from their start, while cheese
        // 1 is still at -22, so three pieces take part in the first round.
        Assert.All(new[] { 0, 2, 4 }, i => Assert.InRange(game.rollingCheese[i].transform.position.x + 20 + 2 * i, 19.8f, 20.1f));
        Assert.Equal(-22, game.rollingCheese[1].transform.position.x);

        // Clicking piece 2 before piece 0 is out of order: it costs one of three lives and plays
        // the bad sound, but the game goes on.
        Build.Click(Piece(game, 2));
        Assert.Equal(2, Build.Shown(game.lifeHUD));
        Assert.Contains("bad", Build.Playing());
        Assert.Null(MainGameInfo.outcome);
        foreach (int shown in new[] { 0, 2, 4 })
        {
            var piece = Piece(game, shown);
            Build.Click(piece);
            Assert.False(piece.activeSelf);
            Assert.True(game.shelfCheese[shown].activeSelf);
        }
        Player.Run(1);
        // After a full shelf, the bench rises above 6.5 within a second and is back at 0 with the
        // shelf cleared about 4 s later.
        Assert.True(game.benchTransform.position.y > 6.5f);
        Player.Run(4.1f);
        Assert.Equal(0, game.benchTransform.position.y);
        Assert.DoesNotContain(game.shelfCheese, s => s.activeSelf);

        // With toAsk set to 2, the second round of pieces 0 to 3 wins, and the outcome appears 1.1
        // s after the last click.
        for (int shown = 0; shown < 4; shown++)
            Build.Click(Piece(game, shown));
        Assert.Null(MainGameInfo.outcome);
        Player.Run(1.1f);
        Assert.Equal(Good, MainGameInfo.outcome);
    }

    static SheepChaserLevelManager SheepScene()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<SheepChaserLevelManager>();
        game.goodFX = Build.Clip("good");
        game.badFX = Build.Clip("bad");
        game.clickFX = Build.Clip("click");
        game.lifeHUD = Build.Lives(3);
        // Hidden here; the test expects it shown only once counting starts.
        game.lifeHUD.gameObject.SetActive(false);
        var prefabs = Player.NewPrefab("prefabs");
        var sheep = Each(2, i =>
        {
            var go = Build.Go(i == 0 ? "white" : "black", prefabs);
            Box(go, 1, 1, body: true);
            var scared = go.AddComponent<ScaredSheep>();
            scared.speed = 5;
            scared.range = 1;
            scared.animator = go.AddComponent<Animator>();
            return scared;
        });

        var chase = Hidden("chase", null);
        var chaser = game.level1 = chase.AddComponent<SheepChaser>();
        chaser.mainScript = game;
        chaser.whiteSheepPrefab = sheep[0];
        chaser.blackSheepPrefab = sheep[1];
        // Ten spawn points run up x 0 from y -8 to 10. The level box spans x -10 to 10 and y -10
        // to 12, with trigger fence entrances at x -4 and 4 and exits at x -12 and 12.
        chaser.sheepSpawnPoints = Each(10, i => Build.Go("spawn", chase, 0, 2 * i - 8).transform);
        chaser.leftExitPoint = Build.Go("exit", chase, -12).transform;
        chaser.rightExitPoint = Build.Go("exit", chase, 12).transform;
        Box(Build.Go("levelCollider", chase, 0, 1), 20, 22);
        Box(Build.Go("leftFenceEntrance", chase, -4, 1), 1, 22, true);
        Box(Build.Go("rightFenceEntrance", chase, 4, 1), 1, 22, true);

        var count = Hidden("count", null);
        var counter = game.level2 = count.AddComponent<SheepCounter>();
        counter.mainScript = game;
        counter.whiteSheepPrefab = sheep[0];
        counter.blackSheepPrefab = sheep[1];
        // Counter sheep appear above the view at x -2 and 2. Number buttons i stand for counts i +
        // 1, which is why the test clicks numberButtons[count - 1].
        counter.leftSheepSpawn = Each(5, i => Build.Go("spawn", count, -2, 20 + 2 * i).transform);
        counter.rightSheepSpawn = Each(5, i => Build.Go("spawn", count, 2, 20 + 2 * i).transform);
        counter.numberButtons = Each(5, i => Build.Button("number", count, 2 * i - 4, -14).AddComponent<SelectableGameObject>());
        var circles = Each(2, i =>
        {
            var circle = Build.Button("circle", count, 12 * i - 6, -18, 2);
            Build.Go("spot", circle);
            return circle.AddComponent<SelectableGameObject>();
        });
        counter.leftCircle = circles[0];
        counter.rightCircle = circles[1];
        counter.effectPrefab = Build.Effect().gameObject;
        return game;
    }

    /// <summary>Keeps the pointer just behind the sheep (by dx, dy) for some frames, while it is scared.</summary>
    static void Push(ScaredSheep sheep, float dx, float dy, int frames)
    {
        for (int i = 0; i < frames && sheep.isScared; i++)
        {
            Player.Pointer(sheep.transform.position.x - dx, sheep.transform.position.y - dy);
            Player.Step();
        }
    }

    [Fact]
    public void SheepChaserHerdsEachColourToItsFenceThenCountsThemAndCostsALifeForAWrongPair()
    {
        var game = SheepScene();
        // The pointer is parked far off before Play, so no sheep is scared when the flock appears.
        Player.Pointer(-30, -30);
        Build.Play();
        Player.Step();
        var chaser = game.level1;
        var flock = Object.FindObjectsOfType<ScaredSheep>();
        Assert.Equal(chaser.whiteSheepCount + chaser.blackSheepCount, flock.Length);
        var top = flock.OrderBy(s => s.transform.position.y).Last();
        Push(top, 0, 0.5f, 100);
        // The topmost sheep stops just under y 12, the top edge of the level box, while the other
        // sheep stay at x 0.
        Assert.InRange(top.transform.position.y, 11.8f, 12);
        Assert.All(flock.Where(s => s != top), s => Assert.Equal(0, s.transform.position.x));

        foreach (var sheep in flock)
        {
            // For a white sheep, dx -0.5 puts the pointer on its right and drives it left; black
            // sheep are driven right. Each must end up no longer scared, with the good sound
            // playing.
            Push(sheep, sheep.name.StartsWith("white") ? -0.5f : 0.5f, 0, 100);
            Assert.False(sheep.isScared);
            Assert.Contains("good", Build.Playing());
        }
        Player.Run(2.1f);
        var counter = game.level2;
        Assert.False(chaser.gameObject.activeSelf);
        Assert.True(counter.gameObject.activeSelf);
        Assert.True(game.lifeHUD.gameObject.activeSelf);
        var sheepShown = Object.FindObjectsOfType<ScaredSheep>();
        // In the counter, whites stand at x -2 and blacks at x 2.
        Assert.Equal(chaser.whiteSheepCount, sheepShown.Count(s => s.name.StartsWith("white") && s.transform.position.x == -2));
        Assert.Equal(chaser.blackSheepCount, sheepShown.Count(s => s.name.StartsWith("black") && s.transform.position.x == 2));

        // Choosing the black count for the left circle costs a life. The correct pairs then finish
        // the game 1.1 s after the last one.
        Build.Click(counter.numberButtons[chaser.blackSheepCount - 1]);
        Build.Click(counter.leftCircle);
        Assert.Equal(2, Build.Shown(game.lifeHUD));
        Build.Click(counter.numberButtons[chaser.whiteSheepCount - 1]);
        Build.Click(counter.leftCircle);
        Player.Run(1.1f);
        Build.Click(counter.numberButtons[chaser.blackSheepCount - 1]);
        Build.Click(counter.rightCircle);
        Assert.Null(MainGameInfo.outcome);
        Player.Run(1.1f);
        Assert.Equal(Good, MainGameInfo.outcome);
    }

    static SheepShaver ShaverScene()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<SheepShaver>();
        game.toCollect = 3;
        game.lifeHUD = Build.Lives(3);
        game.goodFX = Build.Clip("good");
        game.badFX = Build.Clip("bad");
        game.shaveFX = Build.Clip("shave");
        game.rainFX = Build.Clip("rain");
        // The bar starts at y -20. Six wool targets stand at y 3 from x -5 to 5 in steps of 2, and
        // each sheep drops 2 wool with a cloud every 5 s.
        game.progressBar = Build.Go("bar", null, 8, -20).transform;
        var prefabs = Player.NewPrefab("prefabs");
        game.cloudPrefab = Build.Go("cloud", prefabs, 10, 3);
        Box(game.cloudPrefab, 1, 1, true, true);
        game.sheepNormalPrefab = Build.Go("sheep", prefabs);
        game.sheepShavedPrefab = Build.Go("shaved", prefabs);
        game.blobPrefab = Build.Seq("wool", 2, prefabs);
        Box(game.blobPrefab.gameObject, 1, 1);
        foreach (var child in game.blobPrefab.children)
            child.AddComponent<SpriteRenderer>();
        game.spawnPoint = Build.Go("spawn", null, -10).transform;
        game.centerPoint = Build.Go("center").transform;
        game.exitPoint = Build.Go("exit", null, 10).transform;
        game.blobsToGenerate = new NumberRange { min = 2, max = 2 };
        game.cloudInterval = new NumberRange { min = 5, max = 5 };
        game.blobTargets = Each(6, i => Build.Go("target", null, 2 * i - 5, 3).transform);
        game.initialSheelpInterval = 2;
        game.sheepIntervalMinimum = 2;
        game.sheepRunToCenterSpeed = 1;
        game.cloudSpeed = 1;
        game.takeEffectPrefab = Build.Effect();
        return game;
    }

    /// <summary>
    /// Finds spawned wool resting at a target height; shown 0 is clean wool and 1 is rained wool.
    /// </summary>
    static ObjectSequence[] Wool(int shown) => Object.FindObjectsOfType<ObjectSequence>().Where(s => s.name == "wool(Clone)" && s.transform.position.y == 3 && s.CurrentChildIndex == shown).ToArray();

    [Fact]
    public void SheepShaverFillsTheBarWithCleanWoolCostsALifeForRainedWoolAndEndsAfterTheEffect()
    {
        var game = ShaverScene();
        Build.Play();
        Player.Run(0.5f);
        Assert.Equal(-5, GameObject.Find("sheep(Clone)").transform.position.x, 1);
        Player.Run(1.1f);
        var wool = Wool(0);
        Assert.Equal(2, wool.Select(w => w.transform.position.x).Distinct().Count());
        Build.Click(wool[0]);
        // One clean wool of the three needed raises the bar from -20 by a third of 15.47.
        Assert.Equal(-20 + 15.47 / 3, game.progressBar.position.y, 3);

        Player.Run(4.6f);
        // By this time a cloud has turned wool to face 1, and clicking one such piece costs a
        // life.
        Assert.True(Wool(1).Length >= 3);
        Build.Click(Wool(1)[0]);
        Assert.Equal(2, Build.Shown(game.lifeHUD));
        Player.Run(1.4f);
        // All six targets are now occupied, so two more clean clicks complete the three and leave
        // the bar at -5.1.
        Assert.Equal(6, Wool(0).Concat(Wool(1)).Select(w => w.transform.position.x).Distinct().Count());
        foreach (var clean in Wool(0).Take(2).ToArray())
            Build.Click(clean);
        Assert.Equal(-5.1f, game.progressBar.position.y);
        Assert.Null(MainGameInfo.outcome);
        Player.Run(1.1f);
        Assert.Equal(Good, MainGameInfo.outcome);

        game = ShaverScene();
        Build.Play();
        Player.Run(6.2f);
        // Three rained wool use up all three lives, and the loss is recorded 1.1 s later.
        foreach (var rained in Wool(1).Take(3).ToArray())
            Build.Click(rained);
        Assert.Equal(0, Build.Shown(game.lifeHUD));
        Assert.Null(MainGameInfo.outcome);
        Player.Run(1.1f);
        Assert.Equal(Bad, MainGameInfo.outcome);
    }
}
