/*
 * Holds the player's balances and ad-removal flag in an asset, persisted as JSON under a single
 * PlayerPrefs key. LoadInventory has to run before the balances reflect saved data. On a device's
 * first run it seeds them from the remote defaults when available, then writes the key; later runs
 * read the key back. Every add and every successful spend saves at once, so PlayerPrefs keeps up
 * with each change.
 */
using UnityEngine;

namespace Economy.Inventory
{
    [CreateAssetMenu(fileName = "UserInventory", menuName = "Economy/UserInventory", order = 0)]
    public class UserInventory : ScriptableObject
    {
        public bool adsAreRemoved;
        /// <summary>
        /// Starting balances used on a first run when no remote defaults JSON is available. Values
        /// set on the asset in the inspector take the place of these initializers.
        /// </summary>
        public int coinsBalance = 100;
        public int hintsBalance = 1;
        public int skipsBalance = 1;
        public float secondsInGame;

        public string GetJson()
        {
            return JsonUtility.ToJson(this);
        }

        public void LoadFromJson(string json)
        {
            JsonUtility.FromJsonOverwrite(json, this);
        }

        /// <summary>
        /// Reads FirebaseCustomController.instance, so that component's Awake has to have run
        /// first.
        /// </summary>
        public void LoadInventory()
        {
            //First time to open the game on this device
            if (!PlayerPrefs.HasKey("LocalUserInventory"))
            {
                //if remote config loaded - load inventory from there, else - keep default values (specified inside the class)
                if (Firebase.FirebaseCustomController.instance.remoteDataFetched &&
                    !string.IsNullOrEmpty(Firebase.FirebaseCustomController.instance.userInventoryDefaultsJson))
                {
                    LoadFromJson(Firebase.FirebaseCustomController.instance.userInventoryDefaultsJson);
                }

                // Writing the key at once means later launches take the else branch and no longer
                // look at the remote defaults.
                PlayerPrefs.SetString("LocalUserInventory", GetJson());
            }
            else
            {
                // FromJsonOverwrite keeps the current values of any fields missing from the stored
                // JSON.
                LoadFromJson(PlayerPrefs.GetString("LocalUserInventory"));
            }
        }

        public void SaveInventory()
        {
            PlayerPrefs.SetString("LocalUserInventory", GetJson());
        }

        public void AddCoins(int num)
        {
            Debug.Log("inventory coins added: " + num);
            // Uses default unchecked int arithmetic, so a sum past int.MaxValue wraps to a
            // negative balance.
            coinsBalance += num;
            SaveInventory();
        }

        public void AddHints(int num)
        {
            hintsBalance += num;
            SaveInventory();
        }

        public void AddSkips(int num)
        {
            skipsBalance += num;
            SaveInventory();
        }

        public bool HasCoins(int num)
        {
            return coinsBalance >= num;
        }

        public bool HasHints(int num)
        {
            return hintsBalance >= num;
        }

        public bool HasSkips(int num)
        {
            return skipsBalance >= num;
        }

        /// <summary>
        /// Example: with a balance of 100, num 30 leaves 70 and returns true, while num 150 returns
        /// false and leaves 100 untouched.
        /// </summary>
        public bool TryToSpendCoins(int num, string onWhat)
        {
            if (coinsBalance >= num)
            {
                coinsBalance -= num;
                SaveInventory();
                return true;
            }

            return false;
        }

        public bool TryToSpendHints(int num)
        {
            if (hintsBalance >= num)
            {
                hintsBalance -= num;
                SaveInventory();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Follows the same check-then-save pattern as the coin and hint versions, so a failed
        /// spend never writes to PlayerPrefs.
        /// </summary>
        public bool TryToSpendSkips(int num)
        {
            if (skipsBalance >= num)
            {
                skipsBalance -= num;
                SaveInventory();
                return true;
            }

            return false;
        }

        public int GetHintsNum()
        {
            return hintsBalance;
        }
    }
}
