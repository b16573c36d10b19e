// Stand-in for the Google Mobile Ads SDK (ads): a rewarded video that loads at once and, when shown, rewards and closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        private bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Debug.Log("[Ads] rewarded video loaded for " + adUnitId);
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>Watched to the end: rewards, then closes; the next show needs another LoadAd.</summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Debug.Log("[Ads] rewarded video shown");
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Reward : EventArgs
    {
    }

    public class AdRequest
    {
        private AdRequest() { }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    /// <summary>Named by the ad loader interface in src/GoogleMobileAds; no ad fails here.</summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    /// <summary>Named by the ad loader interface in src/GoogleMobileAds; no native ad is served.</summary>
    public class CustomNativeEventArgs : EventArgs
    {
    }
}
