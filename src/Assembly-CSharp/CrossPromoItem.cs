/*
 * Stores cross-promotion entries with per-store names, links and icon URLs, plus a time limit, in
 * an asset that can be written to and refreshed from JSON.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CrossPromoItem", menuName = "Economy/CrossPromoItem", order = 0)]
public class CrossPromoItem : ScriptableObject
{
    public List<CrossData> crossDatas;

    [System.Serializable]
    public class CrossData
    {
        public string gameNameAndroid;
        public string gameNameIos;
        public string gameNameSteam;
        public string iconUrl;
        public string packageName;
        public string linkUrl_appstore;
        public string urlScheme;
        public string steamLink;
        public string fileName;
        public bool preRegister;

        public void OpenLink()
        {
        }

        /// <summary>
        /// Returns the Android name on every platform.
        /// </summary>
        public string GetName()
        {
            return gameNameAndroid;
        }
    }

    public int timeLimit = 24;

    public string GetJson()
    {
        // Only fields Unity serializes, such as crossDatas and timeLimit, appear, and the log is
        // written only when the game is not playing.
        var res = JsonUtility.ToJson(this);
        if (!Application.isPlaying)
            Debug.Log(res);
        return res;
    }

    public void LoadFromJson(string json)
    {
        // Overwrites this same asset in place, and fields missing from the JSON keep their current
        // values.
        JsonUtility.FromJsonOverwrite(json, this);
    }
}
