// Stand-in for the ads asset's AdsManager: no ad network, Google Play or Firebase SDK and no network.
// Each call prints one line of what it did and keeps that state where a caller can check it.
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;
    public bool BannerShown, LeaderboardShown;
    public int InterstitialsShown, RewardedVideosShown;
    public string LoggedScreen;
    public int? LoggedScore;
    public readonly Leaderboard Leaderboard = new Leaderboard();

    void Awake()
    {
        instance = this;
    }
    public void RequestBanner()
    {
        BannerShown = true;
        Say("banner shown");
    }
    public void HideBanner()
    {
        BannerShown = false;
        Say("banner hidden");
    }
    public void ShowInterstitial()
    {
        InterstitialsShown++;
        Say("interstitial shown");
    }
    public void ShowRewardBasedVideo()
    {
        RewardedVideosShown++;
        Say("rewarded video shown");
    }
    public void ShowLeaderboard()
    {
        LeaderboardShown = true;
        Say("leaderboard shown, best score " + Leaderboard.BestScore);
    }
    public void ReportScore(int score)
    {
        Leaderboard.Report(score);
        Say("leaderboard: score " + score + " reported");
    }
    public void AnalyticsScreen(string screen)
    {
        LoggedScreen = screen;
        Say("analytics: screen " + screen + " logged");
    }
    public void AnalyticsScore(int score)
    {
        LoggedScore = score;
        Say("analytics: score " + score + " logged");
    }
    static void Say(string line)
    {
        Debug.Log("[ads] " + line);
    }
}

/// <summary>The leaderboard that the AdsManager stand-in keeps: the best score reported.</summary>
public class Leaderboard
{
    public int BestScore;

    public void Report(int score)
    {
        if (score > BestScore) BestScore = score;
    }
}
