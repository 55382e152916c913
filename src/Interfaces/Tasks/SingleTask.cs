/*
 * Tracks a named task's conditions and decides when it is complete. CheckConditions combines the
 * conditions with AND or OR, depending on conditionLinkIsAnd. When the task first turns complete,
 * it invokes the reaction named by reactionID, or notifies HintManager if no ReactionController
 * exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Interfaces.Tasks
{
    [System.Serializable]
    public class SingleTask
    {
        public string taskName;
        public string reactionID;
        public bool foldTask;
        public bool isCompleted;
        public List<TaskCondition> conditions;
        public string zoomZone = "";
        public bool conditionLinkIsAnd = true;

        /// <summary>
        /// Both constructors seed one default condition, so a new task starts with one entry.
        /// </summary>
        public SingleTask()
        {
            taskName = "Task Name";
            isCompleted = false;
            conditions = new List<TaskCondition>();
            conditions.Add(new TaskCondition());
        }

        public SingleTask(string newName)
        {
            taskName = newName;
            isCompleted = false;
            conditions = new List<TaskCondition>();
            conditions.Add(new TaskCondition());
        }

        public void CheckConditions()
        {
            bool all = AreAllConditionFinished();

            // Fires only on the incomplete-to-complete transition; repeat calls while complete do
            // nothing more.
            if (!isCompleted && all)
            {
                if (ReactionController.instance)
                {
                    ReactionController.instance.InvokeReaction(reactionID, ReactionObject.CompletionType.Normal);
                }
                else
                {
                    HintManager.instance.TasksChanged();
                }
            }

            // Overwritten on every call, so the task reverts to incomplete if a condition stops
            // being completed.
            isCompleted = all;
        }

        private bool AreAllConditionFinished()
        {
            if (conditionLinkIsAnd)
            {
                // All returns true on an empty list, so an AND task with no conditions counts as
                // finished.
                return conditions.All(t => t.completed);
            }
            else
            {
                // Any returns false on an empty list, so an OR task with no conditions never
                // finishes.
                return conditions.Any(t => t.completed);
                
            }
            
        }
    }
}
