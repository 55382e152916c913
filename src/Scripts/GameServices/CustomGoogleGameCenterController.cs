/*
 * Wraps platform game-service calls behind one scene-wide instance, which Awake publishes through
 * the static instance field. The achievement calls return early unless the initialized flag is
 * set. Past that check, UnlockAchievement reports full progress through Unity's Social API.
 * IncrementAchievement only writes the id and step count to the error log.
 */
using UnityEngine;
using System.Collections;

namespace GameServices
{
    public class CustomGoogleGameCenterController : MonoBehaviour
    {
        public static CustomGoogleGameCenterController instance;

        private string gpgLeaderboardId = "YOUR_LEADERBOARD_ID";

        private bool isLoggedIn;
        private bool currentlyLoggingIn;

        private bool initialized = false;

        private bool mSaving = false;
        string mAutoSaveName = "Autosave";

        private void Awake()
        {
            // If several copies exist, the last one to run Awake becomes the instance.
            instance = this;
        }
        public void Initialize()
        {
        }

        public bool IsUserLoggedIn()
        {
            return false;
        }
        public void LogIn(bool save)
        {
        }

        private void LogInCallback()
        {
        }

        private void NotLogInCallback()
        {
        }

        IEnumerator CheckLogInWithDelay()
        {
            yield return null;
        }

        public void LogOut()
        {
        }

        public void PublishScoreToLeaderboard(int score)
        {
        }

        public void ShowLeaderBoard()
        {
        }

        public void UnlockAchievement(string achId)
        {
            if (!initialized)
                return;

            // Progress 100 is the value Social.ReportProgress treats as fully completed. The
            // callback ignores the success flag.
            Social.ReportProgress(achId, 100, (bool success) =>
            {
                return;
            });
        }
        public void IncrementAchievement(string achId, int steps)
        {
            if (!initialized)
                return;

            Debug.LogError("IncrementAchievement: " + achId + " steps: " + steps);
        }

        public void ShowAchievements()
        {
        }

        public void LoadFromCloud()
        {
            Debug.Log("Loading game progress from the cloud.");
            mSaving = false;
        }

        public void AutoSave()
        {
        }


        public void _SaveToCloud()
        {
        }

        private void SaveToCloud(string filename)
        {
        }
    }
}
