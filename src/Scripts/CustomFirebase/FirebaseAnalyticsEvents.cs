using UnityEngine;

namespace BG.FirebaseAnalytics
{
    // Level events for Firebase Analytics, split into first-time users (the first time an event happens on this device) and regular ones.
    public static class FirebaseAnalyticsEvents
    {
        public enum LogType { Regular_Or_Ftu }
        public enum Suffix { none }

        public static void LogDependentEvent(string name, LogType type, Suffix suffix, bool isStart = false)
        {
            string eventName = suffix == Suffix.none ? name : name + "_" + suffix;
            if (type == LogType.Regular_Or_Ftu && PlayerPrefs.GetInt("ftu_" + eventName, 0) == 0)
            {
                PlayerPrefs.SetInt("ftu_" + eventName, 1);
                eventName = "ftu_" + eventName;
            }
            Firebase.Analytics.FirebaseAnalytics.LogEvent(eventName);
        }
    }
}
