using UnityEngine.UI;
using UnityEngine;
public class Demo : MonoBehaviour {

    //This Show and Hide Banner Ads
    public void showbanner()
    {
        AdsManager.instance.RequestBanner();
    }
    public void hidebanner()
    {
        AdsManager.instance.HideBanner();
    }
    //This Show InterstitialAds
    public void showinter()
    {
        AdsManager.instance.ShowInterstitial();
    }

    //This Show RewardBased Videos
    public void showreward()
    {
        AdsManager.instance.ShowRewardBasedVideo();
    }

    //This Show Leaderboard
    public void showleaderboard()
    {
        AdsManager.instance.ShowLeaderboard();
    }

    //This Report Score To your GooglePlay Leaderboard
    public void submitscore(Text score)
    {
        // Throws a FormatException if the label text is not a plain integer.
        AdsManager.instance.ReportScore(int.Parse(score.text));
    }

    // This Log Current Screen To Firebase Analytics Screens
    public void LOgScreen(string screen)
    {
        AdsManager.instance.AnalyticsScreen(screen);
    }
    // This Log Current Score To Firebase Analytics Events
    public void logscore (int score)
    {
        AdsManager.instance.AnalyticsScore(score);
    }

}
