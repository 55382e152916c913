/*
 * Picks and stores the game language, and serves strings from one Unity Localization string table.
 * Start chooses a locale from the saved PlayerPrefs key, else the entry matching the system
 * language, else the first configured entry. It then waits for Localization to initialize, loads
 * the table, and reloads it each time the selected locale changes. LoadTable sets IsReady and
 * raises OnLocaleChanged, so listeners should read strings after that event. Lookups return
 * placeholder text instead of null when a key or its translation is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace SELDELOR.Localization
{
    public class LocalizationManager : MonoBehaviour
    {
        public static LocalizationManager Instance { get; set; }

        [Header("Localization Table Reference")]
        [SerializeField]
        private LocalizedStringTable localizedStringTable;

        [SerializeField]
        private AvailableLanguages[] availableLanguage;

        public delegate void OnLocaleChangeDe();

        public event OnLocaleChangeDe OnLocaleChanged;

        public bool IsReady { get; private set; } = false;

        private StringTable currentStringTable;
        

        private const string PLAYER_PREF_LANGUAGE_KEY = "bg_language";

        /// <summary>
        /// The first instance stays; any later copy destroys its own GameObject.
        /// </summary>
        private void Awake()
        {
            if (Instance != null && Instance.gameObject != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
            }
        }


        private IEnumerator Start()
        {
            if (PlayerPrefs.HasKey(PLAYER_PREF_LANGUAGE_KEY))
            {
                SetLanguage(PlayerPrefs.GetString(PLAYER_PREF_LANGUAGE_KEY));
            }
            else
            {
                // Gives null when no entry matches the device language; the first configured entry
                // is then the fallback.
                var lang = Array.Find(availableLanguage, x => x.language == Application.systemLanguage);

                if (lang == null && availableLanguage.Length > 0)
                {
                    lang = availableLanguage[0];
                }

                if (lang != null)
                {
                    SetLanguage(lang.localeName);
                }
            }

            // The table loads only after initialization; until then, lookups take the null-table
            // branch.
            yield return LocalizationSettings.InitializationOperation;

            // Each later locale switch reloads the table and raises OnLocaleChanged again.
            LocalizationSettings.SelectedLocaleChanged += (locale) => { LoadTable(); };

            LoadTable();
        }

        /// <summary>
        /// Returns early when both the saved key and the selected locale already match the name.
        /// Otherwise the name is matched case-insensitively against the available locales; an
        /// unknown name changes nothing and is not saved. The name is stored exactly as passed.
        /// </summary>
        internal void SetLanguage(string localeName)
        {
            if (PlayerPrefs.HasKey(PLAYER_PREF_LANGUAGE_KEY))
            {
                if (PlayerPrefs.GetString(PLAYER_PREF_LANGUAGE_KEY).Equals(localeName) &&
                    LocalizationSettings.SelectedLocale.name.Equals(localeName,
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
            }

            var res = LocalizationSettings.AvailableLocales.Locales.Find((x) =>
                x.name.Equals(localeName, StringComparison.InvariantCultureIgnoreCase));

            if (res == null)
                return;

            LocalizationSettings.SelectedLocale = res;
            PlayerPrefs.SetString(PLAYER_PREF_LANGUAGE_KEY, localeName);
        }

        private void LoadTable()
        {
            // Fetches the table for the locale selected at this moment.
            currentStringTable = localizedStringTable.GetTable();
            IsReady = true;
            OnLocaleChanged?.Invoke();
        }

        /// <summary>
        /// Looks up the key in the given locale with no fallback to other locales, bypassing the
        /// cached table.
        /// </summary>
        public string GetStringByLocale(string key, string locale)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(key, Locale.CreateLocale(locale), FallbackBehavior.DontUseFallback);
        }

        /// <summary>
        /// Three outcomes: an empty string with an error log before the table loads, a placeholder
        /// message for a missing entry or translation, or the localized value.
        /// </summary>
        public string GetLocalizedValue(string key)
        {
            if (currentStringTable == null)
            {
                Debug.LogError("Localized String Table is NULL");
                return "";
            }

            var entry = currentStringTable.GetEntry(key);

            if (entry == null)
            {
                return "Localization entry for key: " + key + " not available";
            }

            var value = entry.GetLocalizedString();

            if (value == null)
            {
                return "Localization for key: " + key + " not available";
            }
            
            return value;
        }

        /// <summary>
        /// Same lookup, with args passed to the entry's formatting.
        /// </summary>
        public string GetLocalizedValue(string key, params object[] args)
        {
            if (currentStringTable == null)
            {
                Debug.LogError("Localized String Table is NULL");
                return "";
            }

            var entry = currentStringTable.GetEntry(key);

            if (entry == null)
            {
                return "Localization entry for key: " + key + " not available";
            }

            var value = entry.GetLocalizedString(args);

            if (value == null)
            {
                return "Localization for key: " + key + " not available";
            }

            return value;
        }

        /// <summary>
        /// Inspector mapping from a device SystemLanguage to a locale name that SetLanguage
        /// matches.
        /// </summary>
        [Serializable]
        public class AvailableLanguages
        {
            public SystemLanguage language;

            public string localeName;
        }
    }
}
