// Stand-in for the Firebase Analytics SDK: prints each event that the game logs.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => UnityEngine.Debug.Log("Firebase Analytics event: " + name);
    }
}
