/*
 * An asset describing a reward bundle: a list of OneReward entries, each granting an amount of
 * coins, hints or skips, plus probability values and JSON import and export.
 * EconomyManager.RewardItem adds the amount of every entry to the inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Economy.Rewards
{
    [CreateAssetMenu(fileName = "RewardableItem", menuName = "Economy/RewardableItem", order = 0)]
    public class RewardableItem : ScriptableObject
    {
        public string remoteConfigId;
        public float probability;
        public List<OneReward> rewards;

        [Serializable]
        public class OneReward
        {
            public enum ItemType
            {
                /// <summary>
                /// JsonUtility stores enums as integers, so these explicit numbers keep saved JSON
                /// and asset data pointing at the same item if the entries are reordered.
                /// </summary>
                Coins = 0,
                Hints = 1,
                Skips = 2,
            }

            public ItemType itemType;
            public int amount;

            public float probability;
        }

        public string GetJson()
        {
            string json = JsonUtility.ToJson(this);
            if (!Application.isPlaying)
            {
                Debug.Log(json);
            }

            return json;
        }

        public void LoadFromJson(string json)
        {
            // The log shows the remoteConfigId held before the overwrite, which the JSON may then
            // replace.
            Debug.Log("Loading to :" + remoteConfigId + " \n" + json);
            JsonUtility.FromJsonOverwrite(json, this);
        }
    }
}
