// The start: plays the BakeOff game headless, doing the host's part only. It builds the objects a
// BakeOff scene holds, as the scene file would, then clicks as a child would: a restart button
// brings a paddle, and a loaf that looks baked is clicked so it flies into a box.
using System;
using EduUtils;
using EduUtils.GameUtil;
using EduUtils.Visual;
using Headless;
using UnityEngine;

static class Program
{
    static GameObject root;

    /// <summary>
    /// Objects made with a null parent go under root, so they stay inactive together with it until
    /// the whole scene is built.
    /// </summary>
    static GameObject Make(string name, GameObject parent, float x, float y, bool collider = false)
    {
        var go = new GameObject(name);
        go.transform.parent = (parent ?? root).transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        if (collider)
            go.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        return go;
    }

    /// <summary>
    /// 500 samples at 1000 Hz give a silent half-second mono clip.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 500, 1, 1000, false);

    static void Main()
    {
        Player.NewScene();
        // A fixed seed makes Random give the same draws on every run.
        UnityEngine.Random.InitState(7);
        root = new GameObject("BakeOff scene");
        // Kept inactive until every field below is set, so the scripts under it do not start with
        // empty references.
        root.SetActive(false);

        var game = Make("game", null, 0, 0).AddComponent<BakeOff>();
        game.goodFX = Clip("good");
        game.badFX = Clip("bad");
        game.clickFX = Clip("click");
        var lives = Make("lives", null, 0, 8);
        for (int i = 0; i < 3; i++)
            Make("life" + i, lives, i, 0);
        game.lifeHUD = lives.AddComponent<LifeHUD>();

        game.paddels = new BreadPaddle[2];
        game.restartButtons = new GameObject[2];
        for (int p = 0; p < 2; p++)
        {
            // p = 0 gives x = -3 and p = 1 gives x = 3, one column per player.
            float x = p * 6 - 3;
            var restart = Make("restart" + p, null, x, -4, true);
            var paddleObject = Make("paddle" + p, null, x, 0, true);
            var bread = Make("bread", paddleObject, 0, 0);
            for (int look = 0; look < 5; look++)
                Make("look" + look, bread, 0, 0);
            var paddle = paddleObject.AddComponent<BreadPaddle>();
            paddle.restartButton = restart;
            paddle.highlight = Make("highlight", paddleObject, 0, 0);
            paddle.yellowBar = Make("bar", paddleObject, 0, -1.5f).transform;
            paddle.bread = bread.AddComponent<ObjectSequence>();
            paddle.breadBakeTime = new NumberRange { min = 2, max = 3 };
            game.paddels[p] = paddle;
            game.restartButtons[p] = restart;
        }

        game.boxes = new GameObject[2];
        for (int b = 0; b < 2; b++)
        {
            var box = Make("box" + b, null, b * 6 - 3, 5, true);
            for (int slot = 0; slot < 6; slot++)
                Make("bread" + slot, box, slot * 0.3f - 0.75f, 0).SetActive(false);
            game.boxes[b] = box;
        }
        game.trash = Make("trash", null, 0, -7, true);

        root.SetActive(true);

        // Plays for at most five minutes of game time.
        for (int frame = 0; frame < 15000 && MainGameInfo.outcome == null; frame++)
        {
            for (int p = 0; p < 2; p++)
            {
                GameObject restart = game.restartButtons[p];
                BreadPaddle paddle = game.paddels[p];
                // A restart button shown while its paddle is hidden is what the child presses.
                if (restart.activeSelf && !paddle.gameObject.activeSelf)
                {
                    Console.WriteLine("Child presses restart button " + p);
                    Player.Click(restart.transform.position.x, restart.transform.position.y);
                }
                else if (paddle.gameObject.activeSelf && !restart.activeSelf && paddle.bread.CurrentChildIndex == 2)
                {
                    Console.WriteLine("Child clicks the baked loaf on paddle " + p);
                    Player.Click(paddle.transform.position.x, paddle.transform.position.y);
                }
            }
            // Both players' clicks are given before the frame is stepped.
            Player.Step();
        }

        // Prints none when the frame limit runs out before BakeOff sets an outcome.
        Console.WriteLine("Outcome reported by BakeOff: " + (MainGameInfo.outcome?.ToString() ?? "none"));
    }
}
