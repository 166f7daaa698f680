/*
 * Exercises chapter buttons, a chapter indicator, a moving obstacle, a pointer follower, a
 * follower camera and a delayed tween start, each in its own headless scene. Every test builds
 * objects with Build helpers and starts the scene with Build.Play. It then drives time and the
 * pointer through Player and asserts on transforms, active flags and shared static state such as
 * ActionList, MovieConfig and the navigation event instance. Static state is assigned before
 * Build.Play in the tests that depend on it.
 */
using System.Collections.Generic;
using System.Linq;
using EduUtils.Interface;
using EduUtils.Interface.CapitolInterface;
using EduUtils.Interface.Events;
using EduUtils.Interface.InterfacePlayList;
using EduUtils.Interface.Video;
using Headless;
using UnityEngine;
using Xunit;

public class PartsTests
{
    [Fact]
    public void ChapterButtonsOfferTheBuyBoxOrOpenTheChapterOrTheIntroMovie()
    {
        Build.Scene();
        var buyBox = Build.Go("buyBox");
        buyBox.SetActive(false);
        Build.Go("interface").AddComponent<MainInterface>().buyBox = buyBox;
        var locked = Build.Button("cap2", x: -5, y: 5);
        Build.Go("cap2", locked);
        locked.AddComponent<EmeseButton>();
        var cap1 = Build.Button("cap1", y: 5);
        var hover = Build.Go("hover", cap1);
        hover.SetActive(false);
        cap1.AddComponent<EmeseButton>().overGameObjects = new[] { hover };
        var intro = Build.Button("intro", x: 5, y: 5);
        intro.AddComponent<EmeseButton>().overGameObjects = new GameObject[0];
        ActionList.chapters = new List<Chapter> { new Chapter { currentActionIndex = 4 }, new Chapter { currentActionIndex = 4 } };
        ActionList.currentChapterIndex = 1;
        MovieConfig.current = null;
        var sent = new List<NavigationEventParams>();
        NavigationEventSystem.NavigationDelegate onStart = sent.Add;
        NavigationEventSystem.getInstance().NavigationStart += onStart;
        Build.Play();

        Assert.NotNull(locked.transform.Find("cap2").GetComponent<_2dxFX_GrayScale>());
        Build.Click(locked);
        Assert.True(buyBox.activeSelf);
        // An empty list shows that clicking a locked chapter opens the buy box without starting
        // any navigation.
        Assert.Empty(sent);

        // The pointer at (0, 5) lies over cap1, which is built at y 5, so its hover object shows;
        // moving the pointer to the origin hides it again.
        Player.Pointer(0, 5);
        Player.Step();
        Assert.True(hover.activeSelf);
        Player.Pointer(0, 0);
        Player.Step();
        Assert.False(hover.activeSelf);

        Build.Click(cap1);
        Assert.Equal(0, ActionList.currentChapterIndex);
        Assert.Equal(new[] { 0, 4 }, ActionList.chapters.Select(c => c.currentActionIndex));
        Assert.Equal(NavigationEventParams.EventType.START, Assert.Single(sent).eventType);
        Assert.Equal(NavigationEventParams.NavigationTargetType.CAPITOL, sent[0].targetType);

        Build.Click(intro);
        // Removed before the asserts, so a failing assert leaves no handler on the shared
        // instance.
        NavigationEventSystem.getInstance().NavigationStart -= onStart;
        Assert.Equal("intro.mp4", MovieConfig.current.file);
        Assert.Equal(MovieConfig.MovieType.NORMAL, MovieConfig.current.movieType);
        Assert.Equal(NavigationEventParams.NavigationTargetType.MOVIE, sent[1].targetType);
        // A count of two means the intro click added exactly one event after the chapter click.
        Assert.Equal(2, sent.Count);
    }

    [Fact]
    public void ChapterIndicatorShowsTheGameSignOnlyForGames()
    {
        Build.Scene();
        // Order matters: index 0 is the non-game sign and index 1 is the game sign, matching the
        // expected flag arrays below.
        var signs = new[] { Build.Go("other"), Build.Go("game") };
        var qualefen = Build.Go("indicator").AddComponent<Qualefen2Indicator>();
        qualefen.indicators = signs;
        Build.Play();
        Indicator indicator = qualefen;

        indicator.UpdateIndicator(new Element { type = CapElementType.GAME });
        Assert.Equal(new[] { false, true }, signs.Select(g => g.activeSelf));
        indicator.UpdateIndicator(new Element { type = CapElementType.TASK });
        Assert.Equal(new[] { true, false }, signs.Select(g => g.activeSelf));
    }

    [Fact]
    public void MovingObstacleFliesToItsChildAndBackFlippingAtEachEnd()
    {
        Build.Scene();
        var bird = Build.Go("bird", x: 2, y: 3);
        // The child sits 11 to the right of the bird, so the far end is x 13. Halfway, at x 7.5,
        // is reached after 2.5 s, which gives a speed of 2.2 units per second.
        Build.Go("end", bird, 11);
        bird.AddComponent<BirdMovingObsatcle>();
        Build.Play();

        Player.Run(2.5f);
        Assert.Equal(7.5, bird.transform.position.x, 3);
        Assert.Equal(1, bird.transform.localScale.x);
        Player.Run(2.5f);
        Assert.Equal(13, bird.transform.position.x, 3);
        // The scale flips to -1 on reaching the end, and it is back to 1 once the bird has
        // returned to its start after another 5 s.
        Assert.Equal(-1, bird.transform.localScale.x);
        Player.Run(5);
        Assert.Equal(new Vector3(2, 3, 0), bird.transform.position);
        Assert.Equal(1, bird.transform.localScale.x);
    }

    [Fact]
    public void PointerFollowerStaysOnThePointerAtDepthZero()
    {
        Build.Scene();
        var dog = Build.Go("dog");
        // Starting at z 5 shows that the follower is forced to depth 0 and not just moved in x and
        // y.
        dog.transform.position = new Vector3(1, 1, 5);
        dog.AddComponent<Dog>();
        Build.Play();

        Player.Pointer(3, -4);
        Player.Step();
        Assert.Equal(new Vector3(3, -4, 0), dog.transform.position);
        Player.Pointer(-6, 2);
        Player.Step();
        Assert.Equal(new Vector3(-6, 2, 0), dog.transform.position);
    }

    [Fact]
    public void FollowerCameraKeepsItsOffsetWithHeightClamped()
    {
        Build.Scene();
        var target = Build.Go("target");
        var follower = Build.Go("camera", x: 1, y: 2).AddComponent<FollowerCam>();
        follower.target = target.transform;
        follower.maxY = 5;
        Build.Play();
        // With the target at the origin, the camera keeps its own (1, 2) as the offset and sits at
        // z -10.
        Assert.Equal(new Vector3(1, 2, -10), follower.transform.position);

        target.transform.position = new Vector3(10, 2, 0);
        Player.Step();
        Assert.Equal(new Vector3(11, 4, -10), follower.transform.position);
        target.transform.position = new Vector3(0, 9, 0);
        Player.Step();
        // A target y of 9 plus the offset of 2 gives 11, which is clamped down to maxY 5.
        Assert.Equal(new Vector3(1, 5, -10), follower.transform.position);
        target.transform.position = new Vector3(0, -7, 0);
        Player.Step();
        // A target y of -7 plus 2 gives -5, which ends at 0, so height is also held at or above 0.
        Assert.Equal(new Vector3(1, 0, -10), follower.transform.position);
    }

    [Fact]
    public void DelayedTweenStartHoldsTheTweenForItsDelay()
    {
        Build.Scene();
        var cloud = Build.Go("cloud");
        cloud.AddComponent<SceneTween>().moveTo = new Vector3(10, 0, 0);
        var start = cloud.AddComponent<RandomDOTweenStart>();
        Build.Play();
        Assert.InRange(start.delay, 0.1f, 1);

        start.doDelay();
        float held = cloud.transform.position.x;
        // Stopping 0.02 s before the delay ends must leave x unchanged; 0.06 s more must have
        // moved it, and a further second must have reached the moveTo x of 10.
        Player.Run(start.delay - 0.02f);
        Assert.Equal(held, cloud.transform.position.x);
        Player.Run(0.06f);
        Assert.True(cloud.transform.position.x > held);
        Player.Run(1);
        Assert.Equal(10, cloud.transform.position.x);
    }
}
