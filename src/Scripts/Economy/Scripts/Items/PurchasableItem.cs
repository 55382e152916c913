/*
 * A shop item definition stored as an asset. It records what the item grants (itemType and
 * amount), how it is paid for (purchaseType with priceInCoins or an in-app purchase key) and flags
 * for display. Its fields can be exported to and replaced from JSON. EconomyManager.PurchaseItem
 * branches on purchaseType, and ItemPurchased branches on itemType.
 */
using UnityEngine;

namespace Economy.Items
{
    [CreateAssetMenu(fileName = "PurchasableItem", menuName = "Economy/PurchasableItem", order = 0)]
    public class PurchasableItem : ScriptableObject
    {
        public string remoteConfigId;

        public enum ItemType
        {
            Coins,
            Hints,
            Skips,
        }

        public enum PurchaseType
        {
            Consumable, // in real money
            ForCoins, // in coins
            ForVideo, // watch video 
        }

        public ItemType itemType;
        public PurchaseType purchaseType;
        public string inAppPurchaseKey;
        public int amount;
        public int priceInCoins;
        public string priceText; // for real money purchases

        
        /// <summary>
        /// ItemPurchased honours this flag only for Coins items.
        /// </summary>
        public bool removeAds;
        public bool mostPopular = false;
        public bool bestValue = false;
        public bool specialOffer = false;
        public bool free = false;
        
        public void SetPriceText(string arg)
        {
            priceText = arg;
        }

        public string GetJson()
        {
            string json = JsonUtility.ToJson(this);
            Debug.Log(json);
            return json;
        }

        public void LoadFromJson(string json)
        {
            Debug.Log("Loading:\n" + json);
            // Only fields present in the JSON are replaced; the others keep their current values.
            // Because this changes the asset object itself, every reference to it sees the new
            // values.
            JsonUtility.FromJsonOverwrite(json, this);
        }
    }
}
