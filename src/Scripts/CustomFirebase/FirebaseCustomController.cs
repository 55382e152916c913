/*
 * At startup this component registers itself as the shared instance, then runs the remote-config
 * failure path. That path has LevelOrder fall back to its own order unless a level order was
 * already recorded, then loads the player's inventory. Other classes read its public fields;
 * UserInventory.LoadInventory checks remoteDataFetched and userInventoryDefaultsJson on a device's
 * first run.
 */
using System.Collections.Generic;
using SELDELOR.Analytics;
using Economy.Items;
using Economy.Rewards;
using UnityEngine;

namespace Firebase
{
    public class FirebaseCustomController : MonoBehaviour
    {
        private string firebaseVersionName = "firebase_unity_sdk_8.0.0";

        public string userInventoryDefaultsJson = "";

        public static FirebaseCustomController instance;

        public bool remoteDataFetched = false;

        public List<PurchasableItem> purchasableItems;
        public List<RewardableItem> rewardableItems;
        public List<AdUnitId> adUnits;
        public List<AdPlacementSettings> adPlacementSettings;

        private bool initialized = false;

        private void Awake()
        {
            // Set in Awake because UserInventory.LoadInventory reaches this object through the
            // static instance when Start runs.
            instance = this;
        }

        private void Start()
        {
            initialized = false;
            InitializeFirebase();
        }

        void RemoteConfigFetchFailed()
        {
            //Override levels order if it wasn't already fetched
            if (!PlayerPrefs.HasKey("LevelOrderFetched"))
            {
                LevelOrder.instance.FetchLevelOrderFailed();
            }

            //Load inventory for the player, if it is first time this player starts game on this device
            Economy.EconomyManager.instance.inventory.LoadInventory();
        }

        void InitializeFirebase()
        {
            // Goes straight to the failure path from Start, after Awake has run for the scene's
            // objects, including EconomyManager setting its static instance.
            RemoteConfigFetchFailed();
        }
    }
}
