/*
 * Static wrapper around the Google Mobile Ads banner, interstitial and rewarded video, so other
 * scripts can call it without holding an instance. The banner and interstitial objects are created
 * when the type initializes and are shared by every caller, while the rewarded video uses the SDK
 * singleton. A placed instance is still needed so that Start attaches the rewarded-video event
 * handlers. Of those handlers, only the failed-to-load one does any work: it queues an
 * interstitial instead.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AdManager : MonoBehaviour
{
    static string BannerID = "YOUR_BANNER_AD_UNIT_ID";
    static string InterstitialID = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    static string RewardedVideoID = "YOUR_REWARDED_AD_UNIT_ID";
    /// <summary>
    /// Replaced in HideBannerAdBottom after it is destroyed, so ShowBannerAdBottom always works on
    /// a view that has not been destroyed.
    /// </summary>
    static BannerView bannerview = new BannerView(BannerID, AdSize.Banner, AdPosition.Bottom);
    static InterstitialAd interstitialAd = new InterstitialAd(InterstitialID);

    void Start()
    {
        // Removing each handler before adding it keeps this instance from holding duplicate
        // subscriptions on the shared SDK singleton.
        RewardBasedVideoAd.Instance.OnAdLoaded -= HandleRewardBasedVideoLoaded;
        RewardBasedVideoAd.Instance.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
        RewardBasedVideoAd.Instance.OnAdOpening -= HandleRewardBasedVideoOpened;
        RewardBasedVideoAd.Instance.OnAdStarted -= HandleRewardBasedVideoStarted;
        RewardBasedVideoAd.Instance.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        RewardBasedVideoAd.Instance.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;

        RewardBasedVideoAd.Instance.OnAdLoaded += HandleRewardBasedVideoLoaded;
        RewardBasedVideoAd.Instance.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        RewardBasedVideoAd.Instance.OnAdOpening += HandleRewardBasedVideoOpened;
        RewardBasedVideoAd.Instance.OnAdStarted += HandleRewardBasedVideoStarted;
        RewardBasedVideoAd.Instance.OnAdRewarded += HandleRewardBasedVideoRewarded;
        RewardBasedVideoAd.Instance.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }

    public static void initAdmob ()
    {
    }
    
    private static AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder().Build();
    }

    public static void ShowBannerAdBottom()
    {
        // Each show requests a fresh ad before displaying the banner.
        bannerview.LoadAd(CreateAdRequest());
        bannerview.Show();
    }

    public static void HideBannerAdBottom()
    {
        bannerview.Hide();
        bannerview.Destroy();
        bannerview = new BannerView(BannerID, AdSize.Banner, AdPosition.Bottom);
    }
    
    /// <summary>
    /// Does nothing if no interstitial has loaded yet; it has to be loaded beforehand with
    /// LoadInterstitial.
    /// </summary>
    public static void ShowIntersttatialAd()
    {
        if (interstitialAd.IsLoaded())
        {
            interstitialAd.Show();
        }
    }

    public static void LoadInterstitial()
    {
        // Skips the request when an ad is already waiting, so repeated calls don't reload it.
        if (!interstitialAd.IsLoaded())
        {
            interstitialAd.LoadAd(CreateAdRequest());
        }
    }

    public static void LoadRewardedVideo()
    {
        RewardBasedVideoAd.Instance.LoadAd(CreateAdRequest(), RewardedVideoID);
    }

    public static bool IsRewardedVideoReady()
    {
        return RewardBasedVideoAd.Instance.IsLoaded();
    }

    public static void ShowRewardedVideo()
    {
        RewardBasedVideoAd.Instance.Show();
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
    }

    /// <summary>
    /// When a rewarded video fails to load, an interstitial is loaded instead if none is waiting.
    /// </summary>
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        if (!interstitialAd.IsLoaded())
        {
            interstitialAd.LoadAd(CreateAdRequest());
        }
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
    }
}
