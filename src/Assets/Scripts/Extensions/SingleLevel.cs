using System;
using System.Collections.Generic;
using SELDELOR.Achievements;
using Interfaces.Tasks;
using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

[CreateAssetMenu(fileName = "SingleLevel", menuName = "Tasks/SingleLevel", order = 2)]
public class SingleLevel : ScriptableObject
{
    public enum DownloadState
    {
        InBuild,
        Downloaded,
        NotDownloaded,
        NotButShouldBeDownloaded,
        Unknown,
    }

    public enum LevelState
    {
        Locked,
        Active,
        Skipped,
        Completed,
        FinalFinished,
        FinalSkipped,
    }

    public enum Worlds
    {
        Room_01,
        Room_02,
        Room_03,
        Room_04,
        Room_05,
        Room_06,
        Room_07,
        Room_08,
        Room_09,
        Room_10,
        Room_11,
        Room_12,
    }

    [Header("Level Settings")]
    [Tooltip("Vazno da bude unique")]
    public string levelName;

    public string levelTextName;

    public int levelIndex;

    public Worlds levelWorld;

    [Header("Interactables")]
    public List<string> interactablesNames;

    public List<string> zoomZoneNames;

    public List<string> reactionIds;

    [Header("Level Flow")]
    [Reorderable]
    public TaskCollection[] taskCollection;

    [Header("Leaderboard Points")]
    public int maxPoints = 1000;

    public float maxPointsTime = 10;

    public float zeroPointsTime = 600;

    [Space(20)]
    [TextArea(4, 30)]
    public string levelDescription;

    public DownloadState downloadState;

    public LevelState levelState;

    private float levelStartedTime;

    public void SetAllNotCompleted()
    {
        foreach (TaskCollection c in taskCollection)
        {
            if (c == null)
            {
                continue;
            }

            c.isFinished = false;
            foreach (var t in c.tasks)
            {
                t.isCompleted = false;
                foreach (TaskCondition tc in t.conditions)
                {
                    tc.completed = false;
                }
            }
        }
    }


    public void SaveData()
    {
        for (int i = 0; i < taskCollection.Length; i++)
        {
            taskCollection[i].SaveData(levelName + i);
        }
    }

    public void LoadData()
    {
        for (int i = 0; i < taskCollection.Length; i++)
        {
            taskCollection[i].LoadData(levelName + i);
        }
    }


    public void SavePrefabs()
    {
    }

#if UNITY_EDITOR
    public void UnpackPrefabs()
    {
        Addressables.Editor.CustomAddressablesController.UnpackPrefabs(levelWorld.ToString(), levelName);
    }

    public void DeletePrefabs()
    {
        Addressables.Editor.CustomAddressablesController.DeletePrefabsFromScene(levelWorld.ToString(), levelName);
    }

    public void LoadPrefabs()
    {
        Addressables.Editor.CustomAddressablesController.LoadPrefabsToScene(levelWorld.ToString(), levelName);
    }

    public void FocusOnFolder()
    {
        Addressables.Editor.CustomAddressablesController.FocusOnFolder(levelWorld.ToString(), levelName);
    }

    public void DeletePrefabsFromAssets()
    {
        Addressables.Editor.CustomAddressablesController.DeletePrefabsFromAssets(levelWorld.ToString(), levelName);
    }
#endif

    public List<string> GetLabelsForDownload()
    {
        return new List<string>
        {
            levelWorld.ToString(),
            levelWorld + "_" + levelName,
            levelName
        };
    }

    public void SetDownloadState(DownloadState state)
    {
        downloadState = state;
        SaveDownloadState();
    }

    public void ClearDownloadState()
    {
        PlayerPrefs.DeleteKey("LevelDownloadState" + levelWorld + levelName);
    }

    private void SaveDownloadState()
    {
        PlayerPrefs.SetString("LevelDownloadState" + levelWorld + levelName, downloadState.ToString());
    }

    public void LoadDownloadState()
    {
        if (PlayerPrefs.HasKey("LevelDownloadState" + levelWorld + levelName))
        {
            string loadState = PlayerPrefs.GetString("LevelDownloadState" + levelWorld + levelName);
            downloadState = (DownloadState)Enum.Parse(typeof(DownloadState), loadState);
        }
    }

    public void FixAquariumTasks()
    {
        if (taskCollection.Length > 1)
        {
            taskCollection[taskCollection.Length - 2].hintGroup = taskCollection.Length - 2;
            taskCollection[taskCollection.Length - 1].hintGroup = taskCollection.Length - 1;
        }
    }

    public void LevelStarted()
    {
        int index = LevelOrder.instance.GetCurrentLevelIndex();
        if (index >= 9)
        {
        }
    }

    public void LevelCompleted()
    {
        Debug.Log("LevelCompleted: " + levelName);
        var index = LevelOrder.instance.GetCurrentLevelIndex();
        if (index >= 9 && index != 9)
        {
        }

        Debug.Log("Level: " + LevelOrder.instance.GetCurrentLevelIndex());
        Debug.Log("<color=yellow>SETUJE NTH TIME PREDJEN NIVO</color>");
        // podesavanje da se iskoci final dijalog
        LevelDoneDialog.levelDoneState = LevelDoneDialog.LevelDoneState.NthTime;
        {
            // proveravam da nije vec predjen level
            if (levelState != LevelState.Completed)
            {
                // podesavanje da se iskoci final dijalog
                Debug.Log("<color=yellow>SETUJE FIRST TIME PREDJEN NIVO</color>");
                LevelDoneDialog.levelDoneState = LevelDoneDialog.LevelDoneState.FirstTime;


                {
                    var previousScore = PlayerPrefs.GetInt("previousScore", 0);
                    previousScore += GetPoints(GetTimeSpentOnLevel());
                    PlayerPrefs.SetInt("previousScore", previousScore);
                }
            }

            levelState = LevelState.Completed;
            Debug.Log("<color=orange> Level complete </color>" + levelName);
            Debug.Log("<color=orange> Level complete missClicks </color>" + Bg_FinishLevelEvents.instance.missClick);
            Debug.Log("<color=orange> Level complete startTime </color>" +
                      (int)Bg_GameplayTimer.instance.timerLvls[LevelOrder.instance.GetCurrentLevelIndex()]
                          .timerStartingValues);
            Debug.Log("<color=orange> Level complete endTime </color>" + (int)Bg_GameplayTimer.instance.currentTime);
            AchievementsManager.Instance.LevelCompleted(levelName,
                Bg_FinishLevelEvents.instance.missClick,
                (int)Bg_GameplayTimer.instance.timerLvls[LevelOrder.instance.GetCurrentLevelIndex()]
                    .timerStartingValues - (int)Bg_GameplayTimer.instance.currentTime,
                (int)Bg_GameplayTimer.instance.currentTime);
            SkinMnager.Instance.LevelCompleted(levelName);
        }

        LevelOrder.instance.AreAllLevelsCompleted();
        SaveLevelState();
    }

    public void LevelSkipped()
    {
        int index = LevelOrder.instance.GetCurrentLevelIndex();
        if (index >= 9)
        {
        }

        Debug.Log("<color=yellow>SETUJE SKIPPED NIVO</color>");
        // podesavanje da se iskoci final dijalog
        LevelDoneDialog.levelDoneState = LevelDoneDialog.LevelDoneState.Skipped;
        // proveravam da nije vec predjen level
        if (levelState == LevelState.Active)
        {
            levelState = LevelState.Skipped;
            // cuvanje u player pres
            SaveLevelState();
        }
    }

    public void SetLevelActive()
    {
        Debug.Log("<color=magenta>SET LEVEL ACTIVE " + levelName + "</color>");
        levelState = LevelState.Active;
        SaveLevelState();
    }

    public void SetLevelFinalFinished()
    {
        Debug.Log("<color=magenta>SET LEVEL FINAL FINISHED " + levelName + "</color>");
        levelState = LevelState.FinalFinished;
        SaveLevelState();
    }

    public void SetLevelFinalSkipped()
    {
        Debug.Log("<color=magenta>SET LEVEL FINAL FINISHED " + levelName + "</color>");
        if (levelState != LevelState.FinalFinished)
        {
            levelState = LevelState.FinalSkipped;
            SaveLevelState();
        }
    }

    public void SetLevelState(LevelState state)
    {
        Debug.Log("Setting level " + levelName + " state to " + state);
        levelState = state;
        SaveLevelState();
    }


    public void SetLevelActiveIfNotPassed()
    {
        if (levelState == LevelState.Locked)
        {
            levelState = LevelState.Active;
            SaveLevelState();
        }
    }


    public void ClearLevelsState()
    {
        PlayerPrefs.DeleteKey("LevelState" + levelWorld + levelName);
    }

    public string GetLevelUniqueNameDirectly()
    {
        return levelWorld.ToString() + levelName;
    }

    public string GetLevelStateDirectly()
    {
        return PlayerPrefs.GetString("LevelState" + levelWorld + levelName, levelState.ToString());
    }

    public void SetLevelStateDirectly(string state)
    {
        levelState = (LevelState)Enum.Parse(typeof(LevelState), state);
        SaveLevelState();
    }

    public void SaveLevelState()
    {
        PlayerPrefs.SetString("LevelState" + levelWorld + levelName, levelState.ToString());
    }

    public void LoadLevelState()
    {
        if (PlayerPrefs.HasKey("LevelState" + levelWorld + levelName))
        {
            string loadState = PlayerPrefs.GetString("LevelState" + levelWorld + levelName);
            levelState = (LevelState)Enum.Parse(typeof(LevelState), loadState);
        }
    }

    public void SetLevelStartTime()
    {
        levelStartedTime = Time.realtimeSinceStartup;
    }

    public float GetTimeSpentOnLevel()
    {
        return Time.realtimeSinceStartup - levelStartedTime;
    }

    //leaderboard points
    private int[] zeroPointTimes = new[]
    {
        60, 60, 60, 80, 80, 100, 100, 100, 100, 150, 150, 150, 150, 200, 200, 200, 200, 250, 250, 250, 250, 300, 300,
        300, 300, 300, 350, 350, 350, 350, 350, 350, 400, 400, 400, 400, 400, 400, 400, 450, 450, 450, 450, 450, 450,
        450, 450, 450, 450, 500, 500, 500, 500, 500, 500, 500, 500, 500, 500, 550, 550, 550, 550, 550, 550, 550, 550,
        550, 550, 600, 600, 600, 600, 600, 600, 600, 600, 600, 600, 600, 650, 650, 650, 650, 650, 650, 650, 650, 650,
        700, 700, 700, 700, 700, 700, 700, 700, 700, 700, 750, 750, 750, 750, 750, 750, 750, 750, 750, 750, 800, 800,
        800, 800, 800, 800, 800, 800, 800, 800, 850, 850, 850, 850, 850, 850, 850, 850, 850, 850, 900, 900, 900, 900,
        900, 900, 900, 900, 900, 900, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000
    };

    private int[] maxPointAwarded = new[]
    {
        100, 110, 120, 120, 150, 160, 160, 170, 180, 200, 200, 230, 230, 230, 250, 250, 250, 280, 280, 280, 320, 320,
        320, 360, 360, 360, 400, 400, 400, 450, 450, 450, 450, 500, 500, 500, 500, 550, 550, 550, 550, 600, 600, 600,
        600, 650, 650, 650, 650, 700, 700, 700, 700, 750, 750, 750, 750, 800, 800, 800, 800, 850, 850, 850, 850, 900,
        900, 900, 900, 1000, 1000, 1000, 1000, 1000, 1000, 1100, 1100, 1100, 1100, 1100, 1200, 1200, 1200, 1200, 1200,
        1300, 1300, 1300, 1300, 1300, 1400, 1400, 1400, 1400, 1400, 1500, 1500, 1500, 1500, 1500, 1600, 1600, 1600,
        1600, 1600, 1700, 1700, 1700, 1700, 1700, 1800, 1800, 1800, 1800, 1800, 1900, 1900, 1900, 1900, 1900, 2000,
        2000, 2000, 2000, 2000, 2200, 2200, 2200, 2200, 2200, 2200, 2400, 2400, 2400, 2400, 2400, 2400, 2600, 2600,
        2600, 2600, 2600, 2600, 2800, 2800, 2800, 2800, 2800, 2800, 3000
    };


    public int GetPoints(float secondsUsed)
    {
        if (LevelOrder.instance != null && LevelOrder.instance.GetActiveLevelIndex() + 1 < 150)
        {
            zeroPointsTime = zeroPointTimes[LevelOrder.instance.GetActiveLevelIndex()];
            maxPoints = maxPointAwarded[LevelOrder.instance.GetActiveLevelIndex()];
        }


        if (secondsUsed < maxPointsTime)
            return maxPoints;

        if (secondsUsed > zeroPointsTime)
            return 0;

        float result = ((secondsUsed - zeroPointsTime) * maxPoints / (maxPointsTime - zeroPointsTime));

        result += Random.Range(0, 10);
        if (result > maxPoints)
        {
            result = maxPoints - Random.Range(0, 10);
        }
        else if (result < 10f)
        {
            result = 10f;
        }

        return (int)result;
    }
}
