/*
 * Central place where balances change. It answers balance queries, routes shop purchases by
 * payment type, grants purchased and rewarded items into the shared UserInventory, and spends
 * hints and skips during a level while counting those uses. Each successful change ends by
 * invoking the static refreshInventory event so listeners can redraw balances. Real-money and
 * video purchases are only started here and handed to MyIAPManager or AdsManager. For consumable
 * coin packs, ItemPurchased only stores the item and opens the success dialog, and
 * AddToInventoryFromDialog is the method that adds an item's amount. The per-level counters are
 * reset only by Setup.
 */
using System;
using System.Collections.Generic;
using SELDELOR.Achievements;
using Categories;
using Economy.Inventory;
using Economy.Items;
using Economy.Rewards;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = System.Random;

namespace Economy
{
    /// <summary>
    /// Everything that has to happen in game is happening through EconomyManager's methdos.
    /// Show ads, hint item events, shop item events
    /// </summary>
    public class EconomyManager : MonoBehaviour
    {
        public static EconomyManager instance;
        /// <summary>
        /// Awake recreates this event, so any listener added before this component's Awake is lost.
        /// </summary>
        public static UnityEvent refreshInventory;

        public UserInventory inventory;

        /// <summary>
        /// Ad locations that the remove-ads purchase covers. DidUserRemoveAds needs a location to
        /// be in this list and also needs the inventory flag.
        /// </summary>
        public List<AdPlacementSettings.Location> removedLocations;
        private int numberOfHintsOnLevel = 0;
        private int numberOfSkipsOnLevel = 0;

        void Awake()
        {
            instance = this;
            refreshInventory = new UnityEvent();
        }

        void Start()
        {
            // Fires once at startup so listeners that subscribed before this point can draw the
            // current balances.
            refreshInventory.Invoke();
        }

        /// <summary>
        /// Returns true when the balance is at least num; for example, 1 hint with num 1 is true.
        /// Unlike GetBalance, an unknown type throws instead of answering.
        /// </summary>
        public bool HasBalance(PurchasableItem.ItemType type, int num)
        {
            switch (type)
            {
                case PurchasableItem.ItemType.Coins:
                    return inventory.HasCoins(num);
                case PurchasableItem.ItemType.Hints:
                    return inventory.HasHints(num);
                case PurchasableItem.ItemType.Skips:
                    return inventory.HasSkips(num);
                default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public bool DidUserRemoveAds(AdPlacementSettings.Location location)
        {
            // Example: a location missing from removedLocations keeps showing ads even after
            // adsAreRemoved is set.
            return removedLocations.Contains(location) && inventory.adsAreRemoved;
        }

        /// <summary>
        /// Returns true only for a successful coin purchase, which is also the only path that
        /// grants the item inside this call. Real-money and video purchases are started and return
        /// false.
        /// </summary>
        public bool PurchaseItem(PurchasableItem item)
        {
            switch (item.purchaseType)
            {
                case PurchasableItem.PurchaseType.Consumable:
                    // The purchase is only started here; this call makes no change to the
                    // inventory.
                    MyIAPManager.instance.StartInAppPurchase(item);
                    return false;
                case PurchasableItem.PurchaseType.ForCoins:
                    // The item's remoteConfigId is passed as the spend label. Example: a balance
                    // of 100 and a price of 30 leaves 70 and grants the item. A price of 150
                    // changes nothing and falls through to return false.
                    if (inventory.TryToSpendCoins(item.priceInCoins, item.remoteConfigId))
                    {
                        ItemPurchased(item);
                        refreshInventory.Invoke();
                        return true;
                    }

                    break;
                case PurchasableItem.PurchaseType.ForVideo:
                    // The ad location is chosen by item type. An item type outside these three
                    // plays no video but still returns false.
                    if (item.itemType == PurchasableItem.ItemType.Coins)
                    {
                        Ads.AdsManager.instance.PlayVideoForItem(item, AdPlacementSettings.Location.ShopItemCoins);
                    }
                    else if (item.itemType == PurchasableItem.ItemType.Hints)
                    {
                        Ads.AdsManager.instance.PlayVideoForItem(item, AdPlacementSettings.Location.ShopItemHints);
                    }
                    else if (item.itemType == PurchasableItem.ItemType.Skips)
                    {
                        Ads.AdsManager.instance.PlayVideoForItem(item, AdPlacementSettings.Location.ShopItemSkips);
                    }
                    return false;
                default:
                    // Thrown for a purchaseType outside the enum, before any balance changes.
                    throw new ArgumentOutOfRangeException();
            }

            return false;
        }

        /// <summary>
        /// Adds the amount without charging or checking payment, so the purchase must already be
        /// settled when this is called.
        /// </summary>
        public void AddToInventoryFromDialog(PurchasableItem item)
        {
            switch (item.itemType)
            {
                case PurchasableItem.ItemType.Coins:
                    inventory.AddCoins(item.amount);
                    break;
                case PurchasableItem.ItemType.Hints:
                    inventory.AddHints(item.amount);
                    break;
                case PurchasableItem.ItemType.Skips:
                    inventory.AddSkips(item.amount);
                    break;
            }

            refreshInventory.Invoke();
        }

        /// <summary>
        /// Grants a paid item and plays its sound but does not charge. Callers spend first, as the
        /// ForCoins branch of PurchaseItem does.
        /// </summary>
        public void ItemPurchased(PurchasableItem item)
        {
            switch (item.itemType)
            {
                case PurchasableItem.ItemType.Coins:
                    // The remove-ads flag is applied only for coin items, so a hint or skip item
                    // with removeAds set does not turn ads off.
                    if (item.removeAds)
                    {
                        inventory.adsAreRemoved = true;
                    }
                    // Consumable coin packs are not credited here. The item is stored in Constants
                    // for the success dialog, and the reward slot is cleared so only the purchased
                    // item is held.
                    if (item.purchaseType == PurchasableItem.PurchaseType.Consumable)
                    {

                        Constants.purchasableItemStatic = item;
                        Constants.rewardableItemStatic = null;
                        
                        UIManager.instance.showDialog.Invoke(DialogIDs.SuccessfulPurchaseDialog);
                    }
                    else
                    {
                        // Coin items paid for any other way are credited at once.
                        inventory.AddCoins(item.amount);
                    }
                    SoundManager.instance.PlaySound(SoundItem.Purchase_Coins);
                    break;
                case PurchasableItem.ItemType.Hints:
                    inventory.AddHints(item.amount);
                    SoundManager.instance.PlaySound(SoundItem.Purchase_Mice);
                    break;
                case PurchasableItem.ItemType.Skips:
                    SoundManager.instance.PlaySound(SoundItem.Purchase_Fish);
                    inventory.AddSkips(item.amount);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            refreshInventory.Invoke();
        }
        
        
        /// <summary>
        /// Adds the reward entries in list order, and each add saves the inventory. An unknown type
        /// throws after the earlier entries are already granted, and refreshInventory is then
        /// skipped. Example: [Coins 50, Hints 2] adds 50 coins, then 2 hints.
        /// </summary>
        public void RewardItem(RewardableItem item)
        {
            for (int i = 0; i < item.rewards.Count; i++)
            {
                switch (item.rewards[i].itemType)
                {
                    case RewardableItem.OneReward.ItemType.Coins:
                        inventory.AddCoins(item.rewards[i].amount);
                        break;
                    case RewardableItem.OneReward.ItemType.Hints:
                        inventory.AddHints(item.rewards[i].amount);
                        break;
                    case RewardableItem.OneReward.ItemType.Skips:
                        inventory.AddSkips(item.rewards[i].amount);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            refreshInventory.Invoke();
        }

        /// <summary>
        /// Spends one skip. The per-level count and the refresh happen only if the balance had one,
        /// so with 0 skips nothing changes.
        /// </summary>
        public void SpendSkip()
        {
            if (inventory.TryToSpendSkips(1))
            {
                numberOfSkipsOnLevel++;
                refreshInventory.Invoke();
            }
        }

        public int GetNumberOfHintsOnLevel()
        {
            return numberOfHintsOnLevel;
        }
        
        public int GetNumberOfSkipsOnLevel()
        {
            return numberOfSkipsOnLevel;
        }

        /// <summary>
        /// On success this also reports one UseHint action to the achievements manager before
        /// counting the hint for the level.
        /// </summary>
        public void SpendHint()
        {
            if (inventory.TryToSpendHints(1))
            {
                Debug.Log("<color=cyan> Test Hint SpendHint </color>");
                SELDELOR.Achievements.AchievementsManager.Instance.CompleteActions(SELDELOR.Achievements.AchievementsManager.AchievementType.UseHint, 1);
                numberOfHintsOnLevel++;
                refreshInventory.Invoke();
            }
        }

       
        /// <summary>
        /// Reads the balance fields directly. An unknown type yields 0 rather than throwing.
        /// </summary>
        public int GetBalance(PurchasableItem.ItemType itemType)
        {
            switch (itemType)
            {
                case PurchasableItem.ItemType.Coins:
                    return inventory.coinsBalance;
                case PurchasableItem.ItemType.Hints:
                    return inventory.hintsBalance;
                case PurchasableItem.ItemType.Skips:
                    return inventory.skipsBalance;
                default: return 0;
            }
        }

        /// <summary>
        /// Without this call, the hint and skip counts keep growing across levels.
        /// </summary>
        public void Setup()
        {
            
            numberOfHintsOnLevel = 0;
            numberOfSkipsOnLevel = 0;
           
        }
    }
}
