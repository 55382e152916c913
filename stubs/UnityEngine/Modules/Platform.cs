// Stand-in for AndroidJavaClass/AndroidJavaObject and Social (UnityEngine.SocialPlatforms): no Android or game centre here; calls are printed and report success.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        // An object the call hands back is a Java object of its own (named after the call), so that chained calls go on.
        T Log<T>(string method, object[] args = null)
        {
            Debug.Log("AndroidJava: " + className + "." + method + (args == null ? "" : "(" + string.Join(", ", args) + ")"));
            // Any other return type gives its default (0, false or null), whereas Unity hands back
            // the Java method's result.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + method) : default;
        }
        public T Call<T>(string methodName, params object[] args) => Log<T>(methodName, args);
        public void Call(string methodName, params object[] args) => Log<object>(methodName, args);
        public T GetStatic<T>(string fieldName) => Log<T>(fieldName);
        public T CallStatic<T>(string methodName, params object[] args) => Log<T>(methodName, args);
        public override string ToString() => className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social: Authenticate");
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed => percentCompleted >= 100.0;
        }

        static readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social: ReportProgress " + achievementID + " " + progress);
            Social.progress[achievementID] = progress;
            callback?.Invoke(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social: ReportScore " + board + " " + score);
            callback?.Invoke(true);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            Debug.Log("Social: LoadAchievements");
            callback?.Invoke(progress.Select(p => (IAchievement)new Achievement { id = p.Key, percentCompleted = p.Value }).ToArray());
        }

        public static void ShowAchievementsUI() => Debug.Log("Social: ShowAchievementsUI");
        public static void ShowLeaderboardUI() => Debug.Log("Social: ShowLeaderboardUI");
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }
}
