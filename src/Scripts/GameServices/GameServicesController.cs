/*
 * Routes game events to achievement assets. Each counted event scans the achievements list and
 * advances every entry of the matching type by one step, so several tiers of one type progress
 * together (for example, separate hint achievements for 3, 6 and 9 uses). One-off events such as
 * the tutorial or finishing all levels unlock only the first matching entry and then stop.
 * LevelComplete feeds two types at once: counted level totals and the timed levels-within-minutes
 * achievements. Awake exposes the component through the static instance, and achievements must be
 * assigned before any event fires, because a null list throws on Count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameServices
{
    public class GameServicesController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so other scripts must not call through it before this object has woken.
        /// </summary>
        public static GameServicesController instance;
        public List<SingleAchievement> achievements;

        /// <summary>
        /// Clears the progress of every listed achievement and deletes each saved PlayerPrefs
        /// entry. The next save writes a fresh entry.
        /// </summary>
        public void ResetAllAchievements()
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                achievements[i].ResetAchievement();
            }
        }

        private void Awake()
        {
            instance = this;
        }
        public void Initialize()
        {
        }
        #region Events
        /// <summary>
        /// Funtion triggered when hint is used
        /// </summary>
        public void HintUsed()
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].achievementType == SingleAchievement.AchievementType.USE_HINT_X_TIMES)
                {
                    // StepCompleted returns at once for entries already done, so events after
                    // completion change nothing.
                    achievements[i].StepCompleted(1);
                }
            }
        }
        public void SkipUsed()
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].achievementType == SingleAchievement.AchievementType.USE_SKIP_X_TIMES)
                {
                    achievements[i].StepCompleted(1);
                }
            }
        }
        public void RewardedVideoWatched()
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].achievementType == SingleAchievement.AchievementType.WATCH_VIDEO_X_TIMES)
                {
                    achievements[i].StepCompleted(1);
                }
            }
        }
        public void MiniGameCompleted()
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].achievementType == SingleAchievement.AchievementType.FINISH_X_MINIGAMES)
                {
                    achievements[i].StepCompleted(1);
                }
            }
        }
        public void ItemCollected()
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].achievementType == SingleAchievement.AchievementType.COLLECT_X_ITEMS)
                {
                    achievements[i].StepCompleted(1);
                }
            }
        }
        public void TutorialCompleted()
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].achievementType == SingleAchievement.AchievementType.TUTORIAL_COMPLETED)
                {
                    // UnlockAchievement does not check achievementDone, so a repeat event unlocks
                    // and logs the same entry again.
                    achievements[i].UnlockAchievement();
                    // Returning after the first match means only one tutorial entry in the list is
                    // ever unlocked.
                    return;
                }
            }
        }

        public void AllLevelsCompleted()
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].achievementType == SingleAchievement.AchievementType.COMPLETE_ALL_LEVELS)
                {
                    achievements[i].UnlockAchievement();
                    // As with the tutorial, only the first COMPLETE_ALL_LEVELS entry is unlocked.
                    return;
                }
            }
        }

        public void LevelComplete()
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].achievementType == SingleAchievement.AchievementType.COMPLETE_X_LEVELS)
                {
                    achievements[i].StepCompleted(1);
                }
                else if (achievements[i].achievementType == SingleAchievement.AchievementType.FINISH_X_LEVELS_IN_Y_MINUTES)
                {
                    // Timed entries record a timestamp instead of adding to a count.
                    // SingleAchievement then tests whether the latest steps timestamps fall within
                    // numberOfMinutes.
                    achievements[i].TimedStepCompleted(1);
                }
            }
        }

        #endregion

        public void SendScoreToLeaderboard(int score)
        {
        }
        public void ShowAchievements()
        {
        }
        public void ShowLeaderboard()
        {
        }

        public void LoadGameProgress()
        {
        }

        public void SaveGameProgress()
        {
        }
    }
}
