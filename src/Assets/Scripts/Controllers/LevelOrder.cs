/*
 * Orders the game's levels, tracks which one progress has reached and which one is being played,
 * and drives loading, finishing, skipping, restarting and leaving them. At Start a stored JSON
 * list of level names reorders defaultLevels, GenerateLevels builds finalLevels grouped by saved
 * state and picks activeLevelIndex, and ContinueLoading spawns that level. Finish and skip arrive
 * as reactions on ReactionController's hint event; they mark the started level, move progress
 * forward and show the level-done dialog after a delay. Dialog callbacks then load the next level,
 * go home or show the all-levels dialog, mostly through a one-second Invoke behind the loading
 * panel. Every index field points into finalLevels, and LevelManager.LoadLevel receives it plus
 * one as a 1-based level number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BG.FirebaseAnalytics;
using Controllers;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;

public class LevelOrder : MonoBehaviour
{
    public LevelManager levelManager;
    public UnityEngine.AddressableAssets.AssetLabelReference labelToTag;

    public static int lastPlayed;
    /// <summary>
    /// Static flag set when a finish or skip of the active level finds no later entry in
    /// finalLevels.
    /// </summary>
    public static bool allLevelsFinished;

    public string[] passedLevelDetail;

    /// <summary>
    /// Inspector list of every level; SortLevelsByOrder replaces it with a new list holding only
    /// levels whose name appears in the stored order.
    /// </summary>
    public LevelsReordable defaultLevels;
    /// <summary>
    /// Play order built by GenerateLevels: completed and skipped levels, then one active level,
    /// then final-state levels, then locked ones; all index fields point into this list.
    /// </summary>
    public List<SingleLevel> finalLevels;
    /// <summary>
    /// Copy of defaultLevels taken before reordering, so the matching loop can read the old entries
    /// while the new list fills.
    /// </summary>
    private List<SingleLevel> unsortedLevels;

    /// <summary>
    /// Points at the most recently constructed LevelOrder; set in the constructor rather than in
    /// Awake.
    /// </summary>
    public static LevelOrder instance;
    public static bool goBackToLevelSelect;
    /// <summary>
    /// Set when a level done dialog closes after replaying an earlier level, just before the level
    /// select dialog is shown.
    /// </summary>
    public bool backToLevelSelect;

    /// <summary>
    /// True when the level being played is the one progress has reached; decides whether finishing
    /// it moves progress on or only unlocks the next entry.
    /// </summary>
    private bool isActiveLevelPlaying = true;

    /// <summary>
    /// Set once GenerateLevels has placed an active or final-state level; when still false,
    /// ContinueLoading promotes the first locked level instead.
    /// </summary>
    bool foundActive;
    /// <summary>
    /// Index in finalLevels of the level progress has reached.
    /// </summary>
    int activeLevelIndex;

    /// <summary>
    /// Index in finalLevels of the level the player actually started, which differs from
    /// activeLevelIndex when replaying.
    /// </summary>
    int startedLevelIndex;

    [Header("Test Mode")]
    public bool unlockAllLevels;
    public bool loadFromScene;

    public TextMeshProUGUI levelText;
    public Animator cameraAnimator;
    public Animator playSectionAnimator;

    [Serializable]
    public class LevelsOrderList
    {
        public List<string> levelNames;

        public string GetJson()
        {
            var json = JsonUtility.ToJson(this);
            // Logs the JSON only outside play mode, e.g. when the default order is built in the
            // editor.
            if (!Application.isPlaying) Debug.Log("levels_json " + json);
            return json;
        }

        public void LoadFromJson(string json)
        {
            // Overwrites this instance in place; fields absent from the JSON keep their current
            // values.
            JsonUtility.FromJsonOverwrite(json, this);
        }
    }

    Coroutine _checkAllLevelsDownloadState;
    
    public LevelOrder()
    {
        instance = this;
    }

    /// <summary>
    /// ContextMenu makes this runnable from the inspector; names are 1-based in finalLevels order,
    /// so the third entry gets "3".
    /// </summary>
    [ContextMenu("GenerateLevelIndexes")]
    public void GenerateLevelIndexes()
    {
        int c = 0;
        foreach (var item in finalLevels)
        {
            c++;

            item.levelTextName = c.ToString();
        }
    }

    /// <summary>
    /// Changes only the in-memory state, unlike ResetLevelProgress, which also persists it; needs
    /// at least one level because index 0 is set unconditionally.
    /// </summary>
    public void LockAllLevelsAfterFirst()
    {
        Debug.Log("<color=white>LOCK ALL LEVELS AFTER FIRST</color>");
        for (int i = 1; i < defaultLevels.Length; i++)
        {
            defaultLevels[i].levelState = SingleLevel.LevelState.Locked;
        }

        defaultLevels[0].levelState = SingleLevel.LevelState.Active;
    }

    /// <summary>
    /// Persists Locked for every level but the first and Active for the first, then
    /// GenerateLevels(true) rebuilds finalLevels and spawns level one before the level dialog, if
    /// open, is told.
    /// </summary>
    public void ResetLevelProgress()
    {
        for (int i = 1; i < defaultLevels.Length; i++)
        {
            defaultLevels[i].levelState = SingleLevel.LevelState.Locked;
            defaultLevels[i].SetLevelStateDirectly("Locked");
        }

        defaultLevels[0].levelState = SingleLevel.LevelState.Active;
        defaultLevels[0].SetLevelStateDirectly("Active");

        GenerateLevels(true);

        if (ChooseLevelDialog.instance != null)
        {
            ChooseLevelDialog.instance.UserResetLevels();
        }
    }
    
    /// <summary>
    /// Sets the in-memory state only; finalLevels is not rebuilt here.
    /// </summary>
    public void UnLockAllLevels()
    {
        Debug.Log("<color=white>UNLOCK ALL LEVELS</color>");
        
        for (int i = 0; i < defaultLevels.Length; i++)
        {
            defaultLevels[i].levelState = SingleLevel.LevelState.Completed;
        }
    }

    void Awake()
    {
        // Keeps this component, and the level state it holds, alive across scene loads.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        // Reorders levels and spawns the active one, then listens for hint reactions that report
        // finishing or skipping.
        SortLevelsByOrder(true);
        ReactionController.instance.hint.AddListener(LevelFinishedReaction);
    }
    
    /// <summary>
    /// Example: stored order ["B","A"] with defaultLevels [A,B,C] yields [B,A]; C is left out, and
    /// a name matched by two levels adds both.
    /// </summary>
    void SortLevelsByOrder(bool loadLevelAfterGenerate)
    {
        var order = new LevelsOrderList();
        // With nothing stored, the fallback is the current inspector order, so the reorder leaves
        // the list unchanged.
        var json = PlayerPrefs.GetString("DefaultLevelOrder", GetDefaultLevelOrder());
        
        
        order.LoadFromJson(json);

        unsortedLevels = new List<SingleLevel>();

        for (int i = 0; i < defaultLevels.Length; i++)
        {
            unsortedLevels.Add(defaultLevels[i]);
        }

        defaultLevels = new LevelsReordable();

        for (int i = 0; i < order.levelNames.Count; i++)
        {
            for (int j = 0; j < unsortedLevels.Count; j++)
            {
                if (order.levelNames[i] == unsortedLevels[j].levelName)
                {
                    defaultLevels.Add(unsortedLevels[j]);
                }
            }
        }

        GenerateLevels(loadLevelAfterGenerate);
    }

    /// <summary>
    /// Serializes the names of defaultLevels in their current order, which is what the stored order
    /// is compared against.
    /// </summary>
    public string GetDefaultLevelOrder()
    {
        var order = new LevelsOrderList();

        order.levelNames = new List<string>();

        for (int i = 0; i < defaultLevels.Length; i++)
        {
            order.levelNames.Add(defaultLevels[i].levelName);
        }

        return order.GetJson();
    }

    /// <summary>
    /// Both fetch outcomes re-read the stored order and rebuild finalLevels without spawning a
    /// level.
    /// </summary>
    public void FetchLevelOrderCompleted()
    {
        SortLevelsByOrder(false);
    }
    
    public void FetchLevelOrderFailed()
    {
        SortLevelsByOrder(false);
    }

    public int GetActiveLevelIndex()
    {
        return activeLevelIndex;
    }

    /// <summary>
    /// Returns the started level, not the active one; after a replay these differ.
    /// </summary>
    public int GetCurrentLevelIndex()
    {
        return startedLevelIndex;
    }
    
    /// <summary>
    /// Example: saved states [Completed, Locked, Completed, Active] give finalLevels [0, 2, 3, 1]
    /// with activeLevelIndex 2, so finalLevels order can differ from defaultLevels order.
    /// </summary>
    public void GenerateLevels(bool loadLevelAfterGenerate)
    {
        finalLevels = new List<SingleLevel>();

        for (int i = 0; i < defaultLevels.Length; i++)
        {
            // Saved state is loaded first, so unlockAllLevels overrides whatever was stored.
            defaultLevels[i].LoadLevelState();
            if (unlockAllLevels)
            {
                defaultLevels[i].levelState = SingleLevel.LevelState.Completed;
            }
        }

        for (int i = 0; i < defaultLevels.Length; i++)
        {
            if (defaultLevels[i].levelState == SingleLevel.LevelState.Completed || defaultLevels[i].levelState == SingleLevel.LevelState.Skipped)
            {
                finalLevels.Add(defaultLevels[i]);
            }
        }

        // Only the first Active level is taken; any later Active level is not added to
        // finalLevels.
        for (int i = 0; i < defaultLevels.Length; i++)
        {
            if (defaultLevels[i].levelState == SingleLevel.LevelState.Active)
            {
                finalLevels.Add(defaultLevels[i]);
                foundActive = true;
                activeLevelIndex = finalLevels.Count - 1;
                break;
            }
        }

        // A final-state level at the last default position becomes the active entry; elsewhere it
        // is added and then turned back into Completed or Skipped, so the Locked pass below cannot
        // add it twice.
        for (int i = 0; i < defaultLevels.Length; i++)
        {
            if (defaultLevels[i].levelState == SingleLevel.LevelState.FinalFinished
                || defaultLevels[i].levelState == SingleLevel.LevelState.FinalSkipped)
            {
                finalLevels.Add(defaultLevels[i]);

                if (i == defaultLevels.Length - 1)
                {
                    foundActive = true;
                    activeLevelIndex = finalLevels.Count - 1;
                    break;
                }
                else
                {
                    if (defaultLevels[i].levelState == SingleLevel.LevelState.FinalFinished)
                        defaultLevels[i].SetLevelState(SingleLevel.LevelState.Completed);
                    else
                        defaultLevels[i].SetLevelState(SingleLevel.LevelState.Skipped);
                }
            }
        }

        for (int i = 0; i < defaultLevels.Length; i++)
        {
            if (defaultLevels[i].levelState == SingleLevel.LevelState.Locked)
            {
                finalLevels.Add(defaultLevels[i]);
            }
        }

        if (loadLevelAfterGenerate)
        {
            ContinueLoading();
        }
    }

    void StartCheckAllLevelsDownloadState()
    {
    }
    
    /// <summary>
    /// Checks each level's download state in turn, waiting for one check to finish before starting
    /// the next.
    /// </summary>
    IEnumerator CheckAllLevelsDownloadState()
    {
        for (int i = 0; i < defaultLevels.Length; i++)
        {
            yield return StartCoroutine(
                AssetManagementController.instance.CheckLevelDownloadState(defaultLevels[i],
                    Addressables.MergeMode.Union));
        }

        yield return null;
    }

    public void ContinueLoading()
    {
        Debug.Log("Loading.. ContinueAfterDownloadCheck");

        // Locked levels sit at the end of finalLevels, so the first one found is the earliest
        // locked level; with none, activeLevelIndex keeps its previous value.
        if (!foundActive)
        {
            foundActive = true;
            for (int i = 0; i < finalLevels.Count; i++)
            {
                if (finalLevels[i].levelState == SingleLevel.LevelState.Locked)
                {
                    activeLevelIndex = i;
                    finalLevels[i].SetLevelActive();
                    break;
                }
            }
        }

        if (!loadFromScene)
        {
            SpawnActiveLevel();
        }
        else
        {
            LoadLevelFromScene();
        }

        // Reports a successful load after either spawn path.
        AssetManagementController.instance.LevelsLoaded(true);
    }

    /// <summary>
    /// Blocks input for the delay, then raises "Finish level" on the same hint event, which
    /// re-enters LevelFinishedReaction.
    /// </summary>
    IEnumerator WaitAndFinishLevel(float delay)
    {
        InputManager.instance.DisableInputsForDuration(delay);
        Debug.Log("WaitAndFinishLevel");
        yield return new WaitForSeconds(delay);
        ReactionController.instance.hint.Invoke("Finish level", ReactionObject.CompletionType.Normal);
    }

    /// <summary>
    /// Only Normal completions are handled; the two aquarium reactions just delay and re-raise as
    /// "Finish level".
    /// </summary>
    void LevelFinishedReaction(string reactionId, ReactionObject.CompletionType completionType)
    {
        if (reactionId == "AquariumDoneScene" && completionType == ReactionObject.CompletionType.Normal)
        {
            StartCoroutine(WaitAndFinishLevel(2.9f));
        }
        else if (reactionId == "AquariumDone" && completionType == ReactionObject.CompletionType.Normal)
        {
            StartCoroutine(WaitAndFinishLevel(2.50f));
        }
        else if (reactionId == "Finish level" && completionType == ReactionObject.CompletionType.Normal)
        {
            // Input, asset bar and hint hand are released before the dialog coroutine, which shows
            // the done dialog 0.1 s later.
            LevelDoneDialog.levelIndex = GetCurrentLevelIndex();
            
            Debug.Log("LevelFinishedReaction");
            InputManager.instance.ForceRelease();
            AssetBar.instance.Deselect(false, true);
            HintHandController.instance.LevelFinished();
            LevelManager.levelFinished.Invoke();

            StartCoroutine(WaitAndShowLevelDoneDialog(0.1f));
            finalLevels[startedLevelIndex].LevelCompleted();

            // Example: with five entries and activeLevelIndex 4, the last level is done and
            // allLevelsFinished is set; at index 2 the index becomes 3 and that level is
            // activated. A replayed earlier level only activates the entry after it if it has not
            // been passed.
            if (isActiveLevelPlaying)
            {
                if (activeLevelIndex == finalLevels.Count - 1)
                {
                    Debug.Log("all levels finished what now?");
                    allLevelsFinished = true;
                }
                else
                {
                    activeLevelIndex++;
                    finalLevels[activeLevelIndex].SetLevelActive();
                }
            }
            else
            {
                if (startedLevelIndex != finalLevels.Count - 1)
                {
                    finalLevels[startedLevelIndex + 1].SetLevelActiveIfNotPassed();
                }
            }
        }
        else if (reactionId == "Level Skipped" && completionType == ReactionObject.CompletionType.Normal)
        {
            Debug.Log("LevelSkippedReaction");
            InputManager.instance.ForceRelease();
            AssetBar.instance.Deselect(false, true);
            HintHandController.instance.LevelFinished();
            LevelDoneDialog.levelIndex = startedLevelIndex;

            StartCoroutine(WaitAndShowLevelDoneDialog(3));
            finalLevels[startedLevelIndex].LevelSkipped();

            if (isActiveLevelPlaying)
            {
                if (activeLevelIndex == finalLevels.Count - 1)
                {
                    Debug.Log("all levels finished what now?");
                    allLevelsFinished = true;
                }
                else
                {
                    activeLevelIndex++;
                    finalLevels[activeLevelIndex].SetLevelActive();
                }
            }
            else
            {
                if (startedLevelIndex != finalLevels.Count - 1)
                {
                    finalLevels[startedLevelIndex + 1].SetLevelActiveIfNotPassed();
                }
            }
        }
    }

    /// <summary>
    /// Zoom zones close and the camera recenters before the wait, and input stays blocked for the
    /// whole wait.
    /// </summary>
    IEnumerator WaitAndShowLevelDoneDialog(float waitTime)
    {
        ZoomZoneController.instance.CloseAllZoomZones(null, true, true);
        CameraMoveController.instance.ResetCameraPositionAndZoomToMiddle();
        InputManager.instance.DisableInputsForDuration(waitTime);
        yield return new WaitForSeconds(waitTime);
        UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
        UIManager.instance.showDialog.Invoke(DialogIDs.LevelDone);

        SoundManager.instance.FadeOutSound(SoundItem.lms_gameplay_01, .3f);
        SoundManager.instance.PlaySound(SoundItem.win_stinger_fx);
        
        Debug.Log("<color=cyan> Tester lvl win </color>" + LevelManager.instance._tmplvL.ToString());
        // Example: _tmplvL 7 logs "lv_7_finished_win"; this runs for skips as well as finishes.
        FirebaseAnalyticsEvents.LogDependentEvent("lv_"+LevelManager.instance._tmplvL.ToString()+"_finished_win", FirebaseAnalyticsEvents.LogType.Regular_Or_Ftu, FirebaseAnalyticsEvents.Suffix.none);
    }

    /// <summary>
    /// Finds the level already in the scene within finalLevels and makes it active; if it is not
    /// found, activeLevelIndex is unchanged, and nothing loads when the scene holds no level.
    /// </summary>
    void LoadLevelFromScene()
    {
        if (levelManager.singleLevel != null)
        {
            for (int i = 0; i < finalLevels.Count; i++)
            {
                if (finalLevels[i] == levelManager.singleLevel)
                {
                    activeLevelIndex = i;
                    finalLevels[activeLevelIndex].SetLevelActive();
                }
            }

            levelManager.DestroyCurrent();
            CameraMoveController.instance.ReturnToDefault();

            levelManager.LoadLevel(activeLevelIndex + 1, LevelManager.TypeOfLoading.FromScene);
        }
    }

    /// <summary>
    /// Replaces any current level with the active one and shows its 1-based number, e.g. index 0
    /// reads "Level 1".
    /// </summary>
    public void SpawnActiveLevel()
    {
        Debug.Log("SPAWN ACTIVE!");
        if (levelManager.singleLevel != null)
        {
            levelManager.DestroyCurrent();
        }

        CameraMoveController.instance.ReturnToDefault();

        levelManager.singleLevel = finalLevels[activeLevelIndex];
        levelManager.LoadLevel(activeLevelIndex + 1, LevelManager.TypeOfLoading.FromScene);
        
        levelText.text = "Level " + (activeLevelIndex + 1).ToString();
    }

    /// <summary>
    /// Counts locked levels and those of them downloaded or in unknown state. Examples: 3 locked, 1
    /// downloaded gives true; 3 locked, 2 downloaded gives false; 1 locked, 1 downloaded gives
    /// false; 2 locked, 0 downloaded gives true.
    /// </summary>
    public bool IsWallHit()
    {
        int downloaded = 0;
        int locked = 0;

        for (int i = 0; i < finalLevels.Count; i++)
        {
            if (finalLevels[i].levelState == SingleLevel.LevelState.Locked)
            {
                locked++;
                if (finalLevels[i].downloadState == SingleLevel.DownloadState.Downloaded ||
                    finalLevels[i].downloadState == SingleLevel.DownloadState.Unknown)
                {
                    downloaded++;
                }
            }
        }

        if (locked == 0)
        {
            Debug.Log("no more locked levels");
            return false;
        }

        if (downloaded > 1)
        {
            return false;
        }
        else if (downloaded < locked)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// When the asset controller reports the wall, the level is not started and a failed load is
    /// reported instead.
    /// </summary>
    public void ActiveLevelStarted()
    {
        if (AssetManagementController.instance.DidHitTheWall())
        {
            AssetManagementController.instance.LevelsLoaded(false);
        }
        else
        {
            CameraMoveController.instance.ReturnToDefault();

            AnimateCameraToLevel();

            if (levelManager.singleLevel != null)
            {
                Debug.Log("<color=cyan> levelManager.singleLevel </color>");
                // If the scene shows a different level than the active one, the swap happens after
                // 1 s behind the loading panel; the state below is set right away, before the
                // swap.
                if (levelManager.singleLevel != finalLevels[activeLevelIndex])
                {
                    Debug.Log("<color=cyan> before ShowLoading </color>");
                    LoadingPanel.instance.ShowLoading();
                    // Invoke finds the method by this string, so renaming WaitAndSpawnActive needs
                    // this text changed too.
                    Invoke("WaitAndSpawnActive", 1);
                }
            }
            
            isActiveLevelPlaying = true;

            startedLevelIndex = activeLevelIndex;

            finalLevels[activeLevelIndex].LevelStarted();
        }
    }

    void AnimateCameraToLevel()
    {
        Debug.Log("<color=cyan> AnimateCameraToLevel </color>");

        if (cameraAnimator != null)
        {
            cameraAnimator.SetTrigger("Load");
        }

        if (playSectionAnimator != null)
        {
            playSectionAnimator.SetTrigger("Load");
        }
    }

    /// <summary>
    /// Also writes the index onto the level itself so the level knows its place in finalLevels.
    /// </summary>
    void WaitAndSpawnActive()
    {
        levelManager.DestroyCurrent();

        levelManager.singleLevel = finalLevels[activeLevelIndex];
        levelManager.singleLevel.levelIndex = activeLevelIndex;
        
         levelManager.LoadLevel(activeLevelIndex + 1, LevelManager.TypeOfLoading.FromScene);
    }

    /// <summary>
    /// Playing the active entry counts as progress play; any other index is a replay. Loading
    /// itself waits one second in the coroutine.
    /// </summary>
    public void SpawnLevelByIndex(int index, bool forceLoad = false)
    {
        isActiveLevelPlaying = index == activeLevelIndex;
        startedLevelIndex = index;

        CameraMoveController.instance.ReturnToDefault();

        levelManager.singleLevel = finalLevels[index];
        levelManager.singleLevel.levelIndex = index;
        LoadingPanel.instance.ShowLoading();

        StartCoroutine(WaitAndSpawnByIndexLevel(index));
    }

    IEnumerator WaitAndSpawnByIndexLevel(int index)
    {
        yield return new WaitForSeconds(1);
        UIManager.instance.closeDialog.Invoke(DialogIDs.MainMenu);
        UIManager.instance.showDialog.Invoke(DialogIDs.GamePlayMenu);

        levelManager.DestroyCurrent();


        // Uses the ChooseLevel loading type, unlike the FromScene and LevelFinished paths
        // elsewhere.
        levelManager.LoadLevel(index + 1, LevelManager.TypeOfLoading.ChooseLevel);

        if (levelText != null)
        {
            levelText.text = "Level " + (index + 1).ToString();
        }

        finalLevels[index].LevelStarted();
    }

    /// <summary>
    /// Respawns the started level; SpawnLevelByIndex recomputes whether it is the active one.
    /// </summary>
    public void RestartLevel()
    {
        ZoomZoneController.instance.CloseAllZoomZones(null, true, true);

        InputManager.instance.ForceRelease();
        AssetBar.instance.Deselect(false, true);
        SpawnLevelByIndex(startedLevelIndex, true);
    }

    public void ForceRestartLevel()
    {
        ZoomZoneController.instance.CloseAllZoomZones(null, true, true);
        
        InputManager.instance.ForceRelease();
        AssetBar.instance.Deselect(false, true);
        SpawnLevelByIndex(startedLevelIndex, true);
    }


    /// <summary>
    /// Example: finishing the last of N levels leaves activeLevelIndex at N-1 (the reaction had no
    /// later entry), so started equals active and the final flags are set; after a normal finish
    /// the reaction already moved active forward, so no second increment happens here.
    /// </summary>
    public void LevelCompletedDialogClosed()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.LevelDone);
        
        Debug.Log("LevelCompletedDialogClosed 1");
        AssetManagementController.instance.LevelFinishedReaction();
        CameraMoveController.instance.ReturnToDefault();

        if (startedLevelIndex == activeLevelIndex)
        {
            Debug.Log("LevelCompletedDialogClosed 2");
            if (startedLevelIndex == defaultLevels.Length - 1)
            {
                Debug.Log("LevelCompletedDialogClosed 3");
                isFinalLevel = true;
                allLevelsDone = true;
            }
            else
            {
                Debug.Log("LevelCompletedDialogClosed 4");
                activeLevelIndex++;
            }
        }

        if (isFinalLevel)
        {
            Debug.Log("LevelCompletedDialogClosed 5");
            UIManager.instance.showDialog.Invoke(DialogIDs.AllLevelsCompletedDialog);
        }
        else
        {
            Debug.Log("LevelCompletedDialogClosed 6");
            startedLevelIndex = activeLevelIndex;
            LoadingPanel.instance.ShowLoading();
            // After one second WaitAndLoadNewLevel loads activeLevelIndex, which startedLevelIndex
            // now matches.
            Invoke("WaitAndLoadNewLevel", 1);
            //spawn level
        }
    }
    
    /// <summary>
    /// Same progress step as LevelCompletedDialogClosed, but ends at the main menu instead of
    /// loading the next level.
    /// </summary>
    public void LevelCompletedDialogHome()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.LevelDone);
        AssetManagementController.instance.LevelFinishedReaction();
        CameraMoveController.instance.ReturnToDefault();

        if (startedLevelIndex == activeLevelIndex)
        {
            if (startedLevelIndex == defaultLevels.Length - 1)
            {
                isFinalLevel = true;
                allLevelsDone = true;
            }
            else
            {
                activeLevelIndex++;
            }
        }

        if (isFinalLevel)
        {
            Debug.Log("LevelCompletedDialogClosed 5");
            UIManager.instance.showDialog.Invoke(DialogIDs.AllLevelsCompletedDialog);
        }
        else
        {
            startedLevelIndex = activeLevelIndex;
            LoadingPanel.instance.ShowLoading();
            Invoke("WaitAndLoadHome", 1);
        }
    }

    /// <summary>
    /// Shared by the dialog close path and LoadFinalLevelAgain; replays return to level select with
    /// backToLevelSelect set, progress play returns to the gameplay menu.
    /// </summary>
    void WaitAndLoadNewLevel()
    {
        if (levelManager.singleLevel != null)
        {
            levelManager.DestroyCurrent();
        }

        Debug.Log("LevelCompletedDialogClosed 7");
        
        levelManager.singleLevel = finalLevels[activeLevelIndex];
        levelManager.LoadLevel(activeLevelIndex + 1, LevelManager.TypeOfLoading.LevelFinished);

        Debug.Log("LevelCompletedDialogClosed 8");

        if (levelText != null)
        {
            levelText.text = "Level " + (activeLevelIndex + 1).ToString();
        }

        if (isActiveLevelPlaying)
        {
            UIManager.instance.showDialog.Invoke(DialogIDs.GamePlayMenu);
        }
        else
        {
            Debug.Log("LevelCompletedDialogClosed 9");
            backToLevelSelect = true;
            UIManager.instance.showDialog.Invoke(DialogIDs.ChooseLevel);
        }
    }

    public bool isFinalLevel;
    public bool allLevelsDone;
    
    /// <summary>
    /// Hides the loading panel pieces directly and points LevelManager at the active level without
    /// loading it, clearing the asset bar list before the main-scene mixer state.
    /// </summary>
    void WaitAndLoadHome()
    {
        UIManager.instance.showDialog.Invoke(DialogIDs.MainMenu);
        LoadingPanel.instance.bg.SetActive(false);
        LoadingPanel.instance.loadingObj.SetActive(false);

        if (levelManager.singleLevel != null)
        {
            levelManager.DestroyCurrent();
        }

        Debug.Log("LevelCompletedDialogClosed 7");
        
        levelManager.singleLevel = finalLevels[activeLevelIndex];
        AssetBar.instance.listOfAssets.Clear();

        Debug.Log("LevelCompletedDialogClosed 8");
        
        MixerController.instance.OnMainScene();
    }

    /// <summary>
    /// Leaving the active level keeps it loaded under the main menu; leaving a replay reloads the
    /// active level after 1 s.
    /// </summary>
    public void ExitNotFinishedLevel()
    {
        ZoomZoneController.instance.CloseAllZoomZones(null, true, true);

        InputManager.instance.ForceRelease();
        CameraMoveController.instance.ReturnToDefault();
        AssetBar.instance.Deselect(false, true);

        if (isActiveLevelPlaying)
        {
            UIManager.instance.showDialog.Invoke(DialogIDs.MainMenu);
        }
        else
        {
            LoadingPanel.instance.ShowLoading();
            Invoke("WaitAndLoadWhenExit", 1);
        }
    }

    void WaitAndLoadWhenExit()
    {
        UIManager.instance.showDialog.Invoke(DialogIDs.MainMenu);

        if (levelManager.singleLevel != null)
        {
            levelManager.DestroyCurrent();
        }

        levelManager.singleLevel = finalLevels[activeLevelIndex];
        levelManager.LoadLevel(activeLevelIndex + 1, LevelManager.TypeOfLoading.FromScene);

        if (levelText != null)
        {
            levelText.text = "Level " + (activeLevelIndex + 1).ToString();
        }
    }

    /// <summary>
    /// Skipped or final-state levels count as not completed; an empty list returns true.
    /// </summary>
    public bool AreAllLevelsCompleted()
    {
        for(int i = 0; i < defaultLevels.Length; i++)
        {
            if(defaultLevels[i].levelState != SingleLevel.LevelState.Completed)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Wraps around finalLevels: with five entries, started index 4 goes to 0.
    /// </summary>
    public void NextLevel()
    {
        int newIndex = startedLevelIndex + 1;

        if (newIndex > finalLevels.Count - 1)
        {
            newIndex = 0;
            startedLevelIndex = 0;
        }

        SpawnLevelByIndex(newIndex, true);
    }

    /// <summary>
    /// Wraps backwards: with five entries, started index 0 goes to 4.
    /// </summary>
    public void PreviousLevel()
    {
        int newIndex = startedLevelIndex - 1;

        if (newIndex < 0)
        {
            newIndex = finalLevels.Count - 1;
            startedLevelIndex = finalLevels.Count - 1;
        }

        SpawnLevelByIndex(newIndex, true);
    }

    bool checkedAddressablesLevels;

    /// <summary>
    /// Sets checkedAddressablesLevels on the first call; later calls return at once.
    /// </summary>
    public void LevelLoaded()
    {
        if (checkedAddressablesLevels)
        {
            return;
        }

        checkedAddressablesLevels = true;
    }

    /// <summary>
    /// Wraps within defaultLevels, not finalLevels, whose order can differ; matching is by
    /// reference and returns null when current is not in the list.
    /// </summary>
    public SingleLevel GetNextDefaultSingleLevel(SingleLevel current)
    {
        for (int i = 0; i < defaultLevels.Length; i++)
        {
                if (defaultLevels[i] == current)
                {
                    int newIndex = (i + 1 >= defaultLevels.Length) ? 0 : i + 1;
                
                    return defaultLevels[newIndex];
                }
            }
        

        return null;
    }
    
    /// <summary>
    /// Example: for the first of three levels this returns the third; null when current is not
    /// found.
    /// </summary>
    public SingleLevel GetPreviousDefaultSingleLevel(SingleLevel current)
    {
        for (int i = 0; i < defaultLevels.Length; i++)
        {
            if (defaultLevels[i] == current)
            {
                int newIndex = (i - 1 < 0) ? defaultLevels.Length - 1 : i - 1;
                
                return defaultLevels[newIndex];
            }
        }
        
        return null;
    }
    
    bool loadFinalAgain;
    
    /// <summary>
    /// Treats the last entry of finalLevels as the active level being played, so
    /// WaitAndLoadNewLevel shows the gameplay menu after the one-second delay.
    /// </summary>
    public void LoadFinalLevelAgain()
    {
        loadFinalAgain = true;

        isActiveLevelPlaying = true;
        activeLevelIndex = finalLevels.Count - 1;
        LoadingPanel.instance.ShowLoading();
        Invoke("WaitAndLoadNewLevel", 1);
    }
}
