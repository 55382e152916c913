/*
 * Holds the achievement profile and the achievement rows in the scene, and routes gameplay events
 * into them. Awake sets the static Instance and loads or creates the JSON profile. Start gathers
 * every AchievementController, inactive ones included, and calls Setup on each, so counting calls
 * must come after Start. CompleteActions serves rows that have no condition; LevelCompleted serves
 * rows that have a level condition. Both write progress through CurrentStat and raise the
 * completion indicators when a row finishes. CompleteActions saves only when a row changed, while
 * LevelCompleted always saves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELDELOR.Achievements
{
    /// <summary>
    /// Saved progress for one achievement row, matched to its controller by id.
    /// </summary>
    [System.Serializable]
    public class AchievementData
    {
        public string id;
        public int currentStat;
        public bool rewardCollected;
    }

    /// <summary>
    /// Completion counter per level name, read by CompleteSameLevelTimes rows.
    /// </summary>
    [System.Serializable]
    public class LevelData
    {
        public string id;
        public int count;
    }

    /// <summary>
    /// Root object that JsonUtility writes to achievements.dat; a freshly created profile has
    /// isFirstPlay set to true.
    /// </summary>
    [System.Serializable]
    public class AchievementProfile
    {
        public List<AchievementData> achiData;
        public List<string> uniqueInteractableObject;
        public List<LevelData> levelData;
        public bool isFirstPlay;
    }

    // Keeps the achievement progress (achievements.dat), counts the gameplay actions into the achievement rows and shows the completion toast.
    public class AchievementsManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. Controllers reach the shared profile and SaveData through it.
        /// </summary>
        public static AchievementsManager Instance;

        public enum AchievementType
        {
            AnyAction,
            CharacterInteraction,
            ClickAnywhere,
            LevelFailed,
            MinigameCompleted,
            MonsterInteraction,
            TriggerMissclickAnimation,
            UseHint,
            UseItem
        }

        public enum AchievementCondition
        {
            None,                        // every action of the row's type counts
            CompleteLevel,               // every completed level counts
            CompleteLevelMaxMissClicks,  // a level completed with at most ConditionStat miss clicks counts
            CompleteLevelMaxSeconds,     // a level completed in at most ConditionStat seconds counts
            CompleteLevelMinSecondsLeft, // a level completed with at least ConditionStat seconds left counts
            CompleteSameLevelTimes       // a level completed for the ConditionStat-th time counts
        }

        public GameObject achievementIconIndicator;
        public GameObject achievementIconIndicatorExtras;

        /// <summary>
        /// Set true whenever any row completes; this class never sets it back to false.
        /// </summary>
        public bool gamePlayAchievement;

        public AchievementProfile achievementSaveData;

        /// <summary>
        /// Filled in Start; null before that.
        /// </summary>
        List<AchievementController> achievements;

        string SaveFilePath
        {
            get { return Application.persistentDataPath + "/achievements.dat"; }
        }

        /// <summary>
        /// Loading in Awake makes the profile exist before any controller's Setup, which runs from
        /// this Start.
        /// </summary>
        void Awake()
        {
            Instance = this;
            LoadData();
        }

        void Start()
        {
            // The true argument includes inactive objects, so rows in hidden panels are found too.
            achievements = new List<AchievementController>(FindObjectsOfType<AchievementController>(true));

            for (int i = 0; i < achievements.Count; i++)
            {
                achievements[i].Setup();
            }

            // Saves once, so records that Setup created are written even if no progress happens.
            SaveData();
        }

        /// <summary>
        /// Adds amount to every unfinished row of this type that has no condition. Example: UseHint
        /// rows at 4/5 and 1/3 with amount 1 become 5/5 and 2/3. The first completes, and the
        /// indicator fires once per call however many rows complete.
        /// </summary>
        public void CompleteActions(AchievementType type, int amount = 1)
        {
            bool changed = false;
            bool completed = false;

            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].AchiType != type || achievements[i].ConditionType != AchievementCondition.None || achievements[i].IsCompleted)
                    continue;

                achievements[i].CurrentStat += amount;
                changed = true;

                if (achievements[i].IsCompleted)
                    completed = true;
            }

            if (completed)
                AchievementCompleted();

            if (changed)
                SaveData();
        }

        /// <summary>
        /// The level is counted first, so CompleteSameLevelTimes sees the new total. Rows are
        /// checked regardless of AchiType, and each unfinished row whose condition holds gains
        /// exactly 1; rows with None fall to the default branch and never match.
        /// </summary>
        public void LevelCompleted(string levelName, int missClicks, int secondsSpent, int secondsLeft)
        {
            LevelData levelData = achievementSaveData.levelData.Find(x => x.id.Equals(levelName));
            if (levelData == null)
            {
                levelData = new LevelData { id = levelName };
                achievementSaveData.levelData.Add(levelData);
            }
            levelData.count++;

            Debug.Log("Achievements - level " + levelName + " completed " + levelData.count + " times, missClicks " + missClicks + ", seconds spent " + secondsSpent + ", seconds left " + secondsLeft);

            bool completed = false;

            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].IsCompleted)
                    continue;

                bool conditionMet;
                switch (achievements[i].ConditionType)
                {
                    case AchievementCondition.CompleteLevel:
                        conditionMet = true;
                        break;
                    case AchievementCondition.CompleteLevelMaxMissClicks:
                        conditionMet = missClicks <= achievements[i].ConditionStat;
                        break;
                    case AchievementCondition.CompleteLevelMaxSeconds:
                        conditionMet = secondsSpent <= achievements[i].ConditionStat;
                        break;
                    case AchievementCondition.CompleteLevelMinSecondsLeft:
                        conditionMet = secondsLeft >= achievements[i].ConditionStat;
                        break;
                    case AchievementCondition.CompleteSameLevelTimes:
                        // Equality, not "at least": with ConditionStat 3, only the third
                        // completion of a given level counts, so each distinct level can add 1.
                        conditionMet = levelData.count == achievements[i].ConditionStat;
                        break;
                    default:
                        conditionMet = false;
                        break;
                }

                if (!conditionMet)
                    continue;

                achievements[i].CurrentStat++;

                if (achievements[i].IsCompleted)
                    completed = true;
            }

            if (completed)
                AchievementCompleted();

            // Saves even when no row changed, because the level counter itself changed.
            SaveData();
        }

        /// <summary>
        /// Shows both indicator objects and asks AchievementsGameplay to display the completion
        /// toast.
        /// </summary>
        void AchievementCompleted()
        {
            Debug.Log("Achievement completed");

            achievementIconIndicator.SetActive(true);
            achievementIconIndicatorExtras.SetActive(true);

            gamePlayAchievement = true;
            AchievementsGameplay.instance.ShowGameplayAchievement();
        }

        /// <summary>
        /// A missing file produces an empty profile that is written at once; an existing file is
        /// parsed as it stands.
        /// </summary>
        void LoadData()
        {
            if (System.IO.File.Exists(SaveFilePath))
            {
                achievementSaveData = JsonUtility.FromJson<AchievementProfile>(System.IO.File.ReadAllText(SaveFilePath));
            }
            else
            {
                achievementSaveData = new AchievementProfile
                {
                    achiData = new List<AchievementData>(),
                    uniqueInteractableObject = new List<string>(),
                    levelData = new List<LevelData>(),
                    isFirstPlay = true
                };

                SaveData();
            }
        }

        public void SaveData()
        {
            // Overwrites the whole file with the current profile.
            System.IO.File.WriteAllText(SaveFilePath, JsonUtility.ToJson(achievementSaveData));
        }
    }
}
