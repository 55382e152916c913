/*
 * Defines a task group as a ScriptableObject asset. Its SingleTask entries, its dependencies and
 * its auto-finish links decide when the group is active and when it finishes. CheckTasks runs the
 * evaluation. A group with no tasks finishes once its dependencies are satisfied. Otherwise it
 * finishes when every task is completed, and if not, recomputes isActive from the dependencies.
 * Finishing sets isFinished and fires the group's reaction through ReactionController; it also
 * force-finishes the linked auto-finish groups and resets their progress. TaskCondition matches
 * incoming events by type and interactable names, counts down an amount, then records achievements
 * and fires its own reaction. Undoing a condition resets it and fires an Undone reaction.
 */
using BG;
using SELDELOR.Achievements;
using Interfaces.Inventory;
using SubjectNerd.Utilities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Interfaces.Tasks
{
    [CreateAssetMenu(fileName = "TaskCollection", menuName = "Tasks/Collection", order = 1)]
    public class TaskCollection : ScriptableObject
    {
        public string taskCollectionName;
        public string reactionID;
        [Reorderable]
        public List<SingleTask> tasks;
        public bool isActive;
        public bool isFinished;
        [SerializeField]
        public List<TaskCondition> nonFlowConditions;
        [SerializeField]
        public List<TaskCollection> dependentTasks;
        [SerializeField]
        public List<AutoFinishTasks> autoFinishTasks;
        public int hintGroup;
        public bool skipHint;
        /// <summary>
        /// Chooses All versus Any over dependentTasks in AreDependantTasksFinished.
        /// </summary>
        public bool taskDependencyIsAnd = true;

        /// <summary>
        /// An entry marked stayActive only gets skipHint and keeps running. Any other entry is
        /// finished, which fires its reaction if it had not finished yet. It is then deactivated,
        /// and every task and condition flag in it is cleared, while its isFinished stays true.
        /// </summary>
        private void FinishAutoTasks()
        {
            for (int i = 0; i < autoFinishTasks.Count; i++)
            {
                if(autoFinishTasks[i].autoFinishTask != null)
                {
                    if (autoFinishTasks[i].stayActive)
                    {
                        autoFinishTasks[i].autoFinishTask.skipHint = true;
                        continue;
                    }

                    autoFinishTasks[i].autoFinishTask.skipHint = true;
                    FinishTask(autoFinishTasks[i].autoFinishTask);

                    autoFinishTasks[i].autoFinishTask.isActive = false;
                    foreach (SingleTask st in autoFinishTasks[i].autoFinishTask.tasks)
                    {
                        st.isCompleted = false;
                        foreach (TaskCondition tc in st.conditions)
                        {
                            tc.completed = false;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Acts on the argument, not on this group. The isFinished guard stops a second reaction
        /// for a group that is already finished.
        /// </summary>
        public void FinishTask(TaskCollection taskCollection)
        {
            if (taskCollection.isFinished)
                return;

            taskCollection.isFinished = true;

            if (ReactionController.instance)
                ReactionController.instance.InvokeReaction(taskCollection.reactionID, ReactionObject.CompletionType.Normal);
        }

        public void CheckTasks()
        {
            // With no tasks, the group acts purely as a dependency gate. Here the auto-finish
            // groups are finished before this one, the reverse of the order used further down.
            if (tasks.Count == 0)
            {
                if (AreDependantTasksFinished())
                {
                    FinishAutoTasks();
                    FinishTask(this);
                }

                return;
            }
            bool isTaskFinished = true;
            // Scans every task without stopping early; a single incomplete task is enough to keep
            // the group open.
            for (int i = 0; i < tasks.Count; i++)
            {
                if (!tasks[i].isCompleted)
                    isTaskFinished = false;
            }

            if (isTaskFinished)
            {
                FinishTask(this);
                FinishAutoTasks();
                isActive = false;
            }
            else
            {
                // Clearing isFinished lets FinishTask fire the reaction again if the tasks become
                // complete later, for example after a condition is undone.
                isFinished = false;
                if (AreDependantTasksFinished())
                {
                    isActive = true;
                }
                else
                    isActive = false;
            }
        }

        /// <summary>
        /// With no dependencies, the And mode returns true because All is vacuously true, while the
        /// Or mode returns false because Any finds nothing.
        /// </summary>
        public bool AreDependantTasksFinished()
        {
            if (taskDependencyIsAnd)
            {
                return dependentTasks.All(depTask => depTask.isFinished);
            }
            return dependentTasks.Any(t => t.isFinished);
        }

        public static TaskCollection CreateNew(SingleLevel.Worlds currentWorld, string levelName)
        {
            return null;
        }
        public static TaskCollection CreateNew(int level, int index)
        {
            return null;
        }
        public static TaskCollection CopyToNew(SingleLevel.Worlds currentWorld, string levelName, TaskCollection tcFrom)
        {
            return null;
        }
        public static TaskCollection CopyToNew(int level, int index, TaskCollection tcFrom)
        {
            return null;
        }
        private void CopyFrom(TaskCollection tcFrom)
        {
            // The JSON round trip copies tcFrom's serialized field values onto this existing
            // instance.
            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(tcFrom), this);
        }
        public void DeleteCollection()
        {
        }
        public void SaveData(string path)
        {
        }
        public void LoadData(string path)
        {
        }
    }

    /// <summary>
    /// One completion requirement within a task.
    /// </summary>
    [System.Serializable]
    public class TaskCondition
    {
        public ConditionEvent conditionEvent;
        public List<string> interactableNames;

        public bool completed;
        public string reactionID;
        /// <summary>
        /// In the shown code, this flag only decides whether completing the condition counts toward
        /// the AnyAction achievement.
        /// </summary>
        [Tooltip("Moze da se odmarkira isFinished tj ponasa se kao toggle. U nekim trenucima je ispunjen, u nekim nije")]
        public bool canBeUnfinished;
        /// <summary>
        /// Number of matching events needed before the actions run. For example, with 3, the third
        /// match brings it to 0 and triggers them. Undo resets it to 1, not to its original value.
        /// </summary>
        public int amount = 1;
        public bool showPointerHint = true;
        /// <summary>
        /// The defaults give a Collected condition with one placeholder name, so index 0 exists.
        /// </summary>
        public TaskCondition()
        {
            conditionEvent = ConditionEvent.Collected;
            interactableNames = new List<string>();
            interactableNames.Add("");
        }
        /// <summary>
        /// Unlike the CheckAnd variants, these two read the indices without a count check, so the
        /// list must hold at least one name, or two for the overload below.
        /// </summary>
        public bool CheckCondition(ConditionEvent condition, string interactableName0)
        {
            if (interactableNames[0] == interactableName0 && condition == conditionEvent)
            {
                return true;
            }
            return false;
        }
        public bool CheckCondition(ConditionEvent condition, string interactableName0, string interactableName1)
        {
            if (interactableNames[0] == interactableName0 && interactableNames[1] == interactableName1 && condition == conditionEvent)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true for any match, including ones that only decrement amount. For example, with
        /// amount 2, the first match returns true while completed stays false.
        /// </summary>
        public bool CheckAndExecuteCondition(ConditionEvent condition, string interactableName0)
        {
            if (interactableNames.Count == 0) return false;

            if (interactableNames[0] == interactableName0 && condition == conditionEvent)
            {
                amount--;
                if (amount < 1)
                {
                    ExecuteNormalActions();
                    return true;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Undo matches the same way but ignores amount and runs the undone actions at once.
        /// </summary>
        public bool CheckAndUndoneCondition(ConditionEvent condition, string interactableName0)
        {
            if (interactableNames.Count == 0) return false;

            if (interactableNames[0] == interactableName0 && condition == conditionEvent)
            {
                ExecuteUndoneActions();
                return true;
            }
            return false;
        }
        public bool CheckAndExecuteCondition(ConditionEvent condition, string interactableName0, string interactableName1)
        {
            if (interactableNames.Count < 2) return false;

            if (interactableNames[0] == interactableName0 && interactableNames[1] == interactableName1 && condition == conditionEvent)
            {
                amount--;
                if (amount < 1)
                {
                    ExecuteNormalActions();
                    return true;
                }
                return true;
            }
            return false;
        }
        public bool CheckAndUndoneCondition(ConditionEvent condition, string interactableName0, string interactableName1)
        {
            if (interactableNames.Count < 2) return false;

            if (interactableNames[0] == interactableName0 && interactableNames[1] == interactableName1 && condition == conditionEvent)
            {
                ExecuteUndoneActions();
                return true;
            }
            return false;
        }
        private void ExecuteNormalActions()
        {
            completed = true;
            // For reaction id "Finish level", ClickAnywhere and AnyAction are not counted.
            // ClickAnywhere is also skipped for CompleteMiniGame events, and AnyAction for
            // conditions that can be unfinished.
            if (reactionID != "Finish level")
            {
                if (!conditionEvent.Equals(ConditionEvent.CompleteMiniGame))
                    SELDELOR.Achievements.AchievementsManager.Instance.CompleteActions(SELDELOR.Achievements.AchievementsManager.AchievementType.ClickAnywhere, 1);
                if (!canBeUnfinished)
                    SELDELOR.Achievements.AchievementsManager.Instance.CompleteActions(SELDELOR.Achievements.AchievementsManager.AchievementType.AnyAction, 1);
            }
            // UseItem is counted for every DroppedOn completion, whatever the reaction id.
            if (conditionEvent.Equals(ConditionEvent.DroppedOn))
                SELDELOR.Achievements.AchievementsManager.Instance.CompleteActions(SELDELOR.Achievements.AchievementsManager.AchievementType.UseItem, 1);
            
            if (ReactionController.instance)
                ReactionController.instance.InvokeReaction(this.reactionID, ReactionObject.CompletionType.Normal);
        }
        private void ExecuteUndoneActions()
        {
            // Returns the condition to a one-match-needed state, so the next matching event
            // completes it again.
            amount = 1;
            completed = false;
            if (ReactionController.instance)
                ReactionController.instance.InvokeReaction(this.reactionID, ReactionObject.CompletionType.Undone);
        }
    }
}
