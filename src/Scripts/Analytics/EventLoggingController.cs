/*
 * Analytics entry point reached through the static instance. Of its calls, only the
 * string-dictionary LogEvent and SetUserProperty produce output, and both write to the Unity
 * console. LogEvent prints the event name, then one tab-indented "key : value" line per entry,
 * between separator lines. SetUserProperty writes the property name and value at error level.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Events;
using Economy;
using Economy.Items;

public class EventLoggingController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it stays null until an instance has woken, and it holds whichever
    /// instance woke last.
    /// </summary>
    public static EventLoggingController instance;

    private void Awake()
    {
        instance = this;
    }

    public void LogEvent(string eventName)
    {
    }

    public void LogEvent(string eventName, Dictionary<string, string> values)
    {
        Debug.Log("===========");
        Debug.Log("eventName: " + eventName);

        // Copying Keys and Values into two lists keeps them aligned, because a Dictionary
        // enumerates both in the same order, so index i pairs each key with its value. values must
        // not be null here.
        List<string> valTypes = new List<string>(values.Keys);
        List<string> valVals = new List<string>(values.Values);

        for (int i = 0; i < valTypes.Count; i++)
        {
            Debug.Log("\t - " + valTypes[i] + "   :    " + valVals[i]);
        }

        Debug.Log("===========");
    }
    public void LogEvent(string eventName, Dictionary<string, int> values)
    {
    }

    public void LogEventForUserEarningsFloors(string eventName)
    {
    }

    public void SetUserProperty(string propertyName, string prop_value)
    {
        Debug.LogError("EventLoggingController --> SetUserProperty on Firebase " + propertyName + "  -  " + prop_value);
    }

    public void LogEventForCurrentSessionEarnings(float currentSessionRevenue)
    {
    }

    public void LogEventForCurrentSessionEarningsForAds(float currentSessionRevenueForAds)
    {
    }

    public void CoinsEarned(int amount)
    {
    }

    public void CoinsSpent(string item, int amount)
    {
    }

    public void LogujFirebaseLevelStarted(string levelName, string levelIndex)
    {
    }

    public void LogujFirebaseLevelCompleted(string levelName, string levelIndex,
         string coinsbalans, string hintsbalans, string skipsbalans, string timespent,
         string hintsused, string skipsused, bool isFistTimeCompleted)
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();

        dictionary["level_name"] = levelName;
        dictionary["levelIndex"] = levelIndex;
    }

    public void LogujFirebase(string log)
    {
    }

    public void LogujFacebookPurchase(MyIAPManager.InAppPrice price)
    {
    }


    public void LogTutorialCompleted()
    {
    }

    public void LogAchievementCompleted(string achievementName)
    {
    }
}
