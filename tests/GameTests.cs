/*
 * Each test plays the scene that the start builds, driving frames, presses, touches and button
 * calls and then checking what the game shows. The constructor reloads the scene through
 * GameScene.Load, which first unloads the previous one, then runs one frame and looks up the
 * game's parts. All tests share static state: EngineHost's lists and frameTime, Time, Input,
 * Application.isEditor, EventSystem.current and the instance fields. That is why the assembly
 * turns test parallelization off, and why a test that changes a static puts it back. Time.time is
 * never reset by a load, so it keeps growing from one test to the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the scene that the start runs and plays it as a user would: frames, presses, clicks.
public class GameTests
{
    readonly UIController ui;
    readonly GameManager game;
    readonly Demo demo;
    readonly AdsManager ads;
    readonly GameObject player;
    readonly Pooler pooler;

    /// <summary>
    /// The one frame sends every active behaviour its Start and first Update before any test acts.
    /// FindObjectOfType and FindGameObjectWithTag see only active objects, so these lookups must
    /// come while the player is still shown.
    /// </summary>
    public GameTests()
    {
        GameScene.Load();
        EngineHost.Frame();
        ui = Object.FindObjectOfType<UIController>();
        game = Object.FindObjectOfType<GameManager>();
        demo = Object.FindObjectOfType<Demo>();
        (ads, pooler) = (AdsManager.instance, Pooler.instance);
        player = GameObject.FindGameObjectWithTag("Player");
    }

    /// <summary>
    /// Takes the active children of the pooler whose names begin with the given text. Instances
    /// carry their prefab's name plus "(Clone)", so a prefix matches them, and an empty prefix
    /// matches every active one.
    /// </summary>
    GameObject[] Pooled(string name) => Enumerable.Range(0, pooler.transform.childCount)
        .Select(i => pooler.transform.GetChild(i).gameObject).Where(o => o.activeSelf && o.name.StartsWith(name)).ToArray();

    /// <summary>
    /// The change is a down or up edge for exactly one frame, because Frame ends by copying
    /// mouseHeld into the previous state.
    /// </summary>
    static void Press(bool held)
    {
        Input.mouseHeld = held;
        EngineHost.Frame();
    }

    /// <summary>
    /// The touch exists for this one frame only and is cleared afterwards, so it reads as a single
    /// began or ended event.
    /// </summary>
    static void Touch(TouchPhase phase)
    {
        Input.touches = new[] { new Touch { phase = phase } };
        EngineHost.Frame();
        Input.touches = new Touch[0];
    }

    // Crashes the first shape, spawned 2 s after Play, into the player.
    void Crash()
    {
        ui.Play();
        EngineHost.Run(2.1f);
        // At 60 frames a second, 2.1 s is 126 frames, which is enough for exactly one square.
        // Putting it on the player means the next frame's contact check finds the pair and sends
        // OnCollisionEnter2D to both objects.
        Assert.Single(Pooled("Square")).transform.position = player.transform.position;
        EngineHost.Frame();
    }

    [Fact]
    public void PlayScoresAPointPerArrival()
    {
        ui.Play();
        Assert.Equal(("0", true, game.Position1.position), (ui.ScoreText.text, game.BGMusic.activeSelf, player.transform.position));
        // 1.9 s is 114 frames; by then one arrival has scored, the collect sound is set and the
        // flipper is flipped.
        EngineHost.Run(1.9f);
        Assert.Equal(("1", "Collected", true), (ui.ScoreText.text, game.GetComponent<AudioSource>().clip.name, game.Flipper.flipY));
        Assert.Equal(0, game.Position2.localScale.x, 0.001);
        Assert.Equal(0.6, game.Position1.localScale.x, 0.001);
        EngineHost.Run(1.25f);
        Assert.Equal((2, false), (ui.Score, game.Flipper.flipY));
    }

    [Fact]
    public void HoldSlowsAndGrowsThePlayerAndReleaseShrinksIt()
    {
        ui.Play();
        Press(true);
        float y = player.transform.position.y;
        EngineHost.Run(1);
        Assert.Equal(1.2, player.transform.localScale.x, 0.001);
        // The markers are 4 units apart: 0.3 of a trip a second.
        Assert.Equal(1.2, player.transform.position.y - y, 0.05);
        Press(false);
        y = player.transform.position.y;
        // Above 100 frames a second a 0.01 s step spans several frames; the speed stays the same.
        EngineHost.frameTime = 1f / 200;
        // At 1/200 s a frame, 0.5 s rounds to 100 frames. frameTime is put back at once because it
        // is static and the next test would inherit it.
        EngineHost.Run(0.5f);
        EngineHost.frameTime = 1f / 60;
        Assert.Equal(0.8, player.transform.localScale.x, 0.001);
        Assert.Equal(1.6, player.transform.position.y - y, 0.05);
    }

    [Fact]
    public void AShapeComesInFromTheRightAndLeavesByTheLeftWithItsDeathEffect()
    {
        ui.Play();
        // With the player inactive, its collider is left out of Frame's contact check, so the
        // shape can cross the whole screen without a crash.
        player.SetActive(false);
        EngineHost.Run(2.05f);
        var square = Assert.Single(Pooled("Square")).transform;
        Assert.InRange(square.position.x, SetBorder.MaxPos.x, SetBorder.MaxPos.x + .9f);
        Assert.InRange(square.position.y, -2, 2);
        Assert.Equal(new Color(1, 0.5f, 0), square.GetComponent<SpriteRenderer>().color);
        Assert.Equal(new Color(1, 0.5f, 0, 0.2f), square.GetChild(0).GetComponent<SpriteRenderer>().color);
        Assert.True(square.GetChild(0).localScale.x > 0);
        // The wait is 2 × MaxPos.x + 2 units, about 19.78, divided by ObjectSpeed, plus 0.2 s of
        // margin.
        EngineHost.Run((SetBorder.MaxPos.x * 2 + 2) / GameManager.ObjectSpeed + 0.2f);
        Assert.False(square.gameObject.activeSelf);
        var death = Assert.Single(Pooled("RedDeath")).transform.position;
        Assert.InRange(death.x, -SetBorder.MaxPos.x + 0.9f, -SetBorder.MaxPos.x + 1);
        Assert.Equal(square.position.y, death.y);
    }

    [Fact]
    public void AShapeTouchingThePlayerEndsTheGameAndReportsTheScore()
    {
        Crash();
        Assert.Equal((GameState.Inactive, false, false), (ui.CurrentState, player.activeSelf, game.BGMusic.activeSelf));
        Assert.Single(Pooled("RedDeath"));
        Assert.Equal(player.transform.position, Assert.Single(Pooled("GreenDeath")).transform.position);
        // Right after the crash, the score of 1 is both the leaderboard's best and the logged
        // score, and no interstitial has shown yet; one follows within the next 1.05 s.
        Assert.Equal((1, 1, 0), (ads.Leaderboard.BestScore, ads.LoggedScore.Value, ads.InterstitialsShown));
        EngineHost.Run(1.05f);
        Assert.Equal(1, ads.InterstitialsShown);
        Assert.Equal(0, game.Position1.localScale.x + game.Position2.localScale.x, 0.001);
        EngineHost.Run(5);
        // Five more seconds bring no square, so spawning stops with the game.
        Assert.Empty(Pooled("Square"));
    }

    [Fact]
    public void ContinueResumesWithTheScoreKeptAndOneSpawnChain()
    {
        Crash();
        game.ContinueGame();
        // A second click must not start a second spawn chain.
        game.ContinueGame();
        Assert.Equal((GameState.Playing, "1", true), (ui.CurrentState, ui.ScoreText.text, player.activeSelf));
        Assert.Equal(game.Position1.position, player.transform.position);
        // After Continue no pooled instance is active, including the crashed square and the death
        // effects.
        Assert.Empty(Pooled(""));
        EngineHost.Run(2.1f);
        Assert.Single(Pooled("Square"));
    }

    [Fact]
    public void PoolerSpawnsThroughEachOverloadReusingAFreeInstanceAndGrowing()
    {
        var at = new Vector3(1, 2);
        var turned = new Quaternion { z = 1 };
        pooler.SpawnObject("GreenDeath");
        var first = pooler.LastPooledObj;
        pooler.SpawnObject("GreenDeath", at);
        // Spawning while the first instance is still active makes a new one; once the first is
        // inactive, the next spawn takes it again.
        Assert.NotSame(first, pooler.LastPooledObj);
        Assert.Equal((true, at), (first.activeSelf, pooler.LastPooledObj.transform.position));
        first.SetActive(false);
        pooler.SpawnObject("GreenDeath", at, Vector3.one * 2);
        Assert.Same(first, pooler.LastPooledObj);
        Assert.Equal((at, Vector3.one * 2), (first.transform.position, first.transform.localScale));
        pooler.SpawnObject("RedDeath", at, turned);
        Assert.Equal((at, turned), (pooler.LastPooledObj.transform.position, pooler.LastPooledObj.transform.rotation));
        pooler.SpawnObject("BlueDeath", at, turned, Vector3.one * 3);
        var last = pooler.LastPooledObj.transform;
        Assert.Equal((at, turned, Vector3.one * 3), (last.position, last.rotation, last.localScale));
    }

    [Fact]
    public void PoolerVanishesAndClearsByNameOrAllAndSpawnsNothingForAnUnknownName()
    {
        pooler.SpawnObject("RedDeath");
        var red = pooler.LastPooledObj;
        pooler.SpawnObject("BlueDeath");
        var blue = pooler.LastPooledObj;
        pooler.VanishObjects("RedDeath");
        Assert.Equal((false, true), (red.activeSelf, blue.activeSelf));
        pooler.VanishObjects();
        Assert.False(blue.activeSelf);
        pooler.Clear("RedDeath");
        pooler.SpawnObject("RedDeath");
        Assert.NotSame(red, pooler.LastPooledObj);
        pooler.SpawnObject("BlueDeath");
        Assert.Same(blue, pooler.LastPooledObj);
        pooler.VanishObjects();
        pooler.Clear();
        pooler.SpawnObject("BlueDeath");
        Assert.NotSame(blue, pooler.LastPooledObj);

        // The stub's Debug writes to Console, so its output is caught in a StringWriter. Console
        // is restored before any assert, so a failure cannot leave it redirected.
        var (last, console, log) = (pooler.LastPooledObj, Console.Out, new StringWriter());
        Console.SetOut(log);
        pooler.SpawnObject("Circle", Vector3.zero);
        Console.SetOut(console);
        Assert.Contains("No Object With That Name", log.ToString());
        Assert.Same(last, pooler.LastPooledObj);
        Assert.Single(Pooled(""));
    }

    [Fact]
    public void BordersFitTheScreenEdgesAndTakeAColour()
    {
        var max = SetBorder.MaxPos;
        // 5 is the camera's orthographicSize and 16/9 is the stub screen's 1920 by 1080, so the
        // edges lie at ±8.89 across and ±5 up.
        Assert.Equal((5 * 16 / 9f, 5f, 0f), (max.x, max.y, max.z));
        // The children come in the order GameScene added them: Top, Bottom, Left, Right.
        var bars = Enumerable.Range(0, 4).Select(SetBorder.inst.transform.GetChild).ToArray();
        Assert.Equal(new[] { new Vector3(0, max.y), new Vector3(0, -max.y), new Vector3(-max.x, 0), new Vector3(max.x, 0) },
            bars.Select(bar => bar.position));
        Assert.Equal((new Vector3(max.x * 2, 0.2f, 1), new Vector3(0.2f, max.y * 2, 1)), (bars[1].localScale, bars[2].localScale));
        SetBorder.inst.SetBorderColor(Color.green);
        Assert.All(bars, bar => Assert.Equal(Color.green, bar.GetComponent<SpriteRenderer>().color));
    }

    [Fact]
    public void DemoAdButtonsShowAndHideAds()
    {
        demo.showbanner();
        Assert.True(ads.BannerShown);
        demo.hidebanner();
        demo.showinter();
        demo.showreward();
        Assert.Equal((false, 1, 1), (ads.BannerShown, ads.InterstitialsShown, ads.RewardedVideosShown));
    }

    [Fact]
    public void DemoSubmitsTheLabelsIntegerAndShowsTheLeaderboard()
    {
        // The label is blank before the first game.
        Assert.Throws<FormatException>(() => demo.submitscore(ui.ScoreText));
        ui.ScoreText.text = "7";
        demo.submitscore(ui.ScoreText);
        demo.showleaderboard();
        Assert.Equal((7, true), (ads.Leaderboard.BestScore, ads.LeaderboardShown));
    }

    [Fact]
    public void AnalyticsLogsTheStartScoreAndDemosScreensAndScores()
    {
        // The 0 is logged during the load and the constructor's frame, before any test step.
        Assert.Equal(0, ads.LoggedScore);
        demo.LOgScreen("Menu");
        demo.logscore(5);
        Assert.Equal(("Menu", 5), (ads.LoggedScreen, ads.LoggedScore.Value));
    }

    [Fact]
    public void SpawnMixFollowsTheScoreAndTheDelayStopsFallingAtAboutOneSecond()
    {
        ui.Play();
        var flags = BindingFlags.NonPublic | BindingFlags.Instance;
        string[] Spawned(int score)
        {
            ui.Score = score;
            // The private SpawnObject is called 40 times through reflection, and the names of the
            // instances it spawns are kept without repeats.
            return Enumerable.Range(0, 40).Select(_ =>
            {
                typeof(GameManager).GetMethod("SpawnObject", flags).Invoke(game, null);
                return pooler.LastPooledObj.name;
            }).Distinct().ToArray();
        }
        Assert.Equal(new[] { "Square(Clone)" }, Spawned(9));
        Assert.DoesNotContain("Square(Clone)", Spawned(40));
        Assert.InRange((float)typeof(GameManager).GetField("SpawnAfter", flags).GetValue(game), 0.85f, 1f);
    }

    [Fact]
    public void APressOverUIIsIgnoredAndADeviceReadsTheFirstTouch()
    {
        ui.Play();
        // With the pointer over UI, a full second of holding leaves the scale at 1.
        EventSystem.current.pointerOverUI = true;
        Press(true);
        EngineHost.Run(1);
        Assert.Equal(1, player.transform.localScale.x);
        Press(false);
        EventSystem.current.pointerOverUI = false;
        // Off the editor the game reads touches instead of the mouse. isEditor is static, so
        // finally restores it even when an assert fails.
        Application.isEditor = false;
        try
        {
            Touch(TouchPhase.Began);
            EngineHost.Run(1);
            Assert.Equal(1.2, player.transform.localScale.x, 0.001);
            Touch(TouchPhase.Ended);
            EngineHost.Run(0.5f);
            Assert.Equal(0.8, player.transform.localScale.x, 0.001);
        }
        finally
        {
            Application.isEditor = true;
        }
    }

    [Fact]
    public void EndGameNowRaisesNothingWhenNoGameIsPlaying()
    {
        // EndGameNow returns early outside Playing, so the end of a game never runs: the player
        // stays shown and no interstitial follows.
        ui.EndGameNow();
        EngineHost.Run(1.1f);
        Assert.Equal((true, 0), (player.activeSelf, ads.InterstitialsShown));
    }
}
