// Stand-in for UnityEngine.PlayerPrefs: typed key-value store kept in memory and written to playerprefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> store;
        static readonly object gate = new object();

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Store
        {
            get
            {
                if (store != null) return store;
                store = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath) && JsonNode.Parse(File.ReadAllText(FilePath)) is JsonObject root)
                        foreach (var kv in root)
                        {
                            if (kv.Value is not JsonObject e) continue;
                            if (e["int"] is JsonNode i) store[kv.Key] = i.GetValue<int>();
                            else if (e["float"] is JsonNode f) store[kv.Key] = f.GetValue<float>();
                            else if (e["string"] is JsonNode s) store[kv.Key] = s.GetValue<string>();
                        }
                }
                catch (Exception ex) { Console.WriteLine("PlayerPrefs: could not read " + FilePath + ": " + ex.Message); }
                return store;
            }
        }

        public static void Reload() { lock (gate) { store = null; _ = Store; } }

        public static void Save()
        {
            lock (gate)
            {
                var root = new JsonObject();
                foreach (var kv in Store)
                    root[kv.Key] = kv.Value switch
                    {
                        int i => new JsonObject { ["int"] = i },
                        float f => new JsonObject { ["float"] = f },
                        _ => new JsonObject { ["string"] = (string)kv.Value },
                    };
                string path = FilePath, tmp = path + ".tmp";
                File.WriteAllText(tmp, root.ToJsonString());
                File.Move(tmp, path, true);
            }
        }

        /// <summary>
        /// Unity keeps PlayerPrefs changes in memory until Save or quitting; here every Set,
        /// DeleteKey and DeleteAll rewrites the whole file at once.
        /// </summary>
        static void Set(string key, object value) { lock (gate) Store[key] = value; Save(); }
        static T Get<T>(string key, T def) { lock (gate) return Store.TryGetValue(key, out var v) && v is T t ? t : def; }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static bool HasKey(string key) { lock (gate) return Store.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) Store.Remove(key); Save(); }
        public static void DeleteAll() { lock (gate) Store.Clear(); Save(); }
    }
}
