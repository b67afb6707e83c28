// Stand-in for the Google Mobile Ads SDK: only the members that AdInitializer and AdManager call.
// Loads succeed at once (a rewarded load fails while NoFill is set, a destroyed banner loads no
// more), a show uses the ad up, and each show is logged with Debug.Log.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdSize { Banner }

    public enum AdPosition { Bottom }

    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("Ads initialised: " + appId);
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class BannerView
    {
        readonly string id;
        bool loaded, destroyed;

        public BannerView(string adUnitId, AdSize size, AdPosition position) => id = adUnitId;

        public void LoadAd(AdRequest request) => loaded = !destroyed;

        public void Show() => Debug.Log(loaded ? "Banner shown: " + id : "No banner loaded");

        public void Hide() => Debug.Log("Banner hidden: " + id);

        public void Destroy() => (loaded, destroyed) = (false, true);
    }

    public class InterstitialAd
    {
        readonly string id;
        bool loaded;

        public InterstitialAd(string adUnitId) => id = adUnitId;

        public void LoadAd(AdRequest request) => loaded = true;

        public bool IsLoaded() => loaded;

        public void Show()
        {
            Debug.Log("Interstitial shown: " + id);
            loaded = false;
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public bool NoFill;
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = !NoFill;
            if (loaded)
            {
                // Load events fire synchronously inside LoadAd in this stub; the SDK raises them
                // later, once the load request ends.
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
            }
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            Debug.Log("Rewarded video shown");
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward here is fixed and sent at once during Show, unlike the SDK, which sends
            // the ad unit's configured reward after the video is watched.
            OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
        }
    }
}
