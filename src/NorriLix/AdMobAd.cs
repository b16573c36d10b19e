/*
 * Wraps the AdMob rewarded video singleton behind IAd. The constructor subscribes to its closed
 * and rewarded events and preloads an ad. Show (async, polling once a second) and ShowCoroutine
 * (polling each frame) both clear the flags, show the loaded ad, wait until the closed handler
 * sets didShowAd, then load the next ad. The rewarded handler sets shouldReward, which Show
 * returns directly and ShowCoroutine turns into rewardStatus for ShouldReward to read. Both show
 * paths share one set of flags.
 */
using System.Collections;
using System.Threading.Tasks;
using GoogleMobileAds.Api;
using UnityEngine;

namespace NorriLix
{
    public class AdMobAd : IAd
    {
        private RewardBasedVideoAd rewardBasedVideo;

        /// <summary>
        /// Set only by the closed handler; both show methods wait on it to know the ad has
        /// finished.
        /// </summary>
        private bool didShowAd;

        /// <summary>
        /// Set by the rewarded event and cleared at the start of each show, so a reward from an
        /// earlier ad does not carry over.
        /// </summary>
        private bool shouldReward;

        /// <summary>
        /// Result of the latest ShowCoroutine run, read through ShouldReward; Show never updates
        /// it.
        /// </summary>
        private RewardStatus rewardStatus;

        public AdMobAd()
        {
            // Get singleton reward based video ad reference.
            this.rewardBasedVideo = RewardBasedVideoAd.Instance;

            // Called when the ad is closed.
            this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;

            // Called when the user should be rewarded for watching a video.
            this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;

            // Preload
            this.Cache();
        }

        public bool IsReady()
        {
            return this.rewardBasedVideo.IsLoaded();
        }

        public async Task<bool> Show()
        {
            this.didShowAd = false;
            this.shouldReward = false;

            if (this.rewardBasedVideo.IsLoaded())
            {
                this.rewardBasedVideo.Show();
            }
            else
            {
                return false;
            }

            // If the closed event never arrives, this loop and the returned task never finish.
            while (!this.didShowAd)
            {
                await Task.Delay(1000);
            }
            // Loads the next ad right after this one closes, so a later IsReady call can find one
            // loaded.
            this.Cache();
            Debug.Log($"Should reward: {this.shouldReward}");
            return this.shouldReward;
        }

        public IEnumerator ShowCoroutine()
        {
            this.didShowAd = false;
            this.shouldReward = false;
            // PENDIND lets a caller polling ShouldReward tell a coroutine still waiting apart from
            // a finished NO.
            this.rewardStatus = RewardStatus.PENDIND;

            if (this.rewardBasedVideo.IsLoaded())
            {
                this.rewardBasedVideo.Show();
            }
            else
            {
                this.rewardStatus = RewardStatus.NO;
                yield break;
            }

            while (!this.didShowAd)
            {
                // Yielding null resumes the check on the next frame.
                yield return null;
            }
            this.rewardStatus = this.shouldReward ? RewardStatus.YES : RewardStatus.NO;
            this.Cache();
            Debug.Log($"Should reward: {this.rewardStatus}");
        }

        public RewardStatus ShouldReward()
        {
            return this.rewardStatus;
        }

        private void Cache()
        {
            // The ad unit comes from the android.adMob section of AdConfig.
            var adUnit = Local.GetConfig<AdConfig>().android.adMob.adUnit;
            // Create an empty ad request.
            AdRequest request = new AdRequest.Builder().Build();

            // Load the rewarded video ad with the request.
            this.rewardBasedVideo.LoadAd(request, adUnit);           
        }

        public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
        {
            this.didShowAd = true;
            Debug.Log("HandleRewardBasedVideoClosed event received");
        }

        private void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            this.shouldReward = true;
            Debug.Log("HandleRewardBasedVideoRewarded event received");
        }
    }
}
