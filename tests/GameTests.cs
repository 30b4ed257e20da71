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

    public GameTests()
    {
        GameScene.Load();
        ui = Object.FindObjectOfType<UIController>();
        game = Object.FindObjectOfType<GameManager>();
        demo = Object.FindObjectOfType<Demo>();
        ads = AdsManager.instance;
        player = GameObject.FindGameObjectWithTag("Player");
        EngineHost.Frame();
    }

    static GameObject[] Pooled(string name)
    {
        var pool = Pooler.instance.transform;
        return Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).gameObject)
            .Where(o => o.activeSelf && o.name.StartsWith(name)).ToArray();
    }

    static void Press(bool held)
    {
        Input.mouseHeld = held;
        EngineHost.Frame();
    }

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
        Assert.Single(Pooled("Square")).transform.position = player.transform.position;
        EngineHost.Frame();
    }

    [Fact]
    public void PlayScoresAPointPerArrival()
    {
        ui.Play();
        Assert.Equal("0", ui.ScoreText.text);
        Assert.True(game.BGMusic.activeSelf);
        Assert.Equal(game.Position1.position, player.transform.position);
        EngineHost.Run(1.9f);
        Assert.Equal("1", ui.ScoreText.text);
        Assert.Equal("Collected", game.GetComponent<AudioSource>().clip.name);
        Assert.Equal(0, game.Position2.localScale.x, 0.001);
        Assert.Equal(0.6, game.Position1.localScale.x, 0.001);
        Assert.True(game.Flipper.flipY);
        EngineHost.Run(1.25f);
        Assert.Equal(2, ui.Score);
        Assert.False(game.Flipper.flipY);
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
        EngineHost.Run(0.5f);
        Assert.Equal(0.8, player.transform.localScale.x, 0.001);
        Assert.Equal(1.6, player.transform.position.y - y, 0.05);
    }

    [Fact]
    public void AShapeComesInFromTheRightAndLeavesByTheLeftWithItsDeathEffect()
    {
        ui.Play();
        player.SetActive(false);
        EngineHost.Run(2.05f);
        var square = Assert.Single(Pooled("Square"));
        Assert.InRange(square.transform.position.x, SetBorder.MaxPos.x, SetBorder.MaxPos.x + .9f);
        Assert.InRange(square.transform.position.y, -2, 2);
        Assert.Equal(new Color(1, 0.5f, 0), square.GetComponent<SpriteRenderer>().color);
        var shadow = square.transform.GetChild(0);
        Assert.Equal(new Color(1, 0.5f, 0, 0.2f), shadow.GetComponent<SpriteRenderer>().color);
        Assert.True(shadow.localScale.x > 0);
        EngineHost.Run((SetBorder.MaxPos.x * 2 + 2) / GameManager.ObjectSpeed + 0.2f);
        Assert.False(square.activeSelf);
        var death = Assert.Single(Pooled("RedDeath")).transform.position;
        Assert.InRange(death.x, -SetBorder.MaxPos.x - 1 + 2 - 0.1f, -SetBorder.MaxPos.x - 1 + 2);
        Assert.Equal(square.transform.position.y, death.y);
    }

    [Fact]
    public void AShapeTouchingThePlayerEndsTheGameAndReportsTheScore()
    {
        Crash();
        Assert.Equal(GameState.Inactive, ui.CurrentState);
        Assert.Single(Pooled("RedDeath"));
        Assert.False(player.activeSelf);
        Assert.Equal(player.transform.position, Assert.Single(Pooled("GreenDeath")).transform.position);
        Assert.False(game.BGMusic.activeSelf);
        Assert.Equal(1, ads.Leaderboard.BestScore);
        Assert.Equal(1, ads.LoggedScore);
        Assert.Equal(0, ads.InterstitialsShown);
        EngineHost.Run(1.05f);
        Assert.Equal(1, ads.InterstitialsShown);
        Assert.Equal(0, game.Position1.localScale.x + game.Position2.localScale.x, 0.001);
        EngineHost.Run(5);
        Assert.Empty(Pooled("Square"));
    }

    [Fact]
    public void ContinueResumesWithTheScoreKeptAndOneSpawnChain()
    {
        Crash();
        game.ContinueGame();
        // A second click must not start a second spawn chain.
        game.ContinueGame();
        Assert.Equal(GameState.Playing, ui.CurrentState);
        Assert.Equal("1", ui.ScoreText.text);
        Assert.True(player.activeSelf);
        Assert.Equal(game.Position1.position, player.transform.position);
        Assert.Empty(Pooled(""));
        EngineHost.Run(2.1f);
        Assert.Single(Pooled("Square"));
    }

    [Fact]
    public void PoolerSpawnsThroughEachOverloadReusingAFreeInstanceAndGrowing()
    {
        var pooler = Pooler.instance;
        var at = new Vector3(1, 2);
        var turned = new Quaternion { z = 1 };
        pooler.SpawnObject("GreenDeath");
        var first = pooler.LastPooledObj;
        pooler.SpawnObject("GreenDeath", at);
        var second = pooler.LastPooledObj;
        Assert.NotSame(first, second);
        Assert.True(first.activeSelf && second.activeSelf);
        Assert.Equal(at, second.transform.position);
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
        var pooler = Pooler.instance;
        pooler.SpawnObject("RedDeath");
        var red = pooler.LastPooledObj;
        pooler.SpawnObject("BlueDeath");
        var blue = pooler.LastPooledObj;
        pooler.VanishObjects("RedDeath");
        Assert.False(red.activeSelf);
        Assert.True(blue.activeSelf);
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

        var last = pooler.LastPooledObj;
        var console = Console.Out;
        var log = new StringWriter();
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
        Assert.Equal((5 * 16 / 9f, 5f, 0f), (max.x, max.y, max.z));
        var bars = Enumerable.Range(0, 4).Select(SetBorder.inst.transform.GetChild).ToArray();
        Assert.Equal(new[] { new Vector3(0, max.y), new Vector3(0, -max.y), new Vector3(-max.x, 0), new Vector3(max.x, 0) },
            bars.Select(bar => bar.position));
        Assert.Equal(new Vector3(max.x * 2, 0.2f, 1), bars[1].localScale);
        Assert.Equal(new Vector3(0.2f, max.y * 2, 1), bars[2].localScale);
        SetBorder.inst.SetBorderColor(Color.green);
        Assert.All(bars, bar => Assert.Equal(Color.green, bar.GetComponent<SpriteRenderer>().color));
    }

    [Fact]
    public void DemoAdButtonsShowAndHideAds()
    {
        demo.showbanner();
        Assert.True(ads.BannerShown);
        demo.hidebanner();
        Assert.False(ads.BannerShown);
        demo.showinter();
        demo.showreward();
        Assert.Equal((1, 1), (ads.InterstitialsShown, ads.RewardedVideosShown));
    }

    [Fact]
    public void DemoSubmitsTheLabelsIntegerAndShowsTheLeaderboard()
    {
        // The label is blank before the first game.
        Assert.Throws<FormatException>(() => demo.submitscore(ui.ScoreText));
        ui.ScoreText.text = "7";
        demo.submitscore(ui.ScoreText);
        Assert.Equal(7, ads.Leaderboard.BestScore);
        demo.showleaderboard();
        Assert.True(ads.LeaderboardShown);
    }

    [Fact]
    public void AnalyticsLogsTheStartScoreAndDemosScreensAndScores()
    {
        Assert.Equal(0, ads.LoggedScore);
        demo.LOgScreen("Menu");
        demo.logscore(5);
        Assert.Equal(("Menu", 5), (ads.LoggedScreen, ads.LoggedScore));
    }

    [Fact]
    public void SpawnMixFollowsTheScoreAndTheDelayStopsFallingAtAboutOneSecond()
    {
        ui.Play();
        var spawn = typeof(GameManager).GetMethod("SpawnObject", BindingFlags.NonPublic | BindingFlags.Instance);
        string[] Spawned(int score)
        {
            ui.Score = score;
            return Enumerable.Range(0, 40).Select(_ =>
            {
                spawn.Invoke(game, null);
                return Pooler.instance.LastPooledObj.name;
            }).Distinct().ToArray();
        }
        Assert.Equal(new[] { "Square(Clone)" }, Spawned(9));
        Assert.DoesNotContain("Square(Clone)", Spawned(40));
        var delay = (float)typeof(GameManager).GetField("SpawnAfter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        Assert.InRange(delay, 0.85f, 1f);
    }

    [Fact]
    public void APressOverUIIsIgnoredAndADeviceReadsTheFirstTouch()
    {
        ui.Play();
        EventSystem.current.pointerOverUI = true;
        Press(true);
        EngineHost.Run(1);
        Assert.Equal(1, player.transform.localScale.x);
        Press(false);
        EventSystem.current.pointerOverUI = false;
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
        ui.EndGameNow();
        EngineHost.Run(1.1f);
        Assert.True(player.activeSelf);
        Assert.Equal(0, ads.InterstitialsShown);
    }
}
