// Stand-in for PlayerPrefsX (ArrayPrefs2): arrays and bools stored through PlayerPrefs as JSON strings.
using System.Text.Json;
using UnityEngine;

public static class PlayerPrefsX
{
    /// <summary>
    /// Saves JSON text rather than ArrayPrefs2's Base64 byte encoding, so stored values differ
    /// between them.
    /// </summary>
    public static bool SetIntArray(string key, int[] intArray) { PlayerPrefs.SetString(key, JsonSerializer.Serialize(intArray ?? new int[0])); return true; }
    public static int[] GetIntArray(string key) => Get<int>(key);
    public static bool SetStringArray(string key, string[] stringArray) { PlayerPrefs.SetString(key, JsonSerializer.Serialize(stringArray ?? new string[0])); return true; }
    public static string[] GetStringArray(string key) => Get<string>(key);
    public static bool SetBool(string name, bool value) { PlayerPrefs.SetInt(name, value ? 1 : 0); return true; }

    static T[] Get<T>(string key)
    {
        try { return JsonSerializer.Deserialize<T[]>(PlayerPrefs.GetString(key, "[]")) ?? new T[0]; }
        catch (JsonException) { return new T[0]; }
    }
}
