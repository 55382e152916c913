/*
 * Wraps Unity's Social API for Game Center: it authenticates the local user, reports achievement
 * progress and leaderboard scores, and opens the built-in achievement and leaderboard screens. A
 * single loggedIn flag gates every call, and only the authentication callback sets it. Unlock and
 * show requests made before login are remembered in flags. They are replayed from the
 * achievement-load callback that follows a successful authentication.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GameServices
{
    public class CustomAppleGameCenterController : MonoBehaviour
    {
        public static CustomAppleGameCenterController instance;
        /// <summary>
        /// Holds only the last achievement id passed to UnlockAch before login, so ids queued
        /// earlier are overwritten.
        /// </summary>
        private string currentAchIDs = "";
#pragma warning disable 414
        private string leaderboardId = ""; // used when publishing the score to the leaderboard
#pragma warning restore 414

        /// <summary>
        /// Set only by ProcessAuthentication; the three flags below record requests made while this
        /// is false.
        /// </summary>
        bool loggedIn;
        bool logAchAfterLoggedIn;
        bool showAchAfterLoggedIn;
        bool showLeaderAfterLoggedIn;
        private void Awake()
        {
            // Exposes the most recent instance statically, so a second instance replaces the
            // first.
            instance = this;
        }
        public void Initialize()
        {
            // The marker key is written only the first time; authentication then starts, and its
            // result arrives later in ProcessAuthentication.
            if (!PlayerPrefs.HasKey("SocialLogInCalled"))
            {
                PlayerPrefs.SetString("SocialLogInCalled", "sss");
            }
            Social.localUser.Authenticate(ProcessAuthentication);
        }
        void ProcessAuthentication(bool success)
        {
            // Reset first so that a failed re-authentication leaves the controller logged out.
            loggedIn = false;
            if (success)
            {
                loggedIn = true;
                Debug.Log("Ach, Authenticated, checking achievements");

                // Request loaded achievements, and register a callback to process them in the
                // Action<IAchievement[]> argument of the method
                Social.LoadAchievements(ProcessLoadedAchievements);
            }
            else
                Debug.Log("Ach, Failed to authenticate");
        }
        /// <summary>
        /// Runs only after a successful authentication. At most one deferred request is replayed
        /// per call, checked in this order: unlock, achievements UI, leaderboard UI. The others
        /// stay pending for a later call.
        /// </summary>
        void ProcessLoadedAchievements(IAchievement[] achievements)
        {
            if (achievements.Length == 0)
            {
                Debug.Log("Ach, Error: no achievements found");
            }
            else
            {
                Debug.Log("Ach, Got " + achievements.Length + " achievements");
            }
            if (logAchAfterLoggedIn)
            {
                // Cleared before calling UnlockAch so the replay cannot queue itself again;
                // loggedIn is already true here, so the report goes out directly.
                logAchAfterLoggedIn = false;
                UnlockAch(currentAchIDs);
            }
            else if (showAchAfterLoggedIn)
            {
                showAchAfterLoggedIn = false;
                ShowAchievements();
            }
            else if (showLeaderAfterLoggedIn)
            {
                showLeaderAfterLoggedIn = false;
                ShowLeaderboard();
            }

        }
        /// <summary>
        /// Reports 100 percent progress. Before login it only queues the id and does not start
        /// authentication, so the unlock waits for Initialize or a Show call to log in.
        /// </summary>
        public void UnlockAch(string achId)
        {
            if (!loggedIn)
            {
                logAchAfterLoggedIn = true;
                currentAchIDs = achId;
                return;
            }
            // Unlock the achievement with 100 percent progress.
            Social.ReportProgress(achId, 100, (bool result) =>
            {
                if (result)
                {
                    Debug.Log("Ach, Successfully reported achievement progress");
                }
                else
                {
                    Debug.Log("Ach, Failed to report achievement");
                }
            });
        }
        public void ShowAchievements()
        {
            if (loggedIn)
            {
                Social.ShowAchievementsUI();
            }
            else
            {
                // The flag makes the UI open once achievements load after this authentication
                // succeeds.
                showAchAfterLoggedIn = true;
                Social.localUser.Authenticate(ProcessAuthentication);
                Debug.Log("Ach, ShowAchievements error, not logged in");
            }
        }
        public void SetAchievementProgress(string achId, float progress)
        {
            // Unlike UnlockAch, progress reported while logged out is dropped, not queued.
            if (!loggedIn)
            {
                return;
            }
            Social.ReportProgress(achId, progress, (bool result) =>
            {
                if (result)
                {
                    Debug.Log("Ach, Successfully reported achievement progress");
                }
                else
                {
                    Debug.Log("Ach, Failed to report achievement");
                }
            });
        }

        public void ShowLeaderboard()
        {
            if (loggedIn)
            {
                Social.ShowLeaderboardUI();
            }
            else
            {
                // Same deferral as ShowAchievements, using its own flag.
                showLeaderAfterLoggedIn = true;
                Social.localUser.Authenticate(ProcessAuthentication);
                Debug.Log("Ach, ShowAchievements error, not logged in");
            }
        }

        public void PublishScoreToLeaderboard(int score)
        {
            // Scores sent before login are discarded.
            if (!loggedIn)
            {
                return;
            }
            Social.ReportScore(score, leaderboardId, (bool result) =>
            {
                if (result)
                {
                    Debug.Log("Leaderboard, Successfully reported score");
                }
                else
                {
                    Debug.Log("Leaderboard, Failed to report score");
                }
            });
        }
    }
}
