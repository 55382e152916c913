/*
 * Simulates rewarded videos per placement. A requested location sits in loadingVideos for
 * videoLoadSeconds of real time and then moves to readyVideos. PlayVideoForItem takes a ready
 * location, remembers the item and location, blocks sounds, waits videoDurationSeconds and then
 * rewards. GiveReward routes the reward by the item or the location to the economy, the wheel, the
 * gameplay skip or the level-end double. After each play the location is requested again, so it
 * becomes ready once more.
 */
using System.Collections;
using System.Collections.Generic;
using Economy;
using Economy.Items;
using UnityEngine;

namespace Ads
{
    // Loads and shows the rewarded videos per placement (stand-in ad network: a video loads after a moment, plays and reports it was watched) and grants their rewards.
    public class AdsManager : MonoBehaviour
    {
        public static AdsManager instance;

        public float videoLoadSeconds = 1f;
        public float videoDurationSeconds = 2f;

        /// <summary>
        /// Each of these is requested in Start.
        /// </summary>
        public List<AdPlacementSettings.Location> rewardedLocations = new List<AdPlacementSettings.Location>
        {
            AdPlacementSettings.Location.LevelEnd,
            AdPlacementSettings.Location.SpinAgain,
            AdPlacementSettings.Location.ShopItemCoins,
            AdPlacementSettings.Location.ShopItemHints,
            AdPlacementSettings.Location.ShopItemSkips,
            AdPlacementSettings.Location.GamePlayScreenSkipMini
        };

        private List<AdPlacementSettings.Location> readyVideos = new List<AdPlacementSettings.Location>();
        private List<AdPlacementSettings.Location> loadingVideos = new List<AdPlacementSettings.Location>();

        private PurchasableItem rewardItem;
        private AdPlacementSettings.Location rewardLocation;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            for (int i = 0; i < rewardedLocations.Count; i++)
            {
                RequestVideo(rewardedLocations[i]);
            }
        }

        public bool IsRewardedVideoReady(AdPlacementSettings.Location location)
        {
            return readyVideos.Contains(location);
        }

        public void RequestVideo(AdPlacementSettings.Location location)
        {
            // A location is kept in at most one of the two lists, so repeated requests start no
            // second load.
            if (readyVideos.Contains(location) || loadingVideos.Contains(location))
                return;

            Debug.Log("Ads - requesting rewarded video for " + location);
            loadingVideos.Add(location);
            StartCoroutine(LoadVideo(location));
        }

        IEnumerator LoadVideo(AdPlacementSettings.Location location)
        {
            // Real time, so a timeScale of 0 does not hold the load back.
            yield return new WaitForSecondsRealtime(videoLoadSeconds);

            loadingVideos.Remove(location);
            readyVideos.Add(location);
            Debug.Log("Ads - rewarded video loaded for " + location);
        }

        public void PlayVideoForItem(PurchasableItem item, AdPlacementSettings.Location location)
        {
            // The caller gets no callback in this case; only a new load is started.
            if (!IsRewardedVideoReady(location))
            {
                Debug.Log("Ads - rewarded video not ready for " + location);
                RequestVideo(location);
                return;
            }

            rewardItem = item;
            rewardLocation = location;
            // Taken off the ready list, so a second call before the reload finishes counts as not
            // ready.
            readyVideos.Remove(location);

            Debug.Log("Ads - showing rewarded video for " + location + (item != null ? " (" + item.remoteConfigId + ")" : ""));
            MixerController.instance.BlockSoundsForAds();
            StartCoroutine(ShowVideo(location));
        }

        IEnumerator ShowVideo(AdPlacementSettings.Location location)
        {
            yield return new WaitForSecondsRealtime(videoDurationSeconds);

            // The reward comes before sounds are unblocked and before the new request.
            RewardVideoWatched();

            Debug.Log("Ads - rewarded video closed for " + location);
            MixerController.instance.UnblockSoundsForAds();
            RequestVideo(location);
        }

        public void RewardVideoWatched()
        {
            Debug.Log("Ads - rewarded video watched for " + rewardLocation);
            GiveReward();
        }

        public void RewardedInterstitialWatched()
        {
            Debug.Log("Ads - rewarded interstitial watched for " + rewardLocation);
            GiveReward();
        }

        public void InterstitialClicked()
        {
            Debug.Log("Ads - interstitial clicked");
        }

        void GiveReward()
        {
            // An item wins over the location. A null item goes by location, and any other
            // location, such as LevelEnd or a shop location without an item, falls through to
            // DoubleReward.
            if (rewardItem != null)
            {
                EconomyManager.instance.ItemPurchased(rewardItem);
            }
            else if (rewardLocation == AdPlacementSettings.Location.SpinAgain)
            {
                SpinTheWheelController.instance.VideoWatched();
            }
            else if (rewardLocation == AdPlacementSettings.Location.GamePlayScreenSkipMini)
            {
                GameplayScreen.instance.VideoWatchedForSkip();
            }
            else
            {
                LevelDoneDialog.instance.DoubleReward();
            }

            // Only the item is cleared; rewardLocation keeps the last location, which
            // RewardedInterstitialWatched also uses.
            rewardItem = null;
        }
    }
}
