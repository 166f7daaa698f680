/*
 * Headless xUnit tests for four more games: a paper plane on lift pickups, a two-level wood game
 * (lane dodging, then sorting logs into trucks), a quilting game and a recipe game. Each test
 * builds its scene from components and fields, calls Build.Play, then drives it with presses,
 * keys, clicks and pointer moves while waiting on Build.Until for states to appear. Clips gives
 * every sound field a clip named after the field, so played sounds could be checked by field name;
 * Trigger makes the trigger boxes the plane and the wood level run into. The shared static
 * MainGameInfo.outcome carries the result each test checks last.
 */
using System;
using System.Linq;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using Headless;
using UnityEngine;
using Xunit;

public class PaperPlaneToRecipeTests
{
    /// <summary>
    /// Every public field whose type is exactly AudioClip receives a clip named after the field
    /// itself.
    /// </summary>
    static void Clips(object game)
    {
        foreach (var field in game.GetType().GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            field.SetValue(game, Build.Clip(field.Name));
    }

    /// <summary>
    /// Builds a trigger box 1 wide and height tall; the lifts use height 40, so the plane passes
    /// through them at any y.
    /// </summary>
    static GameObject Trigger(string name, GameObject parent, float x, float y, float height = 1)
    {
        var go = Build.Go(name, parent, x, y);
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1, height);
        box.isTrigger = true;
        return go;
    }


    [Fact]
    public void PaperPlaneLaunchesAlongArrowAtSpeed11CollectsAndSpendsLiftsLosesLifeBelowMinYAndWinsAtEndX()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<PaperPlaneGame>();
        Clips(game);
        // Three lives, shown by the HUD that Build.Shown counts.
        var hud = game.lifeHUD = Build.Lives(3);
        game.progressBar = Build.Go("bar").transform;
        game.badEffectPrefab = Build.Effect("bad", 0);
        var planeObject = Build.Button("plane");
        var plane = game.plane = planeObject.AddComponent<Rigidbody2D>();
        plane.isKinematic = true;
        game.arrow = Build.Go("arrow").transform;
        // The arrow tip child sits at (0.6, 0.8), so the launch direction is (0.6, 0.8).
        Build.Go("tip", game.arrow.gameObject, 0.6f, 0.8f);
        // Both lift icons start hidden; each one lights up when a lift is collected.
        var icons = game.liftArrows = new[] { Build.Go("icon0"), Build.Go("icon1") };
        foreach (var icon in icons)
            icon.SetActive(false);
        // Lift triggers at x 6 and x 10.
        var lifts = new[] { Trigger("lift0", null, 6, 0, 40), Trigger("lift1", null, 10, 0, 40) };
        game.startX = 20;
        game.endX = 60;
        Build.Play();
        Player.Run(0.2f);
        // The plane does not move before the first press.
        Assert.Equal(Vector3.zero, plane.transform.position);

        Player.Press();
        Player.Step();
        // The launch velocity is (12, 16), i.e. the tip direction (0.6, 0.8) times 20, with one
        // 0.02 s step of 9.81 gravity already taken from y.
        Assert.Equal(new Vector2(12, 16 - 9.81f * 0.02f), plane.velocity);
        Player.Release();
        Player.Step();
        // After release, the horizontal speed is 11.
        Assert.Equal(11, plane.velocity.x);

        // Flying through both lifts destroys both triggers and lights both icons.
        Build.Until(() => icons[1].activeSelf);
        Assert.True(icons[0].activeSelf && lifts[0] == null && lifts[1] == null);

        // Once the plane is below planeMinY, a press pushes it upward, spends the last lit icon
        // (icons[1]) and costs no life.
        Build.Until(() => plane.transform.position.y < game.planeMinY);
        Player.Press();
        Player.Step();
        Assert.True(plane.velocity.y > 0);
        Assert.True(icons[0].activeSelf && !icons[1].activeSelf);
        Assert.Equal(3, Build.Shown(hud));
        Player.Release();

        // A later drop below planeMinY costs one life, even while the plane is rising again.
        Build.Until(() => Build.Shown(hud) == 2);
        Assert.True(plane.transform.position.y < game.planeMinY && plane.velocity.y > 0);
        Assert.Null(MainGameInfo.outcome);

        Build.Until(() => MainGameInfo.outcome != null);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
        // The win comes when the plane reaches endX 60, within 0.3 of it, with no further life
        // lost.
        Assert.InRange(planeObject.transform.position.x, game.endX, game.endX + 0.3f);
        Assert.Equal(2, Build.Shown(hud));
    }

    [Fact]
    public void WoodChangesLanesCollectsLogsPausesMapOnHitThenSortsLogsIntoTrucksUntilFourAreGone()
    {
        // These locals are filled by Scene, which rebuilds the whole game each time it is called,
        // so the checks after each call act on the newest objects.
        QualefenLevelManager manager = null;
        LifeHUD hud = null;
        QualefenWood wood = null;
        QualefenYChanger player = null;
        ObjectSequence[] scores = null;
        GameObject map = null, logPrefab = null;
        SceneTween mapTween = null;
        WoodLoader loader = null;
        Transform logTarget = null;
        void Scene(int lives)
        {
            Build.Scene();
            manager = Build.Go("manager").AddComponent<QualefenLevelManager>();
            Clips(manager);
            hud = manager.lifeHUD = Build.Lives(lives);
            wood = manager.level1 = Build.Go("level1").AddComponent<QualefenWood>();
            wood.mainScript = manager;
            wood.effectTarget = wood.transform;
            wood.badEffectPrefab = Build.Effect();
            // The player is a button on the wood level, with a kinematic body so it can meet the
            // map's triggers.
            player = wood.qualefen = Build.Button("player", wood.gameObject).AddComponent<QualefenYChanger>();
            player.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
            // Three lanes at y 2, 0 and -2.
            player.yPositions = new float[] { 2, 0, -2 };
            // Two score logs with 2 frames each; the map holds one log, so only the first should
            // change.
            scores = wood.scoreLogs = new[] { Build.Seq("score0", 2, wood.gameObject), Build.Seq("score1", 2, wood.gameObject) };
            map = Build.Go("map", wood.gameObject);
            // A log in the top lane at x 4 and a rock in the middle lane at x 8.
            Trigger("log", map, 4, 2);
            Trigger("rock", map, 8, 0);
            // The map slides to x -20 over 2 s, and when the tween is done it calls endGameGood on
            // the wood level.
            mapTween = map.AddComponent<SceneTween>();
            mapTween.id = "MAP_TWEEN";
            mapTween.moveTo = new Vector3(-20, 0);
            mapTween.time = 2;
            mapTween.onDone = wood;
            mapTween.onDoneMethod = "endGameGood";

            loader = manager.level2 = Build.Go("level2").AddComponent<WoodLoader>();
            // The loader level starts inactive; the manager switches it on after the wood level.
            loader.gameObject.SetActive(false);
            loader.mainScript = manager;
            loader.goodEffectPrefab = loader.badEffectPrefab = Player.NewPrefab("sparks");
            // Four trucks at y 0, 3, 6 and 9, each with five hidden slots named 1 to 5; 20 sorted
            // logs fill all of them.
            loader.trucks = new GameObject[4];
            loader.signs = new GameObject[4];
            loader.animators = new Animator[4];
            for (int i = 0; i < 4; i++)
            {
                loader.trucks[i] = Build.Button("truck" + i, loader.gameObject, 0, 3 * i);
                for (int slot = 1; slot <= 5; slot++)
                    Build.Go(slot.ToString(), loader.trucks[i]).SetActive(false);
                loader.animators[i] = loader.trucks[i].AddComponent<Animator>();
                loader.signs[i] = Build.Button("sign" + i, loader.gameObject, -5, 3 * i);
            }
            loader.logSpawn = Build.Go("spawn", loader.gameObject, -10, -5).transform;
            logTarget = loader.logTarget = Build.Go("target", loader.gameObject, -8, -5).transform;
            // The log prefab has four children, so a log's frame (0 to 3) picks its truck and
            // sign.
            logPrefab = Player.NewPrefab("log");
            for (int i = 0; i < 4; i++)
                Build.Go(i.ToString(), logPrefab);
            loader.logPrefab = logPrefab.AddComponent<ObjectSequence>();
            loader.logInterval = 0.5f;
            loader.logSpeed = 0.2f;
        }
        Scene(4);
        Build.Play();

        // The up key moves the player to y 2, where the log is.
        Player.Key(KeyCode.UpArrow);
        Assert.Equal(2, player.transform.position.y);
        Build.Until(() => scores[0].CurrentChildIndex == 1);
        // S moves the player back down to y 0, into the rock's lane.
        Player.Key(KeyCode.S);
        Assert.Equal(0, player.transform.position.y);
        // Hitting the rock takes the lives from 4 to 3.
        Build.Until(() => Build.Shown(hud) == 3);
        float mapX = map.transform.position.x;
        // After the hit the map stays still for 0.5 s and then moves again within 0.6 s more.
        Player.Run(0.5f);
        Assert.Equal(mapX, map.transform.position.x);
        Build.Until(() => map.transform.position.x < mapX, 0.6f);
        Assert.Equal(0u, scores[1].CurrentChildIndex);

        // Once the map is done, the loader level is on and the wood level is off.
        Build.Until(() => loader.gameObject.activeSelf);
        Assert.False(wood.gameObject.activeSelf);
        // Finds the log clone that has reached logTarget, or null if none is there.
        ObjectSequence Arrived() => UnityEngine.Object.FindObjectsOfType<ObjectSequence>().FirstOrDefault(s => s.name == "log(Clone)" && s.transform.position == logTarget.position);
        for (int sorted = 0; sorted < 20; sorted++)
        {
            Build.Until(() => Arrived() != null);
            // The second log is left unsorted: it leaves logTarget and a life is lost (2 to 1)
            // before the next one arrives.
            if (sorted == 1)
            {
                Build.Until(() => Arrived() == null);
                Assert.Equal(1, Build.Shown(hud));
                Build.Until(() => Arrived() != null);
            }
            int kind = (int)Arrived().CurrentChildIndex;
            // On the first log, a wrong sign costs a life, but the log stays at the target.
            if (sorted == 0)
            {
                Build.Click(loader.signs[(kind + 1) % 4]);
                Assert.Equal(2, Build.Shown(hud));
                Assert.NotNull(Arrived());
            }
            // Trucks and signs both sort correctly: even rounds click the truck for the log's
            // kind, odd rounds the sign.
            Build.Click(sorted % 2 == 0 ? loader.trucks[kind] : loader.signs[kind]);
            // Each sorted log shows one more slot across the four trucks.
            Assert.Equal(sorted + 1, loader.trucks.Sum(truck => Build.Shown(truck.transform)));
        }
        Assert.Null(MainGameInfo.outcome);
        // The win comes some time after the twentieth log, not at its click.
        Build.Until(() => MainGameInfo.outcome != null);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
        // 1.2 s after the win, every truck is inactive.
        Player.Run(1.2f);
        Assert.All(loader.trucks, truck => Assert.False(truck.activeSelf));

        // Two rocks met in one step take the last life: the game ends and nothing plays on.
        Scene(2);
        Trigger("rock", map, 8, 0);
        Build.Play();
        // The map carries the rocks at x 8 toward the player within the 1 s limit, as it moves 20
        // units in 2 s.
        Build.Until(() => MainGameInfo.outcome != null, 1);
        mapX = map.transform.position.x;
        Player.Run(1.5f);
        Assert.Equal(mapX, map.transform.position.x);
        // The map stays frozen and the player can no longer move.
        Assert.False(player.canMove);

        // A wrong click that takes the last life ends the game, and no log comes after it.
        Scene(1);
        // Starts directly on the loader level with one life.
        wood.gameObject.SetActive(false);
        loader.gameObject.SetActive(true);
        Build.Play();
        Build.Until(() => Arrived() != null);
        // Clicking the truck for the next kind is wrong and sets a bad outcome.
        Build.Click(loader.trucks[(Arrived().CurrentChildIndex + 1) % 4]);
        Assert.Equal(MainGameInfo.OutcomeType.BAD, MainGameInfo.outcome);
        // Clearing the outcome shows whether anything sets it again afterwards.
        MainGameInfo.outcome = null;
        Player.Run(2);
        Assert.Null(MainGameInfo.outcome);
        // Only the one log is still there, so no new logs came after the loss.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ObjectSequence>(), s => s.name == "log(Clone)");
    }

    [Fact]
    public void QuiltingMarkPicksQuiltMatchingThreadsAddSegmentsAndMoveItUpWrongThreadCostsLifeAllFinishedWin()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<QuiltingGame>();
        Clips(game);
        var hud = game.lifeHUD = Build.Lives(2);
        game.quilts = new Quilt[3];
        game.qMarks = new ObjectSequence[3];
        game.effects = new ParticleSystem[3];
        game.spawnPositions = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Three quilts at x -20, -15 and -10; each asks for 2 threads and has one element with
            // 15 frames.
            var quilt = game.quilts[i] = Build.Go("quilt" + i, null, 5 * i - 20).AddComponent<Quilt>();
            quilt.toAsk = 2;
            quilt.elements = new[] { Build.Seq("element", 15, quilt.gameObject) };
            // Three question marks with 3 frames at (0,5), (5,5) and (10,5), with colliders so
            // they can be clicked.
            game.qMarks[i] = Build.Seq("mark" + i, 3, null, 5 * i, 5);
            game.qMarks[i].gameObject.AddComponent<BoxCollider2D>();
            game.effects[i] = Build.Go("effect" + i).AddComponent<ParticleSystem>();
            game.spawnPositions[i] = Build.Go("spawn" + i, null, 5 * i - 20, -10).transform;
        }
        // Fifteen thread buttons named 1 to 15; the array index (0 to 14) is the colour a quilt's
        // nextGood refers to.
        game.threads = Enumerable.Range(1, 15).Select(n => Build.Button(n.ToString(), null, 1.5f * n, -5)).ToArray();
        var selection = game.selection = Build.Seq("selection", 16, null, 0, 20);
        // The first 15 selection frames are named select1 to select15; the 16th keeps its name and
        // is shown at the start.
        for (int n = 0; n < 15; n++)
            selection.children[n].name = "select" + (n + 1);
        selection.setCurrentChildIndex(15);
        // The segment prefab has 15 frames, one per thread colour.
        var segment = Player.NewPrefab("segment");
        for (int n = 0; n < 15; n++)
            Build.Go(n.ToString(), segment);
        game.segmentPrefab = segment.AddComponent<ObjectSequence>();
        Build.Play();

        // Clicking a mark selects its quilt and sets the mark to frame 1.
        Build.Click(game.qMarks[0]);
        Assert.Equal(1u, game.qMarks[0].CurrentChildIndex);
        // A thread one past the wanted colour costs a life and sets the mark back to frame 0.
        Build.Click(game.threads[(game.quilts[0].nextGood + 1) % 15]);
        Assert.Equal(1, Build.Shown(hud));
        Assert.Equal(0u, game.qMarks[0].CurrentChildIndex);
        Assert.Null(MainGameInfo.outcome);

        for (int i = 0; i < 3; i++)
        {
            var quilt = game.quilts[i];
            float startY = quilt.transform.position.y;
            Build.Click(game.qMarks[i]);
            for (int step = 1; step <= 2; step++)
            {
                int colour = quilt.nextGood, segments = quilt.transform.childCount;
                // Each right thread adds a segment as the last child, showing that colour, and
                // raises the quilt by 1.4.
                Build.Click(game.threads[colour]);
                Player.Run(0.5f);
                Assert.Equal(segments + 1, quilt.transform.childCount);
                Assert.Equal((uint)colour, quilt.transform.GetChild(segments).GetComponent<ObjectSequence>().CurrentChildIndex);
                Assert.Equal(startY + 1.4f * step, quilt.transform.position.y, 3);
            }
            // A finished quilt's mark shows frame 2.
            Assert.Equal(2u, game.qMarks[i].CurrentChildIndex);
        }
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
        Assert.Equal(1, Build.Shown(hud));
    }

    [Fact]
    public void RecipeHoverMovesSelectorItemsInOrderFlyAwayWrongItemCostsOneLifeAndTwoRecipesWin()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<RecepieGame>();
        Clips(game);
        var hud = game.lifeHUD = Build.Lives(2);
        // Seven items with 7 frames each, at x 0 to 12 in steps of 2 and y -5, with colliders for
        // clicks.
        game.items = Enumerable.Range(0, 7).Select(i => Build.Seq("item" + i, 7, null, 2 * i, -5)).ToArray();
        foreach (var item in game.items)
            item.gameObject.AddComponent<BoxCollider2D>();
        game.recepies = new Transform[2];
        // Two recipes at (0,5), each with six places 2 apart.
        for (int r = 0; r < 2; r++)
        {
            game.recepies[r] = Build.Go("recipe" + r, null, 0, 5).transform;
            game.recepies[r].gameObject.AddComponent<SpriteRenderer>();
            for (int k = 0; k < 6; k++)
                Build.Go("place" + k, game.recepies[r].gameObject, 2 * k);
        }
        // Recipe 0 wants kinds 0 to 5 in order; recipe 1 wants 6 down to 1.
        var orders = new[] { game.recepie1GoodIndexes = new[] { 0, 1, 2, 3, 4, 5 }, game.recepie2GoodIndexes = new[] { 6, 5, 4, 3, 2, 1 } };
        game.itemSelector = Build.Go("selector").transform;
        game.doorOpened = Build.Go("open");
        game.doorClosed = Build.Go("closed");
        var bowl = Player.NewPrefab("bowl");
        Build.Go("bowl0", bowl);
        Build.Go("bowl1", bowl);
        game.bowlPrefab = bowl.AddComponent<ObjectSequence>();
        game.recepieItemSelectorPrefab = Player.NewPrefab("circle");
        var fly = game.flyPosition = Build.Go("fly", null, 30, 30).transform;
        game.bowlSpawnPosition = Build.Go("bowlSpawn", null, -10).transform;
        game.bowlTargetPosition = Build.Go("bowlTarget", null, -10, 5).transform;
        Build.Play();

        // Pointing at (6,-5) moves the selector onto item 3, which sits at x 6.
        Player.Pointer(6, -5);
        Player.Step();
        Assert.Equal(game.items[3].transform.position, game.itemSelector.position);
        for (int round = 0; round < 2; round++)
        {
            Build.Until(() => game.canClick);
            var recipe = game.recepies.Single(t => t.gameObject.activeSelf);
            // The active recipe's index picks which of the two orders the round follows.
            int[] order = orders[Array.IndexOf(game.recepies, recipe)];
            Assert.False(game.doorOpened.activeSelf);
            for (int k = 0; k < 6; k++)
            {
                // Finds the single item showing the given kind; the test fails if none or more
                // than one shows it.
                ObjectSequence Showing(int kind) => game.items.Single(i => i.CurrentChildIndex == kind);
                if (round == 0 && k == 1)
                {
                    // Two clicks on an item that comes later in the order cost only one life.
                    Build.Click(Showing(order[2]));
                    Build.Click(Showing(order[2]));
                    Assert.Equal(1, Build.Shown(hud));
                    Assert.Null(MainGameInfo.outcome);
                }
                Build.Click(Showing(order[k]));
                Player.Run(0.5f);
                // The right item flies to (30,30) within 0.5 s.
                Assert.Equal(fly.position, Showing(order[k]).transform.position);
                // Until the last item, the selector circle moves to the next place on the recipe.
                if (k < 5)
                    Assert.Equal(recipe.GetChild(k + 1).position, GameObject.Find("circle(Clone)").transform.position);
                // Waits until clicking is allowed again, except after the last item.
                Build.Until(() => game.canClick || k == 5);
            }
            // After a finished recipe the door opens and a bowl arrives at the target, showing the
            // recipe's index as its frame.
            Player.Run(0.6f);
            Assert.True(game.doorOpened.activeSelf);
            var shownBowl = UnityEngine.Object.FindObjectsOfType<ObjectSequence>().Single(s => s.name == "bowl(Clone)");
            Assert.Equal(game.bowlTargetPosition.position, shownBowl.transform.position);
            Assert.Equal((uint)Array.IndexOf(game.recepies, recipe), shownBowl.CurrentChildIndex);
        }
        Assert.Null(MainGameInfo.outcome);
        // The win comes some time after the second recipe, with one of the two lives left.
        Build.Until(() => MainGameInfo.outcome != null);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
        Assert.Equal(1, Build.Shown(hud));
    }
}
