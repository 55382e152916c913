// Stand-in for Unity Localization (UnityEngine.Localization, .Settings, .Tables, .Components): per-locale string and asset tables in memory.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    public enum FallbackBehavior { UseProjectSettings, DontUseFallback, UseFallback }

    public class Locale : ScriptableObject
    {
        internal string code;

        public static Locale CreateLocale(string code)
        {
            var l = CreateInstance<Locale>();
            l.code = code;
            l.name = code;
            return l;
        }
    }

    [Serializable]
    public class LocalizedStringTable
    {
        /// <summary>
        /// All of the selected locale's strings sit in one table here, because there is no table
        /// reference; real Unity Localization loads the table that the reference names.
        /// </summary>
        public StringTable GetTable() => new StringTable(LocalizationSettings.Strings(LocalizationSettings.SelectedLocale?.code));
    }

    [Serializable]
    public class LocalizedAsset<TObject> where TObject : Object
    {
        public string TableEntryReference;

        public TObject LoadAsset() =>
            LocalizationSettings.assets.TryGetValue(LocalizationSettings.SelectedLocale?.code ?? "", out var t)
            && t.TryGetValue(TableEntryReference ?? "", out var a) ? a as TObject : null;
    }

    [Serializable]
    public class LocalizedMaterial : LocalizedAsset<Material> { }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        public string Value { get; set; }

        public string GetLocalizedString(params object[] args) =>
            args == null || args.Length == 0 || Value == null ? Value : string.Format(Value, args);
    }

    public class StringTable
    {
        readonly Dictionary<string, string> values;
        internal StringTable(Dictionary<string, string> values) { this.values = values; }

        public StringTableEntry GetEntry(string key) =>
            key != null && values.TryGetValue(key, out var v) ? new StringTableEntry { Value = v } : null;
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    public class LocalizedStringDatabase
    {
        // The string for the locale; unless told not to, the first available locale's; else the key.
        public string GetLocalizedString(string key, Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings)
        {
            if (LocalizationSettings.Strings((locale ?? LocalizationSettings.SelectedLocale)?.code).TryGetValue(key, out var v)) return v;
            var first = LocalizationSettings.AvailableLocales.Locales.Count > 0 ? LocalizationSettings.AvailableLocales.Locales[0].code : null;
            if (fallbackBehavior != FallbackBehavior.DontUseFallback && LocalizationSettings.Strings(first).TryGetValue(key, out v)) return v;
            return key;
        }
    }

    public class LocalizationSettings
    {
        static readonly Dictionary<string, Dictionary<string, string>> strings = new Dictionary<string, Dictionary<string, string>>();
        internal static readonly Dictionary<string, Dictionary<string, Object>> assets = new Dictionary<string, Dictionary<string, Object>>();
        static Locale selected;
        static AsyncOperationHandle<LocalizationSettings> init;

        public static LocalesProvider AvailableLocales { get; private set; }
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
        public static event Action<Locale> SelectedLocaleChanged;

        static LocalizationSettings() { Clear(); }

        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation
        {
            get
            {
                // The handle's result here is null, while real Unity Localization completes this
                // operation with the LocalizationSettings instance.
                if (init.op == null || init.op.Stale) init = Op<LocalizationSettings>.Start(() => null);
                return init;
            }
        }

        // Defaults to the first available locale.
        public static Locale SelectedLocale
        {
            get => selected != null ? selected : AvailableLocales.Locales.Count > 0 ? AvailableLocales.Locales[0] : null;
            set
            {
                var old = SelectedLocale;
                selected = value;
                if (value != null && (old == null || old.code != value.code)) SelectedLocaleChanged?.Invoke(value);
            }
        }

        internal static Dictionary<string, string> Strings(string code) =>
            code != null && strings.TryGetValue(code, out var t) ? t : new Dictionary<string, string>();

        static void AddLocale(string code)
        {
            if (!AvailableLocales.Locales.Exists(l => l.code == code)) AvailableLocales.Locales.Add(Locale.CreateLocale(code));
        }

        // Host/test: sets a string in a locale's table (the locale becomes available).
        public static void AddString(string localeCode, string key, string value)
        {
            AddLocale(localeCode);
            if (!strings.TryGetValue(localeCode, out var t)) strings[localeCode] = t = new Dictionary<string, string>();
            t[key] = value;
        }

        // Host/test: sets a localized asset (font, material, ...) for a locale under a key.
        public static void AddAsset(string localeCode, string key, Object asset)
        {
            AddLocale(localeCode);
            if (!assets.TryGetValue(localeCode, out var t)) assets[localeCode] = t = new Dictionary<string, Object>();
            t[key] = asset;
        }

        // Host/test: back to only "en", no strings or assets, no selection, no listeners, a new initialisation.
        public static void Clear()
        {
            strings.Clear();
            assets.Clear();
            selected = null;
            init = default;
            SelectedLocaleChanged = null;
            AvailableLocales = new LocalesProvider();
            AddLocale("en");
        }
    }
}

namespace UnityEngine.Localization.Components
{
    public class LocalizedAssetEvent<TObject, TReference, TEvent> : MonoBehaviour
        where TObject : Object
        where TReference : LocalizedAsset<TObject>, new()
        where TEvent : UnityEvent<TObject>, new()
    {
        public TReference AssetReference = new TReference();
        public TEvent OnUpdateAsset = new TEvent();

        protected virtual void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += Refresh;
            Refresh(null);
        }

        protected virtual void OnDisable() => LocalizationSettings.SelectedLocaleChanged -= Refresh;

        void Refresh(Locale locale)
        {
            if (!string.IsNullOrEmpty(AssetReference?.TableEntryReference)) UpdateAsset(AssetReference.LoadAsset());
        }

        protected virtual void UpdateAsset(TObject localizedAsset) => OnUpdateAsset?.Invoke(localizedAsset);
    }
}
