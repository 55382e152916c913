/*
 * Chooses and shows hints for the current level's tasks, charges hints and skips, and pauses hints
 * while something blocks them. Collections in currentLevel are walked in order, and the first
 * uncompleted condition of an active, unfinished, non-skipped collection sets the hint target.
 * activeHintGroup records which hint group was last paid for. A hint is charged only when
 * FindNextCondition moves to a new group, so repeating a hint within that group costs nothing.
 * Shown hints may open a zoom zone, point the hint hand and move the camera through a coroutine
 * that reads the shared moveCameraString field.
 */
using System.Collections;
using System.Collections.Generic;
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.Events;

using Interfaces;
using System.Linq;
using Economy;

public class HintManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference assigned in Awake; other components reach the manager through it.
    /// </summary>
    public static HintManager instance;

    /// <summary>
    /// -1 means no group has been paid for yet, so the first button press always counts as entering
    /// a new group.
    /// </summary>
    private int activeHintGroup = -1;
    private string currentZone = "default";

    public SingleLevel currentLevel;

    private bool hintEnabled = true;
    public enum HintBlockReason
    {
        MouseDown,
        DialogOpen,
        Default,
    }

    /// <summary>
    /// Duplicates are allowed, one per StopAndHoldHint call; hints come back only when the list is
    /// empty.
    /// </summary>
    List<HintBlockReason> blockReasons = new List<HintBlockReason>();

    private TaskCondition activeCondition;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        currentLevel = SingleLevelController.instance.level;
    }

    /// <summary>
    /// Clears the paid group so the next button press charges again, and rereads the level in case
    /// the controller loaded a new one.
    /// </summary>
    public void Setup()
    {
        activeHintGroup = -1;
        currentLevel = SingleLevelController.instance.level;
    }

    void Update()
    {
    }


    public void SkipButtonClicked()
    {
        ReactionController.instance.InvokeReaction("Level Skipped");
        EconomyManager.instance.SpendSkip();
    }


    /// <summary>
    /// Does nothing unless a minigame is running; the interactable name is read after Skip(), from
    /// whatever currentMinigame refers to at that point.
    /// </summary>
    public void SkipMiniGameClicked ( ) {
		if ( MinigameController.instance.currentMinigame != null ) {
            ReactionController.instance.InvokeReaction("MiniGame Skipped");
            MinigameController.instance.Skip();
            InputManager.instance.MiniGameSkipped(MinigameController.instance.currentMinigame.GetInteractableName());
             
            EconomyManager.instance.SpendSkip();

        }		
	}


    /// <summary>
    /// Each call adds one entry, so two DialogOpen blocks need two matching removals.
    /// </summary>
    public void StopAndHoldHint(HintBlockReason reason)
    {
        blockReasons.Add(reason);
        hintEnabled = false;
        HintHandController.instance.StopAndHoldHint();
    }

    /// <summary>
    /// Removing a reason that is not in the list changes nothing, but AllowHint still runs if the
    /// list is already empty.
    /// </summary>
    public void RemoveBlockReason(HintBlockReason reason)
    {
        if (blockReasons.Contains(reason))
        {


            //sve droppable hintove treba da vrati mada je u nizu recimo 2 drop-a koja je propuscena
            if (reason == HintBlockReason.MouseDown)
            {
                // Every MouseDown entry is cleared at once, while any other reason loses only one
                // entry; with two DialogOpen entries, one removal leaves hints blocked.
                blockReasons.RemoveAll(x => x == HintBlockReason.MouseDown);
            }
            else
            {
                blockReasons.Remove(reason);
            }
            

        }

        if (blockReasons.Count == 0)
        {
            AllowHint();
        }

    }


    public void AllowHint()
    {
        hintEnabled = true;
        HintHandController.instance.AllowHint();
    }

    public bool IsHintEnabled()
    {
        return hintEnabled;
    }

    /// <summary>
    /// Runs only while the hint balance is above zero; the charge itself happens inside
    /// FindNextCondition, and only for a new group.
    /// </summary>
    public void HintButtonClicked()
    {
        if (EconomyManager.instance.inventory.hintsBalance > 0)
        {
            FindNextCondition(true);
        }
    }

    /// <summary>
    /// Both repeat and task-change refreshes pass false, so they can show a hint for the current
    /// group but never switch or charge.
    /// </summary>
    public void RepeatHint()
    {
        FindNextCondition(false);
    }

    public void TasksChanged()
    {
        FindNextCondition(false);
    }

    /// <summary>
    /// The first uncompleted condition found decides the result: true if its collection is in the
    /// active group, false otherwise. Later collections are never checked.
    /// </summary>
    public bool HasUnfinishedTasksInActiveGroup()
    {
        foreach (TaskCollection taskCollection in currentLevel.taskCollection)
        {
            if (taskCollection.isActive && !taskCollection.isFinished && !taskCollection.skipHint)
            {
                foreach (SingleTask singleTask in taskCollection.tasks)
                {
                    // Empty zone ids are rewritten to "default" in the task data itself, so later
                    // zone comparisons against GetActiveZone match.
                    if (singleTask.zoomZone == "")
                    {
                        singleTask.zoomZone = "default";
                    }

                    if (!singleTask.isCompleted)
                    {
                        foreach (TaskCondition taskCondition in singleTask.conditions)
                        {
                            if (!taskCondition.completed)
                            {
                                if (taskCollection.hintGroup == activeHintGroup)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Looks only at the first uncompleted task in the scan. It is true if that task's reactionID
    /// is "Finish level", otherwise the task's first condition decides. A task with no conditions
    /// lets the scan go on.
    /// </summary>
    public bool IsFinishLevelNext()
    {
        foreach (TaskCollection taskCollection in currentLevel.taskCollection)
        {
            if (taskCollection.isActive && !taskCollection.isFinished && !taskCollection.skipHint)
            {
                foreach (SingleTask singleTask in taskCollection.tasks)
                {
                    if (singleTask.zoomZone == "")
                    {
                        singleTask.zoomZone = "default";
                    }

                    if (!singleTask.isCompleted)
                    {
                        
                        if(singleTask.reactionID == "Finish level")
                        {
                            return true;
                        }
                        else
                        {
                           foreach ( TaskCondition taskCondition in singleTask.conditions ) {
                                if ( taskCondition.reactionID == "Finish level" ) {
                                    return true;
                                } else {
                                    return false;
                                }

                            }
                        }
                    }
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Unlike the other checks, this scans every condition and looks one group ahead
    /// (activeHintGroup + 1). With activeHintGroup 2, only collections with hintGroup 3 whose open
    /// condition completes a minigame count.
    /// </summary>
    public bool IsMiniGameNext ( ) {
        foreach ( TaskCollection taskCollection in currentLevel.taskCollection ) {
            if ( taskCollection.isActive && !taskCollection.isFinished && !taskCollection.skipHint ) {
                foreach ( SingleTask singleTask in taskCollection.tasks ) {
                    if(singleTask.zoomZone == "")
                    {
                        singleTask.zoomZone = "default";
                    }
                    if ( !singleTask.isCompleted ) {
                        foreach ( TaskCondition taskCondition in singleTask.conditions ) {
                            if ( !taskCondition.completed && taskCollection.hintGroup == activeHintGroup+1 && taskCondition.conditionEvent == ConditionEvent.CompleteMiniGame ) {
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    bool isHintForTutorialActive = false;
    /// <summary>
    /// Repeats the hint without charging, passing the stored tutorial flag on.
    /// </summary>
    public void FindNextConditionFromBlockedHint()
    {

        FindNextCondition(false, isHintForTutorialActive);
    }

    /// <summary>
    /// Set when a button hint is charged; MgSpendHint reads it so a minigame hint right after does
    /// not charge a second time.
    /// </summary>
    public bool hintActive;
    /// <summary>
    /// Only the first uncompleted condition in scan order is used, and the method returns right
    /// after it. Example: activeHintGroup -1, the first open condition is in group 0, and the
    /// button passes true. The group becomes 0, the hint is shown and charged. A later RepeatHint
    /// in group 0 shows it again for free.
    /// </summary>
    void FindNextCondition(bool checkForNewGroup, bool tutorialActive = false)
    {
        foreach (TaskCollection taskCollection in currentLevel.taskCollection)
        {
            if (taskCollection.isActive && !taskCollection.isFinished && !taskCollection.skipHint)
            {
                foreach (SingleTask singleTask in taskCollection.tasks)
                {
                    if (singleTask.zoomZone == "")
                    {
                        singleTask.zoomZone = "default";
                    }

                    if (!singleTask.isCompleted)
                    {
                        foreach (TaskCondition taskCondition in singleTask.conditions)
                        {
                            if (!taskCondition.completed)
                            {
                                // With checkForNewGroup false and a different group, nothing is
                                // shown, and the return below still ends the scan.
                                if (taskCollection.hintGroup != activeHintGroup)
                                {
                                    if (checkForNewGroup)
                                    {
                                        activeHintGroup = taskCollection.hintGroup;

                                        // If the task lives in a zone that is not open, the zone
                                        // is opened instead of pointing at the condition.
                                        if (singleTask.zoomZone != GetActiveZone())
                                        {
                                            ShowHintForZoomZone(singleTask.zoomZone);
                                        }
                                        else
                                        {
                                            ShowStandardHintForCondition(taskCondition);
                                        }

                                        // Tutorial hints skip the charge and the hintActive flag,
                                        // but the "Hint Used" reaction still fires.
                                        if (!tutorialActive)
                                        {
                                            hintActive = true;
                                            Debug.Log("<color=orange> Test Hint UserInv</color>");
                                            EconomyManager.instance.SpendHint();
                                        }

                                        ReactionController.instance.InvokeReaction("Hint Used", ReactionObject.CompletionType.Simulation);
                                        return;

                                    }
                                }
                                else // ako je grupa ista kao i trenutno aktivna
                                {
                                    // Same group as already paid for: show the hint again without
                                    // charging or firing "Hint Used".
                                    if (singleTask.zoomZone != GetActiveZone())
                                    {
                                        ShowHintForZoomZone(singleTask.zoomZone);
                                    }
                                    else
                                    {
                                        ShowStandardHintForCondition(taskCondition);
                                    }
                                }

                                return;

                            }

                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// The condition's reaction fires before the pointer. The hand appears only when
    /// showPointerHint is set, and drop conditions are flagged as drags for the camera zoom check.
    /// </summary>
    void ShowStandardHintForCondition(TaskCondition condition)
    {

        ReactionController.instance.InvokeReaction(condition.reactionID, ReactionObject.CompletionType.BeforeHint);

        if (condition.showPointerHint)
        {
             HintHandController.instance.ShowHint(condition.conditionEvent, condition.interactableNames);
        }
        CheckIfVisible(condition.interactableNames,null, condition.conditionEvent == ConditionEvent.DroppedOn );
    }

    /// <summary>
    /// Opens the target zone, then lets CheckIfVisible decide whether the camera should move to it.
    /// </summary>
    void ShowHintForZoomZone(string zoomZone)
    {
        ZoomZoneController.instance.GoToZoomZone(zoomZone);
        CheckIfVisible(null, zoomZone, false);
    }

    string GetActiveZone()
    {
        return ZoomZoneController.instance.GetOpenedZoomZoneId();
    }

    string moveCameraString;
    /// <summary>
    /// Acts only when no zoom zone is open ("default" or empty). The camera target is stored in a
    /// field because the coroutine reads it later.
    /// </summary>
    void CheckIfVisible(List<string> interactableNames = null, string zoomZone = null, bool isDrag = false)
    {
        if (GetActiveZone().Equals("default") || GetActiveZone().Equals(""))
        {
            if (zoomZone == null)
            {
                // With no zone given, interactableNames must hold at least one name; the last one
                // becomes the camera target.
                moveCameraString = interactableNames[interactableNames.Count - 1];
            }
            else
            {
                // If the hint hand cannot point at the zone itself, the camera aims at the zone's
                // parent instead.
                if (HintHandController.instance.canShowHintOnIt(zoomZone))
                {
                    moveCameraString = zoomZone;
                }
                else
                {
                    moveCameraString = ZoomZoneController.instance.GetParentName(zoomZone);
                    Debug.Log("2");
                }
            }
            StartCoroutine(LateCheckIfVisible(false, isDrag));
        }
    }

    /// <summary>
    /// Waits frame by frame until a non-zero position is found for moveCameraString, then moves
    /// there. A later CheckIfVisible call can change the field before this wait ends.
    /// </summary>
    IEnumerator LateCheckIfVisible(bool foundInteractable, bool isDrag)
    {
        yield return new WaitUntil(() => HintHandController.instance.FindInteractablePosition(moveCameraString, out foundInteractable, true) != Vector3.zero);
        CameraMoveController.instance.MoveCameraToPosition(HintHandController.instance.FindInteractablePosition(moveCameraString, out foundInteractable, true),
            HintHandController.instance.isZoomable(moveCameraString, isDrag));
    }

    /// <summary>
    /// Charges only if no button hint was already charged, refreshes the hint display, then clears
    /// the flag for the next hint.
    /// </summary>
    public void MgSpendHint()
    {
        if (!hintActive)
        {
            EconomyManager.instance.SpendHint();
        }

        TrackHintRefresh.instance.RefreshHints();
        hintActive = false;
    }


    
}
