/*
 * Four xUnit tests play mini-games through the headless player. Each test builds its objects under
 * the inactive root with the Build helpers and fills the game component's public fields by hand.
 * It then calls Build.Play and moves game time with Player.Run and Player.Step, clicking objects
 * at their world positions. The checks look at active states, lives shown, sequence indexes and
 * MainGameInfo.outcome. Build.Scene seeds Random with 1, so random choices in a test come out the
 * same on every run.
 */
using System.Linq;
using EduUtils;
using EduUtils.GameUtil;
using EduUtils.Visual;
using Headless;
using UnityEngine;
using Xunit;

public class BakeOffToDryingPaperTests
{
    [Fact]
    public void BakeOffBakesLoavesIntoTheBoxTrashesABurnedOneAndWinsWhenTheBoxIsFull()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<BakeOff>();
        (game.goodFX, game.badFX, game.clickFX) = (Build.Clip("good"), Build.Clip("bad"), Build.Clip("click"));
        game.lifeHUD = Build.Lives(3);
        // Each paddle has its own restart button, a highlight child, a bar one unit below and a
        // five-step bread sequence. The bake time is fixed at 2 to 2 seconds so the timing below
        // can be checked.
        BreadPaddle Paddle(GameObject restart, float x)
        {
            var paddle = Build.Button("paddle", null, x, 0).AddComponent<BreadPaddle>();
            paddle.restartButton = restart;
            paddle.highlight = Build.Go("highlight", paddle.gameObject);
            paddle.yellowBar = Build.Go("bar", paddle.gameObject, 0, -1).transform;
            paddle.bread = Build.Seq("bread", 5, paddle.gameObject);
            paddle.breadBakeTime = new NumberRange { min = 2, max = 2 };
            return paddle;
        }
        var (restart, restart2) = (Build.Button("restart", null, -3, -4), Build.Button("restart2", null, 0, -4));
        var (paddle, paddle2) = (Paddle(restart, -3), Paddle(restart2, 0));
        var box = Build.Button("box", null, 3, 5);
        // The box gets six hidden slots at local x 0 to 5; filling a slot means activating that
        // child.
        for (int i = 0; i < 6; i++)
            Build.Go("bread" + i, box, i, 1).SetActive(false);
        game.paddels = new[] { paddle, paddle2 };
        game.restartButtons = new[] { restart, restart2 };
        game.boxes = new[] { box };
        game.trash = Build.Go("trash", null, 0, -7);
        Build.Play();
        // Paddles start hidden, and a click on their restart button brings them in.
        Assert.False(paddle.gameObject.activeSelf);

        Build.Click(restart);
        Assert.True(paddle.gameObject.activeSelf);
        Assert.False(restart.activeSelf);
        // Run(1.7f) steps ceil(85 - 1e-4) = 85 frames. The test expects a loaf left alone to be
        // VERY_BURNED by then and still VERY_BURNED after 0.4 s more.
        Player.Run(1.7f);
        Assert.Equal(BreadPaddle.BreadState.VERY_BURNED, paddle.state);
        Player.Run(0.4f);
        Assert.Equal(BreadPaddle.BreadState.VERY_BURNED, paddle.state);
        // Another 0.5 s sees the burned loaf thrown out: paddle hidden, bread at the trash
        // position, restart button back.
        Player.Run(0.5f);
        Assert.False(paddle.gameObject.activeSelf);
        Assert.Equal(game.trash.transform.position, paddle.bread.transform.position);
        Assert.True(restart.activeSelf);

        // Fills slots 0 to 3 one round at a time. In the first round the paddle is clicked early
        // and then the box, which costs one life (3 to 2) while the loaf is still at step 1.
        for (int slot = 0; slot < 4; slot++)
        {
            Build.Click(restart);
            Player.Run(0.5f);
            Assert.Equal(1u, paddle.bread.CurrentChildIndex);
            if (slot == 0)
            {
                Build.Click(paddle);
                Assert.True(paddle.highlight.activeSelf);
                Build.Click(box);
                Assert.Equal(2, Build.Shown(game.lifeHUD));
            }
            Player.Run(0.4f);
            // The xUnit precision of 1 rounds both values to one decimal place, so a bar scale
            // from about 0.45 to 0.55 passes.
            Assert.Equal(0.5f, paddle.yellowBar.localScale.x, 1);
            Assert.Equal(2u, paddle.bread.CurrentChildIndex);
            Build.Click(paddle);
            // A sent loaf does not fill its slot at the click; its slot turns on 0.5 s later, when
            // the paddle is hidden.
            Assert.False(box.transform.GetChild(slot).gameObject.activeSelf);
            Player.Run(0.5f);
            Assert.True(box.transform.GetChild(slot).gameObject.activeSelf);
            Assert.False(paddle.gameObject.activeSelf);
        }
        // Two loaves sent within one flight fill two slots.
        Build.Click(restart);
        Build.Click(restart2);
        // Slots 4 and 5 are the ones left. After 0.9 s both loaves are clicked one right after the
        // other, and slot 5 plus the GOOD outcome show the box full.
        Player.Run(0.9f);
        Build.Click(paddle);
        Build.Click(paddle2);
        Player.Run(0.5f);
        Assert.True(box.transform.GetChild(5).gameObject.activeSelf);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }

    [Fact]
    public void BeanShooterAimsPowersAndShootsEveryBeanInThroughTheLevels()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<BeanLevelManager>();
        (game.goodFX, game.shootFX) = (Build.Clip("good"), Build.Clip("shoot"));
        game.replayButton = Build.Button("replay", null, 8, 8);
        // The aim prefab holds a power bar and an arrow with a head one unit below its pivot. A
        // SceneTween turns the arrow to 40 degrees and back forever (loops -1).
        var aim = Player.NewPrefab("aim").AddComponent<ArrowAndBar>();
        aim.bar = Build.Go("power", aim.gameObject).AddComponent<PowerBar>();
        aim.bar.bar = Build.Go("bar", aim.bar.gameObject).transform;
        aim.bar.barSpeed = 1;
        aim.arrow = Build.Go("arrow", aim.gameObject).transform;
        Build.Go("head", aim.arrow.gameObject, 0, -1);
        var spin = aim.arrow.gameObject.AddComponent<SceneTween>();
        (spin.id, spin.turnTo, spin.loops) = ("ARROW_ANIM", 40, -1);
        // Two level prefabs, with 2 and 1 beans. Bean i sits at x = i * 4 - 2, so at -2 and 2, and
        // has no gravity. A 20-wide trigger strip named Bottom lies at y = -3.
        game.levels = new[] { 2, 1 }.Select(count =>
        {
            var level = Player.NewPrefab("level").AddComponent<BeanShooterLevel>();
            (level.mainScript, level.arrowBarPrefab, level.maxForce) = (game, aim, 1000);
            level.goodEffect = Build.Go("effect", level.gameObject).AddComponent<ParticleSystem>();
            var bottom = Build.Go("Bottom", level.gameObject, 0, -3).AddComponent<BoxCollider2D>();
            (bottom.size, bottom.isTrigger) = (new Vector2(20, 1), true);
            level.beans = Enumerable.Range(0, count).Select(i =>
            {
                var bean = Build.Seq("bean", 4, level.gameObject, i * 4 - 2, 0);
                bean.gameObject.AddComponent<BoxCollider2D>();
                var body = bean.gameObject.AddComponent<Rigidbody2D>();
                body.gravityScale = 0;
                return body;
            }).ToArray();
            return level;
        }).ToArray();
        Build.Play();

        // Each entry is the bean count of the level in play for one shot: two shots in the
        // two-bean level, then one in the next.
        foreach (int beans in new[] { 2, 2, 1 })
        {
            var current = game.currentLevel;
            // Once every bean of a level is hidden, levelDelay later the old level must compare
            // equal to null through ==, and currentLevel gives the next one.
            if (current.beans.All(b => !b.gameObject.activeSelf))
            {
                Player.Run(game.levelDelay);
                Assert.True(current == null);
                current = game.currentLevel;
            }
            Assert.Equal(beans, current.beans.Length);
            // Shot beans end up hidden, so taking the last active bean picks a new bean each
            // round.
            var bean = current.beans.Last(b => b.gameObject.activeSelf).gameObject;
            Build.Click(bean);
            var arrow = Object.FindObjectOfType<ArrowAndBar>().arrow;
            Assert.Equal(bean.transform.position, arrow.position);
            // The first pointer click at (0, 6) comes 0.3 s into the turn and must leave a
            // non-zero angle that no longer changes 0.4 s later.
            Player.Run(0.3f);
            Player.Click(0, 6);
            float angle = arrow.eulerAngles.z;
            Assert.NotEqual(0, angle);
            Player.Run(0.4f);
            Assert.Equal(angle, arrow.eulerAngles.z);
            // The second click shoots: the bean shows child 2 and the aim object is gone.
            Player.Click(0, 6);
            Assert.Equal(2u, bean.GetComponent<ObjectSequence>().CurrentChildIndex);
            Assert.Null(Object.FindObjectOfType<ArrowAndBar>());
            if (current.beans[0].gameObject != bean)
            {
                // A slow bean before the flying one leaves clicks off.
                current.beans[0].velocity = new Vector2(0.05f, 0);
                Player.Step();
                Build.Click(current.beans[0]);
                Assert.Null(Object.FindObjectOfType<ArrowAndBar>());
            }
            // 0.5 s after the shot the bean is hidden, the level is the same one and no outcome is
            // reported yet.
            Player.Run(0.5f);
            Assert.False(bean.activeSelf);
            Assert.Same(current, game.currentLevel);
            Assert.Null(MainGameInfo.outcome);
        }
        Player.Run(game.levelDelay);
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }

    [Fact]
    public void BreadDeliveryDrivesTheCarToEachAskedHouseAndChargesAWrongHouse()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<DeliveryLevelManager>();
        (game.goodFX, game.badFX, game.moveFX) = (Build.Clip("good"), Build.Clip("bad"), Build.Clip("move"));
        // Speech clips named say1 and say2 last 2 s each and match the house names "1" and "2".
        // The asked house is found by which clip is playing.
        game.speechFX = new[] { Build.Clip("say1", 2), Build.Clip("say2", 2) };
        game.lifeHUD = Build.Lives(3);
        // The good effect lives 2 s, so "effect(Clone)" can still be found right after a delivery.
        var cleaner = Build.Effect("effect", 2);
        game.levels = Enumerable.Range(0, 2).Select(i =>
        {
            var level = Build.Go("level" + i).AddComponent<BreadDeliveryLevel>();
            (level.mainScript, level.toAsk, level.otherObjects) = (game, 2, new GameObject[0]);
            (level.goodEffectPrefab, level.relistenButton) = (cleaner, Build.Go("relisten", level.gameObject));
            level.car = Build.Go("car", level.gameObject, -6, -2);
            level.car.AddComponent<BoxCollider2D>().isTrigger = true;
            level.car.AddComponent<Rigidbody2D>().isKinematic = true;
            // The car tweens from x = -6 to (6, -2) in 1 s and back, looping forever.
            var drive = level.car.AddComponent<SceneTween>();
            (drive.id, drive.moveTo, drive.time, drive.loops) = ("CAR_TWEEN", new Vector3(6, -2), 1, -1);
            level.houses = new[] { -2, 2 }.Select(x => Build.Seq(x < 0 ? "1" : "2", 0, level.gameObject, x, -2)).ToArray();
            foreach (var house in level.houses)
                house.gameObject.AddComponent<BoxCollider2D>();
            // Levels start inactive, and the test expects exactly one of them active at any time.
            level.gameObject.SetActive(false);
            return level;
        }).ToArray();
        game.toComplete = 2;
        Build.Play();
        Player.Step();
        var first = game.currentLevel;

        for (int question = 0; question < 4; question++)
        {
            var level = game.currentLevel;
            // With toAsk = 2, questions 0 and 1 belong to the first level and 2 and 3 to another.
            Assert.Equal(question < 2, level == first);
            Assert.Single(game.levels, l => l.gameObject.activeSelf);
            var asked = level.houses.Single(h => Build.Playing().Contains("say" + h.name));
            // In the first question the asked house is clicked at once, and 3 s later the car is
            // still at x = -6. A click on the other house then takes a life, 3 to 2. Later
            // questions only wait the 3 s.
            if (question == 0)
            {
                Build.Click(asked);
                Player.Run(3);
                Assert.Equal(-6, level.car.transform.position.x);
                Build.Click(level.houses.First(h => h != asked));
                Assert.Equal(2, Build.Shown(game.lifeHUD));
            }
            else
                Player.Run(3);
            // A click on the asked house plays "move", and within 1 s the car's x is within 1 unit
            // of that house.
            Build.Click(asked);
            Assert.Contains("move", Build.Playing());
            Player.Run(1);
            Assert.InRange(level.car.transform.position.x - asked.transform.position.x, -1, 1);
            Assert.NotNull(GameObject.Find("effect(Clone)"));
            Assert.Null(MainGameInfo.outcome);
            Player.Run(2.5f);
        }
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }

    [Fact]
    public void DryingPaperScoresPapersOfTheMonitorColourAndChargesAWrongPaperOnce()
    {
        Build.Scene();
        var game = Build.Go("game").AddComponent<DryingPaper>();
        (game.goodFX, game.badFX, game.dryingFX) = (Build.Clip("good"), Build.Clip("bad"), Build.Clip("drying"));
        (game.lifeHUD, game.ScoreToWin) = (Build.Lives(3), 3);
        game.monitorHighlight = Build.Go("highlight", null, 0, 8);
        // The monitor colour is a four-step sequence, and papers are matched to it by child index.
        game.monitorColor = Build.Seq("monitor", 4, null, 0, 8);
        game.spawnPoints = new[] { Build.Go("left", null, -1).transform, Build.Go("right", null, 1).transform };
        var dryer = Build.Go("dryer", null, 0, 5).transform;
        game.goodPaperPositionToFly = dryer;
        // The paper prefab gets its 15 children before its ObjectSequence is added, in the same
        // order Build.Seq uses.
        game.paperPrefab = Player.NewPrefab("paper");
        for (int i = 0; i < 15; i++)
            Build.Go(i.ToString(), game.paperPrefab);
        game.paperPrefab.AddComponent<ObjectSequence>();
        game.paperPrefab.AddComponent<BoxCollider2D>();
        Build.Play();
        Player.Step();

        Assert.True(game.monitorHighlight.activeSelf);
        // Clones are told apart from the prefab by the "(Clone)" name Instantiate gives.
        ObjectSequence[] Papers() => Object.FindObjectsOfType<ObjectSequence>().Where(s => s.name == "paper(Clone)").ToArray();
        // This parses as (paper index == monitor index) == match, so Paper(false) finds a paper of
        // another colour.
        ObjectSequence Paper(bool match) => Papers().FirstOrDefault(p => p.CurrentChildIndex == game.monitorColor.CurrentChildIndex == match);
        // The first frame spawns one paper at each spawn point, x = -1 and 1.
        Assert.Equal(new[] { -1f, 1f }, Papers().Select(p => p.transform.position.x));
        Player.Run(2);
        Assert.Equal(4, Papers().Length);
        // After 2 s there are four papers: the first two have moved outward to about -3 and 3, and
        // new ones sit at the spawn points. Rounding hides the drift within a frame.
        Assert.Equal(new[] { -3f, 3, -1, 1 }, Papers().Select(p => System.MathF.Round(p.transform.position.x)));
        var wrong = Paper(false);
        // The same wrong paper clicked twice must cost only one life.
        Build.Click(wrong);
        Build.Click(wrong);
        Assert.Equal(2, Build.Shown(game.lifeHUD));

        for (int score = 1; score <= 3; score++)
        {
            Assert.Null(MainGameInfo.outcome);
            // Waits at most 500 frames (10 s) for a paper of the monitor colour to appear.
            for (int frame = 0; frame < 500 && Paper(true) == null; frame++)
                Player.Step();
            var good = Paper(true);
            Build.Click(good);
            Assert.Equal(score, game.score);
            Player.Run(0.7f);
            // 0.7 s after a good click the paper has flown to the dryer's x and is still between y
            // = -5 and the dryer. 0.5 s later it has been destroyed.
            Assert.Equal(dryer.position.x, good.transform.position.x);
            Assert.InRange(good.transform.position.y, -5, dryer.position.y);
            Player.Run(0.5f);
            Assert.True(good == null);
        }
        // ScoreToWin is 3, so the third good paper ends the game with GOOD.
        Assert.Equal(MainGameInfo.OutcomeType.GOOD, MainGameInfo.outcome);
    }
}
