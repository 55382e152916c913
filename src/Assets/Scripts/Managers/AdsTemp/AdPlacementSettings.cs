/*
 * Holds the settings for one ad placement as an asset: which ad units it may use, whether it is
 * on, and the frequency limits that gate it. Show times are kept in timesWhenShown and persisted
 * in PlayerPrefs under uniqueId plus "_times". They are loaded on enable and after a JSON load,
 * and saved on each DidShowAd. Callers ask CanShowAd, then use the TryAndShow method matching the
 * kind the Is methods report; the chosen AdUnitId keeps a reference to this placement and calls
 * DidShowAd when its ad closes. GetNextAvailableTime reports when a time-frame limit will next
 * allow a show, and the JSON methods move the settings to and from text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AdPlacementSettings", menuName = "Ads/Ad Placement Settings", order = 0)]
public class AdPlacementSettings : ScriptableObject
{
    public string remoteConfigId;
    /// <summary>
    /// Prefix of the PlayerPrefs key for the show history, so placements sharing a uniqueId share
    /// one history.
    /// </summary>
    public string uniqueId;
    public bool isEnabled = true;
    
    /// <summary>
    /// On the interstitial and banner paths with two or more entries, index 0 must be a regular
    /// unit and index 1 a native one; further entries are not tried there.
    /// </summary>
    public List<AdUnitId> adUnitIds;
    /// <summary>
    /// Chooses whether the native unit at index 1 is tried before the regular unit at index 0.
    /// </summary>
    public bool nativeIsFirst;
    
    
    public Location location;
    /// <summary>
    /// Oldest first; new shows are appended, and the time-frame checks count back from the end.
    /// </summary>
    public List<DateTime> timesWhenShown = new List<DateTime>();
    
    
    public List<AdLimit> limitConditions;
    /// <summary>
    /// True requires every limit to pass; false needs any one to pass, and an empty list then
    /// passes.
    /// </summary>
    public bool allLimitsMustBeOk = true;
    /// <summary>
    /// Counts level-frame limit checks since the last show; DidShowAd resets it to zero.
    /// </summary>
    private int numOfLevelsShown;

    /// <summary>
    /// uniqueId must already hold its serialized value here, as it forms the key that is read.
    /// </summary>
    private void OnEnable()
    {
        LoadTimes();
    }

    /// <summary>
    /// Appends the current local time, rewrites the whole stored list and restarts the level count;
    /// AdUnitId.AdClosed calls it on the placement that showed the ad.
    /// </summary>
    public void DidShowAd()
    {
        if (timesWhenShown == null)
            timesWhenShown = new List<DateTime>();
        
        timesWhenShown.Add(DateTime.Now);
        SaveTimes();

        numOfLevelsShown = 0;
    }

    public bool CanShowAd()
    {
        if (!isEnabled)
        {
            Debug.Log("ad location disabled");
            
            return false;
        }

        // Stops at the first failing limit, so later limits are not checked and a later
        // level-frame counter is not advanced.
        if (allLimitsMustBeOk)
        {
            for (int i = 0; i < limitConditions.Count; i++)
            {
                if (!CheckLimit(limitConditions[i]))
                {
                    return false;
                }
            }
        }
        else
        {
            // Stops at the first passing limit, so later limits are not checked in that call.
            for (int i = 0; i < limitConditions.Count; i++)
            {
                if (CheckLimit(limitConditions[i]))
                {
                    return true;
                }
            }

            // Reached only when nothing passed; an empty list counts as allowed.
            return limitConditions.Count == 0;
        }
        
        return true;
    }

    /// <summary>
    /// Evaluates one limit; for level-frame limits each call also advances the counter, so calling
    /// it changes state.
    /// </summary>
    bool CheckLimit(AdLimit limitCondition)
    {
        // Passes when fewer than numOfImpressions shows are recorded, or when the show that many
        // places back is older than timeLimit seconds. Example: numOfImpressions 3, timeLimit 600
        // and five stored shows look at index 2, the third newest; 700 seconds ago passes, 500
        // fails.
        if (limitCondition.limitType == AdLimit.LimitType.MaxNumberInTimeFrame)
        {
            // A zero count is treated as unset and lets the ad through.
            if (limitCondition.numOfImpressions == 0)
            {
                Debug.Log("LIMIT: nije dobro podesen limit");

                return true;
            }
            if (timesWhenShown == null)
            {
                Debug.Log("LIMIT: nikad nije prikazana reklama na ovoj poziciji");

                return true;
            }
            if(timesWhenShown.Count < limitCondition.numOfImpressions)
            {
                Debug.Log("LIMIT: sigurno nije dosao do limita jer je ukupno prikazano manje puta");
                
                return true;
            }
            if(DateTime.Now.Subtract(timesWhenShown[timesWhenShown.Count - limitCondition.numOfImpressions]).TotalSeconds > limitCondition.timeLimit)
            {
                return true;
            }
            
            Debug.Log("LIMIT: nije proslo dovoljno vremena");
            
            return false;
        }
        else if(limitCondition.limitType == AdLimit.LimitType.MaxNumberInLevelFrame)
        {
            // The check is counted first, so with levelNumberLimit 3 the checks after a show give
            // 1, 2 and 3 and only the third passes.
            numOfLevelsShown++;
            
            if (numOfLevelsShown == 0)
            {
                return true;
            }
            
            if (numOfLevelsShown >= limitCondition.levelNumberLimit)
            {
                return true;
            }

            return false;
        }

        // Any other limit type blocks.
        return false;
    }

    /// <summary>
    /// True only for a non-empty list whose units are all interstitial or native interstitial; the
    /// other Is methods follow the same rule for their own types.
    /// </summary>
    public bool IsInterstitial()
    {
        if (adUnitIds.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < adUnitIds.Count; i++)
        {
            if (adUnitIds[i].adType != AdUnitId.AdType.Interstitial && adUnitIds[i].adType != AdUnitId.AdType.NativeInterstitial)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true only when the regular unit at index 0 is shown; showing the native unit at
    /// index 1, finding nothing ready, or a wrong layout all return false.
    /// </summary>
    public bool TryAndShowInterstitial()
    {
        if (adUnitIds.Count == 0)
        {
            Debug.LogError("No Ad Units");
            return false;
        }

        // A single unit is shown if ready, whatever its native flag.
        if (adUnitIds.Count == 1)
        {
            if (adUnitIds[0].HasAdReady())
            {
                adUnitIds[0].ShowAd(this);
                return true;
            }
        }
        else
        {
            // Rejects lists whose first entry is native or whose second is not.
            if (adUnitIds[0].isNative || !adUnitIds[1].isNative)
            {
                Debug.LogError("Interstitial: first must be regular, second must be native interstitial");

                return false;
            }
            
            if (!nativeIsFirst)
            {
                Debug.Log("Interstitial: regular goes first");

                if (adUnitIds[0].HasAdReady())
                {
                    adUnitIds[0].ShowAd(this);
                    return true;
                }
                else if(adUnitIds[1].HasAdReady())
                {
                    adUnitIds[1].ShowAd(this);
                    return false;
                }
            }
            else
            {
                Debug.Log("Interstitial: native goes first");

                if (adUnitIds[1].HasAdReady())
                {
                    adUnitIds[1].ShowAd(this);
                    return false;
                }
                else if(adUnitIds[0].HasAdReady())
                {
                    adUnitIds[0].ShowAd(this);
                    return true;
                }
            }
        }

        // Reached when no unit was ready.
        return false;
    }

    public bool IsBanner()
    {
        if (adUnitIds.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < adUnitIds.Count; i++)
        {
            if (adUnitIds[i].adType != AdUnitId.AdType.Banner && adUnitIds[i].adType != AdUnitId.AdType.NativeBanner)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Picks a unit the same way as TryAndShowInterstitial, with no result reported.
    /// </summary>
    public void TryAndShowBanner()
    {
        if (adUnitIds.Count == 0)
        {
            Debug.LogError("No Ad Units");
            return;
        }

        if (adUnitIds.Count == 1)
        {
            if (adUnitIds[0].HasAdReady())
            {
                adUnitIds[0].ShowAd(this);
            }
        }
        else
        {
            if (adUnitIds[0].isNative || !adUnitIds[1].isNative)
            {
                Debug.LogError("Banner: first must be regular, second must be native banner");
                
                return;
            }
            
            if (!nativeIsFirst)
            {
                Debug.Log("Banner: regular goes first");

                if (adUnitIds[0].HasAdReady())
                {
                    adUnitIds[0].ShowAd(this);
                }
                else if(adUnitIds[1].HasAdReady())
                {
                    adUnitIds[1].ShowAd(this);
                }
            }
            else
            {
                Debug.Log("Banner: native goes first");

                if (adUnitIds[1].HasAdReady())
                {
                    adUnitIds[1].ShowAd(this);
                }
                else if(adUnitIds[0].HasAdReady())
                {
                    adUnitIds[0].ShowAd(this);
                }
            }
        }
    }

    /// <summary>
    /// Hides every unit in the list, not only the one that was shown.
    /// </summary>
    public void HideBanner()
    {
        if (adUnitIds.Count == 0)
        {
            Debug.LogError("No Ad Units");
            return;
        }
        
        for (int i = 0; i < adUnitIds.Count; i++)
        {
            adUnitIds[i].HideAd();
        }
    }
    
    public bool IsRewarded()
    {
        if (adUnitIds.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < adUnitIds.Count; i++)
        {
            if (adUnitIds[i].adType != AdUnitId.AdType.RewardedVideo)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Only the first unit is tried here; any others are ignored.
    /// </summary>
    public bool TryAndShowRewarded()
    {
        if (adUnitIds.Count == 0)
        {
            Debug.LogError("No Ad Units");
            return false;
        }

        if (adUnitIds[0].HasAdReady())
        {
            adUnitIds[0].ShowAd(this);
            return true;
        }

        return false;
    }
    
    public bool IsRewardedInterstitial()
    {
        if (adUnitIds.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < adUnitIds.Count; i++)
        {
            if (adUnitIds[i].adType != AdUnitId.AdType.RewardedInterstitial)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Like TryAndShowRewarded, only index 0 is tried.
    /// </summary>
    public bool TryAndShowRewardedInterstitial()
    {
        if (adUnitIds.Count == 0)
        {
            Debug.LogError("No Ad Units");
            return false;
        }

        if (adUnitIds[0].HasAdReady())
        {
            adUnitIds[0].ShowAd(this);
            return true;
        }

        return false;
    }
    
    public bool IsAppOpen()
    {
        if (adUnitIds.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < adUnitIds.Count; i++)
        {
            if (adUnitIds[i].adType != AdUnitId.AdType.AppOpen)
            {
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Only index 0 is tried, and a unit that is not ready goes unreported.
    /// </summary>
    public void TryAndShowAppOpen()
    {
        if (adUnitIds.Count == 0)
        {
            Debug.LogError("No Ad Units");
            return;
        }

        if (adUnitIds[0].HasAdReady())
        {
            adUnitIds[0].ShowAd(this);
        }
    }
    
    public enum Location{
        Start,
        
        LevelComplete,
        LevelEnd,
        GameScreen,
        MainMenu,
        Resume,
        SpinAgain,
        ShopItemCoins,
        ShopItemHints,
        
        GamePlayScreenSkipMini,
        ShopItemSkips
    }

    /// <summary>
    /// numOfImpressions and timeLimit, in seconds, apply to MaxNumberInTimeFrame; levelNumberLimit
    /// applies to MaxNumberInLevelFrame.
    /// </summary>
    [Serializable]
    public class AdLimit
    {
        public LimitType limitType;
        public int numOfImpressions;
        public int timeLimit;
        public int levelNumberLimit;
        
        public enum LimitType
        {
            MaxNumberInTimeFrame,
            MaxNumberInLevelFrame
        }
    }
    
    /*****  Json  *****/
    public string GetJson()
    {
        // Outside play mode the JSON is also written to the console.
        string json = JsonUtility.ToJson(this);

        if (!Application.isPlaying)
        {
            Debug.Log(json);
        }
                
        return json;
    }

    /// <summary>
    /// Parses into a temporary instance and copies chosen fields across, so adUnitIds and the show
    /// history are not taken from the JSON.
    /// </summary>
    public void LoadFromJson(string json)
    {
        Debug.Log("Loading to :" + remoteConfigId + " \n" + json);
        AdPlacementSettings newSettings = new AdPlacementSettings();
        JsonUtility.FromJsonOverwrite(json, newSettings);

        remoteConfigId = newSettings.remoteConfigId;
        uniqueId = newSettings.uniqueId;
        isEnabled = newSettings.isEnabled;

        nativeIsFirst = newSettings.nativeIsFirst;
        
        location = newSettings.location;

        // A new list is built here, but the AdLimit objects in it are the ones parsed into the
        // temporary instance.
        limitConditions = new List<AdLimit>();
        for (int i = 0; i < newSettings.limitConditions.Count; i++)
        {
            limitConditions.Add(newSettings.limitConditions[i]);
        }

        allLimitsMustBeOk = newSettings.allLimitsMustBeOk;
        
        // numOfLevelsShown is private and not serialized by JsonUtility, so this copies the
        // temporary instance's default of zero.
        numOfLevelsShown = newSettings.numOfLevelsShown;

        // Reload the history, since uniqueId may have changed and with it the key.
        LoadTimes();
    }

    /// <summary>
    /// Does nothing when the key is missing, leaving the current list as it is.
    /// </summary>
    private void LoadTimes()
    {
        if (PlayerPrefs.HasKey(uniqueId + "_times"))
        {
            timesWhenShown = new List<DateTime>();
            
            var tempArray = PlayerPrefsX.GetStringArray(uniqueId + "_times");
            int loadedCount = 0;
            // Walks from the newest entry back, inserting at the front to keep oldest-first order,
            // and stops after eleven entries; with fifteen stored, indices 14 down to 4 are kept.
            for (int i = tempArray.Length - 1; i >= 0; i--)
            {
                // Each entry is a DateTime in ToBinary form, written as a decimal string by
                // SaveTimes.
                timesWhenShown.Insert(0, DateTime.FromBinary(Convert.ToInt64(tempArray[i])));
                
                loadedCount++;
                if (loadedCount > 10)
                {
                    //discarding less important times
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Writes the whole in-memory list, so after a trimmed load the stored list shrinks to what was
    /// kept plus new shows.
    /// </summary>
    private void SaveTimes()
    {
        List<string> temp = new List<string>();
        
        for (int i = 0; i < timesWhenShown.Count; i++)
        {
            temp.Add(timesWhenShown[i].ToBinary().ToString());
        }
        
        PlayerPrefsX.SetStringArray(uniqueId + "_times", temp.ToArray());
    }

    /// <summary>
    /// Uses only the first MaxNumberInTimeFrame limit and ignores level-frame limits; returns now
    /// when that limit passes or none exists, otherwise the moment the show numOfImpressions places
    /// back becomes older than timeLimit seconds.
    /// </summary>
    public DateTime GetNextAvailableTime()
    {
        for (int i = 0; i < limitConditions.Count; i++)
        {
            if (limitConditions[i].limitType == AdLimit.LimitType.MaxNumberInTimeFrame)
            {
                if (limitConditions[i].numOfImpressions == 0)
                {
                    Debug.Log("LIMIT2: nije dobro podesen limit");
                    

                    return DateTime.Now;
                }
            
                if (timesWhenShown == null)
                {
                    Debug.Log("LIMIT2: nikad nije prikazana reklama na ovoj poziciji");
                    

                    return DateTime.Now;
                }
            
                if(timesWhenShown.Count < limitConditions[i].numOfImpressions)
                {
                    return DateTime.Now;
                }
                if(DateTime.Now.Subtract(timesWhenShown[timesWhenShown.Count - limitConditions[i].numOfImpressions]).TotalSeconds > limitConditions[i].timeLimit)
                {
                    return DateTime.Now;
                }

                Debug.Log("LIMIT2: racuna i vraca vreme");
                    
                // Example: numOfImpressions 2, timeLimit 3600 and the second newest show 1000
                // seconds ago give a time 2600 seconds from now.
                return timesWhenShown[timesWhenShown.Count - limitConditions[i].numOfImpressions].AddSeconds(limitConditions[i].timeLimit);
            }
        }

        return DateTime.Now;
    }
}
