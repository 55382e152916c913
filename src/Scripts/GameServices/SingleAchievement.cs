/*
 * Holds one achievement's settings and progress as an asset. Progress is kept in PlayerPrefs as
 * the JSON of its serialized fields, under a key built from "AchievementSaved" plus the
 * AchievementName, so two assets with the same name share one entry. OnEnable overwrites the
 * fields from that JSON, while OnDisable and each progress change write it back, and
 * ResetAchievement deletes it. Counted progress goes through StepCompleted. Timed progress goes
 * through TimedStepCompleted, which keeps timestamps in memory. Completion is reported to
 * EventLoggingController whenever an instance of it exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameServices
{
    [CreateAssetMenu(fileName = "achievement", menuName = "GameServices/Create Achievement", order = 0)]
    public class SingleAchievement : ScriptableObject
    {
        public enum AchievementName
        {
            USE_HINT_3_TIMES,
            USE_HINT_6_TIMES,
            USE_HINT_9_TIMES,
            USE_SKIP_1_TIME,
            USE_SKIP_3_TIMES,
            USE_SKIP_5_TIMES,
            WATCH_5_REWARDED_VIDEOS,
            WATCH_10_REWARDED_VIDEOS,
            WATCH_20_REWARDED_VIDEOS,
            WATCH_50_REWARDED_VIDEOS,
            COMPLETE_10_LEVELS,
            COMPLETE_50_LEVELS,
            COMPLETE_100_LEVELS,
            COMPLETE_ALL_LEVELS,
            TUTORIAL_COMPLETED,
            FINISH_3_LEVELS_IN_10_MINUTES,
            FINISH_5_LEVELS_IN_10_MINUTES,
            FINISH_10_MINIGAMES,
            FINISH_30_MINIGAMES,
            FINISH_50_MINIGAMES,
            COLLECT_50_ITEMS
        }
        /// <summary>
        /// Selects which controller event advances the entry. Several AchievementName tiers can
        /// share one type and differ only in their steps.
        /// </summary>
        public enum AchievementType
        {
            TUTORIAL_COMPLETED,
            USE_HINT_X_TIMES, // USE_HINT_X_TIMES = 3,6,9,
            USE_SKIP_X_TIMES, // USE_SKIP_X_TIMES = 1,3,5,
            WATCH_VIDEO_X_TIMES, // WATCH_VIDEO_X_TIMES = 5,10,20,50,
            COMPLETE_X_LEVELS, // COMPLETE_X_LEVELS = 10,50,100
            COMPLETE_ALL_LEVELS, // COMPLETE_ALL_LEVELS
            FINISH_X_LEVELS_IN_Y_MINUTES, // FINISH_X_LEVELS_IN_Y_MINUTES = XLevelsYMinutes (3 in 10, 5 in 10)
            FINISH_X_MINIGAMES,
            COLLECT_X_ITEMS
        }

        [Header("AchievementData")]
        [SerializeField] public bool isIncremental;
        [SerializeField] public string googleAchId;
        [SerializeField] public string appleAchId;
        [SerializeField] public string steamAchId;
        public AchievementName achievementName;
        public AchievementType achievementType;
        /// <summary>
        /// For timed types, this is the number of levels that must fall inside the numberOfMinutes
        /// window.
        /// </summary>
        public int steps;
        public int stepsCompleted;
        public bool achievementDone;
        [Header("FINISH_X_LEVELS_IN_Y_MINUTES")]
        public int numberOfMinutes;

        public void ResetAchievement()
        {
            achievementDone = false;
            stepsCompleted = 0;
            PlayerPrefs.DeleteKey("AchievementSaved" + achievementName.ToString());
        }
        private void OnEnable()
        {
            // FromJsonOverwrite keeps this asset object but replaces its serialized fields with
            // the saved values, including steps and the ids.
            if (PlayerPrefs.HasKey("AchievementSaved" + achievementName.ToString()))
                JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString("AchievementSaved" + achievementName.ToString()), this);
        }
        private void OnDisable()
        {
            SaveAchievement();
        }
        void SaveAchievement()
        {
            PlayerPrefs.SetString("AchievementSaved" + achievementName.ToString(), JsonUtility.ToJson(this));
        }
        public void StepCompleted(int numberOfSteps)
        {
            if (achievementDone)
                return;

            if (isIncremental)
            {
                // Example: with steps 10 and stepsCompleted 9, one more step gives 10 >= 10 and
                // marks the entry done. With numberOfSteps above 1, the count can pass steps.
                stepsCompleted += numberOfSteps;
                float progress = ((float)stepsCompleted / (float)steps);

                if (stepsCompleted >= steps)
                {
                    achievementDone = true;
                    if (EventLoggingController.instance != null)
                    {
                        EventLoggingController.instance.LogAchievementCompleted(achievementName.ToString());
                    }
                }
            }
            else // TUTORIAL_COMPLETED or unknown
            {
                // Non-incremental entries complete on their first step, whatever steps is set to.
                UnlockAchievement();
            }
            SaveAchievement();
        }

        /// <summary>
        /// Private and of type DateTime, so JsonUtility does not save it. Timed progress is lost
        /// whenever the asset is reloaded.
        /// </summary>
        List<DateTime> timesOfSteps = new List<DateTime>();

        public void TimedStepCompleted(int i)
        {
            if (achievementDone)
                return;

            if(timesOfSteps == null)
            {
                timesOfSteps = new List<DateTime>();
            }

            timesOfSteps.Add(DateTime.Now);

            CheckTimedAchievement();
        }

        private void CheckTimedAchievement()
        {
            // The window can only be measured once at least steps timestamps exist.
            if (timesOfSteps.Count < steps)
                return;

            int currentTimeIndex = timesOfSteps.Count;
            // Compares the newest timestamp with the one steps-1 entries earlier. With steps 3 and
            // times at 0, 4 and 9 minutes, the span is 9 minutes, which unlocks when
            // numberOfMinutes is 10.
            TimeSpan timeSpan = timesOfSteps[currentTimeIndex - 1].Subtract(timesOfSteps[currentTimeIndex - steps]);

            if (timeSpan.TotalMinutes <= numberOfMinutes)
            {
                UnlockAchievement();
            }
        }

        public void UnlockAchievement()
        {
            // Marks the entry done and saves it without checking achievementDone, so callers test
            // that flag first.
            achievementDone = true;
            SaveAchievement();

            if (EventLoggingController.instance != null)
            {
                EventLoggingController.instance.LogAchievementCompleted(achievementName.ToString());
            }
        }

        private void IncrementAchievement(int numberOfSteps)
        {
            CustomGoogleGameCenterController.instance.IncrementAchievement(googleAchId, numberOfSteps);
        }

        private void SetAchievementProgress(float progress)
        {
        }
    }
}
