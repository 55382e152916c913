/*
 * Drives one level's task progress by turning interaction and inventory events into named
 * condition checks against the assigned SingleLevel. Start and Setup reset every task collection,
 * task and condition, then recompute status. Event handlers map each raised event to a
 * ConditionEvent plus one or two interactable names and pass it to CheckAndExecuteCondition, which
 * marks at most one matching condition as completed, or undoes one if none completes. Most
 * handlers then call RefreshTaskCollection so tasks and collections re-evaluate. The
 * CheckCondition overloads answer whether an action would match any condition, used to accept
 * drops and collectible clicks.
 */
using Interfaces;
using Interfaces.Interactable;
using Interfaces.Inventory;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Events;

namespace Interfaces
{
    public class SingleLevelController : MonoBehaviour
    {
        /// <summary>
        /// Last component to run Awake or OnValidate; other scripts reach the controller through
        /// this.
        /// </summary>
        public static SingleLevelController instance;
        public SingleLevel level;
        /// <summary>
        /// Assigned only from OnValidate, which Unity calls in the editor when the inspector's
        /// values change or the script loads.
        /// </summary>
        public static SingleLevel staticLevel;
        /// <summary>
        /// Set by outside code before a collect event; InteractableCollected reads it to skip
        /// moving the item to the asset bar and then clears it on every collect event, whether or
        /// not a condition matched.
        /// </summary>
        public static bool autoCollect = false;
        /// <summary>
        /// Added to a dropped object's position before it is deactivated, shifting it 100 units on
        /// x and y, unless it carries DontMoveDroppable.
        /// </summary>
        private Vector3 disabledPositionOffset = new Vector3(100, 100, 0);

        /// <summary>
        /// The inventory entry currently treated as selected; null when nothing is selected. Every
        /// change to it is paired with Selected, Deselected and Clicked condition events.
        /// </summary>
        private InventoryObjectCollection selectedInventoryItem;
        /// <summary>
        /// Set to false at the start of a condition search and to true when the match came from a
        /// collection's nonFlowConditions instead of its ordered tasks.
        /// </summary>
        public static bool isCurrentConditionNonFlow;

        private void OnValidate()
        {
            staticLevel = level;
            instance = this;
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Puts every collection back to active and unfinished, every task to not completed, and
        /// every condition, in tasks and in nonFlowConditions alike, to not completed, so the level
        /// can be replayed from the inspector's data.
        /// </summary>
        void ResetLevelStats()
        {
            foreach (TaskCollection taskCollection in level.taskCollection)
            {
                taskCollection.isActive = true;
                taskCollection.isFinished = false;
                foreach (SingleTask task in taskCollection.tasks)
                {
                    task.isCompleted = false;
                    foreach (TaskCondition taskCondition in task.conditions)
                    {
                        taskCondition.completed = false;
                    }
                }
                foreach (TaskCondition taskCondition in taskCollection.nonFlowConditions)
                {
                    taskCondition.completed = false;
                }
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            // Start subscribes fifteen handlers; OnDestroy removes the same fifteen so the shared
            // event hub does not keep calling into a destroyed component.
            InteractableObjectEvents.instance.interactableClicked.AddListener(InteractableClicked);
            InteractableObjectEvents.instance.interactableCollected.AddListener(InteractableCollected);
            InteractableObjectEvents.instance.interactableSelected.AddListener(InteractableSelected);
            InteractableObjectEvents.instance.interactableDeselected.AddListener(InteractableDeselected);
            InteractableObjectEvents.instance.interactableDroppedOn.AddListener(InteractableDropped);
            InteractableObjectEvents.instance.dropIsGood.AddListener(DropIsGood);
            InteractableObjectEvents.instance.completeMinigame.AddListener(MinigameCompleted);
            InteractableObjectEvents.instance.completeKeypad.AddListener(KeypadCompleted);
            InteractableObjectEvents.instance.interactableStayingInTime.AddListener(InteractableStayingInTime);
            InteractableObjectEvents.instance.interactableStayingOnMove.AddListener(InteractableStayingOnMove);
            InteractableObjectEvents.instance.inventoryDragStarted.AddListener(InventoryDragStarted);
            InteractableObjectEvents.instance.inventorySelect.AddListener(InventorySelect);
            InteractableObjectEvents.instance.assetCrafted.AddListener(AssetCrafted);
            InteractableObjectEvents.instance.objectShaken.AddListener(ObjectShaken);
            InteractableObjectEvents.instance.skipMinigame.AddListener(MinigameSkipped);


            // The reset must come before the refresh so status is recomputed from a clean slate.
            ResetLevelStats();
            RefreshTaskCollection();
        }

        private void ObjectShaken(InteractableObject interactable)
        {
            // Unlike most handlers, a shake does not refresh task status afterwards.
            CheckAndExecuteCondition(ConditionEvent.Shaken, interactable.GetInteractableName());
        }

        /// <summary>
        /// Same reset and refresh as the end of Start, callable again from outside to restart the
        /// level.
        /// </summary>
        public void Setup()
        {
            ResetLevelStats();
            RefreshTaskCollection();
        }

        private void ResetCameraPosition()
        {
            // The camera is only returned to its default view when no zoom zone is open, so an
            // open close-up is not pulled away.
            if (!ZoomZoneController.instance.isSomethingOpened())
            {
                CameraMoveController.instance.ResetCameraPostionAndZoomWithEvent();
            }
        }

        private void OnDestroy()
        {
            InteractableObjectEvents.instance.interactableClicked.RemoveListener(InteractableClicked);
            InteractableObjectEvents.instance.interactableCollected.RemoveListener(InteractableCollected);
            InteractableObjectEvents.instance.interactableSelected.RemoveListener(InteractableSelected);
            InteractableObjectEvents.instance.interactableDeselected.RemoveListener(InteractableDeselected);
            InteractableObjectEvents.instance.interactableDroppedOn.RemoveListener(InteractableDropped);
            InteractableObjectEvents.instance.dropIsGood.RemoveListener(DropIsGood);
            InteractableObjectEvents.instance.completeMinigame.RemoveListener(MinigameCompleted);
            InteractableObjectEvents.instance.completeKeypad.RemoveListener(KeypadCompleted);
            InteractableObjectEvents.instance.interactableStayingInTime.RemoveListener(InteractableStayingInTime);
            InteractableObjectEvents.instance.interactableStayingOnMove.RemoveListener(InteractableStayingOnMove);
            InteractableObjectEvents.instance.inventoryDragStarted.RemoveListener(InventoryDragStarted);
            InteractableObjectEvents.instance.inventorySelect.RemoveListener(InventorySelect);
            InteractableObjectEvents.instance.assetCrafted.RemoveListener(AssetCrafted);
            InteractableObjectEvents.instance.objectShaken.RemoveListener(ObjectShaken);
            InteractableObjectEvents.instance.skipMinigame.RemoveListener(MinigameSkipped);
        }

        /// <summary>
        /// A click that changes a condition also resets the camera; status is refreshed either way.
        /// </summary>
        private void InteractableClicked(InteractableObject interactable)
        {
            if (CheckAndExecuteCondition(ConditionEvent.Clicked,
                    interactable.GetInteractableName()))
            {
                ResetCameraPosition();
            }

            RefreshTaskCollection();
        }
        
        private void MinigameCompleted(InteractableObject interactable)
        {
            CheckAndExecuteCondition(ConditionEvent.CompleteMiniGame,
                interactable.GetInteractableName());
            RefreshTaskCollection();
        }
        
        private void MinigameSkipped(InteractableObject interactable)
        {
            CheckAndExecuteCondition(ConditionEvent.MiniGameSkipped,
                interactable.GetInteractableName());
            RefreshTaskCollection();
        }

        private void KeypadCompleted(InteractableObject interactable)
        {
            CheckAndExecuteCondition(ConditionEvent.CompleteKeypad,
                interactable.GetInteractableName());
            RefreshTaskCollection();
        }

        /// <summary>
        /// Lets interaction code ask, before collecting, whether a Collected event for this object
        /// would match any condition.
        /// </summary>
        public bool CollectibleClickPossible(InteractableObject interactable)
        {
            return IsCollectibleValid(interactable);
        }

        private void InteractableCollected(InteractableObject interactable)
        {
            // When a Collected condition is completed or undone, the item goes to the asset bar
            // unless autoCollect was set; for example, with autoCollect true the item is not moved
            // but the camera still resets.
            if (CheckAndExecuteCondition(ConditionEvent.Collected,
                    interactable.GetInteractableName()))
            {
                if (!autoCollect)
                {
                    AssetBar.instance.MoveToAssetbar(interactable);
                }

                autoCollect = false;
                ResetCameraPosition();
            }

            autoCollect = false;

            RefreshTaskCollection();
        }

        /// <summary>
        /// Clears the current inventory selection as if the player had deselected it, firing
        /// Deselected then Clicked for that item; with nothing selected only the refresh runs.
        /// </summary>
        public void AutoDeselectInvoked()
        {
            if (selectedInventoryItem != null)
            {
                CheckAndExecuteCondition(ConditionEvent.Deselected,
                    selectedInventoryItem.GetInteractableName());
                CheckAndExecuteCondition(ConditionEvent.Clicked,
                    selectedInventoryItem.GetInteractableName());
                selectedInventoryItem = null;
            }

            RefreshTaskCollection();
        }

        /// <summary>
        /// Handles a tap on an inventory entry in three cases: nothing selected, so it becomes
        /// selected; the same entry tapped again, so it is deselected; a different entry, so the
        /// old one gets Deselected and Clicked and the new one Selected. For example, with A
        /// selected and B tapped the events are Deselected A, Clicked A, Selected B, then Clicked
        /// B.
        /// </summary>
        private void InventorySelect(InventoryObjectCollection inventoryObject)
        {
            if (selectedInventoryItem == null)
            {
                selectedInventoryItem = inventoryObject;
                CheckAndExecuteCondition(ConditionEvent.Selected,
                    inventoryObject.GetInteractableName());
            }
            else if (selectedInventoryItem == inventoryObject)
            {
                selectedInventoryItem = null;
                CheckAndExecuteCondition(ConditionEvent.Deselected,
                    inventoryObject.GetInteractableName());
            }
            else
            {
                CheckAndExecuteCondition(ConditionEvent.Deselected,
                    selectedInventoryItem.GetInteractableName());
                CheckAndExecuteCondition(ConditionEvent.Clicked,
                    selectedInventoryItem.GetInteractableName());

                CheckAndExecuteCondition(ConditionEvent.Selected,
                    inventoryObject.GetInteractableName());
                selectedInventoryItem = inventoryObject;
            }

            // Every tap, in all three cases, also counts as a Clicked event for the tapped entry.
            CheckAndExecuteCondition(ConditionEvent.Clicked,
                inventoryObject.GetInteractableName());

            RefreshTaskCollection();
        }

        private void InteractableSelected(InteractableObject interactable)
        {
        }

        private void InteractableDeselected(InteractableObject interactable)
        {
        }

        /// <summary>
        /// Accepts or rejects a drop by asking IsDropGood, which only checks and changes no
        /// condition. The DroppedOn condition is executed through the dropIsGood event, whose
        /// listeners include DropIsGood below.
        /// </summary>
        private void InteractableDropped(InteractableObject droppedObject, InteractableObject dropSpot)
        {
            if (IsDropGood(droppedObject, dropSpot))
            {
                bool moveDroppable = true;
                // GetComponent result is used through Unity's object-to-bool conversion, so this
                // is true when the component exists.
                if (droppedObject.GetComponent<DontMoveDroppable>())
                {
                    moveDroppable = false;
                }

                // The dropped object is hidden unless it has DraggableOnDropObject with
                // disableOnDrop turned off; an object without that component is always hidden.
                if (droppedObject.GetComponent<DraggableOnDropObject>() == null || droppedObject.GetComponent<DraggableOnDropObject>().disableOnDrop)
                {
                    if (moveDroppable)
                    {
                        droppedObject.transform.position += disabledPositionOffset;
                    }

                    droppedObject.gameObject.SetActive(false);
                }

                // Raised after the object is hidden; DropIsGood, subscribed in Start, turns this
                // into a DroppedOn condition execution.
                InteractableObjectEvents.instance.dropIsGood.Invoke(droppedObject, dropSpot);

                ResetCameraPosition();



                // Deselects everything in the asset bar unless the object has DroppableObject or
                // DraggableOnDropObject with deselectAllOnDrop turned off; with neither component
                // present the deselect always happens.
                if (!((droppedObject.GetComponent<DroppableObject>() != null &&
                       !droppedObject.GetComponent<DroppableObject>().deselectAllOnDrop)
                      || (droppedObject.GetComponent<DraggableOnDropObject>() != null &&
                          !droppedObject.GetComponent<DraggableOnDropObject>().deselectAllOnDrop)))
                {
                    AssetBar.instance.Deselect(true, true);
                }
            }
            else
            {
                // A rejected drop hides the object by the same rules as an accepted one, but
                // raises no event, leaves the camera and the selection alone, and changes no
                // condition.
                bool moveDroppable = true;
                if (droppedObject.GetComponent<DontMoveDroppable>())
                {
                    moveDroppable = false;
                }

                if (droppedObject.GetComponent<DraggableOnDropObject>() == null ||
                    droppedObject.GetComponent<DraggableOnDropObject>().disableOnDrop)
                {
                    if (moveDroppable)
                    {
                        droppedObject.transform.position += disabledPositionOffset;
                    }

                    droppedObject.gameObject.SetActive(false);
                }
            }

            RefreshTaskCollection();
        }

        /// <summary>
        /// Executes the two-name DroppedOn condition for the pair, with the dropped object first
        /// and the drop spot second.
        /// </summary>
        private void DropIsGood(InteractableObject droppedObject, InteractableObject dropSpot)
        {
            CheckAndExecuteCondition(ConditionEvent.DroppedOn,
                droppedObject.GetInteractableName(), dropSpot.GetInteractableName());
        }


        /// <summary>
        /// Both objects must be present before the names are read; they come from the
        /// InteractableCollection component rather than GetInteractableName. Status is refreshed
        /// even when one is null.
        /// </summary>
        private void InteractableStayingInTime(InteractableObject stayingObject, InteractableObject dropSpot)
        {
            if (stayingObject != null && dropSpot != null)
            {
                CheckAndExecuteCondition(ConditionEvent.StayInTime,
                    stayingObject.GetComponent<InteractableCollection>().interactableName,
                    dropSpot.GetComponent<InteractableCollection>().interactableName);
            }

            RefreshTaskCollection();
        }

        private void InteractableStayingOnMove(InteractableObject stayingObject, InteractableObject dropSpot)
        {
            if (stayingObject != null && dropSpot != null)
            {
                CheckAndExecuteCondition(ConditionEvent.StayOnMove,
                    stayingObject.GetComponent<InteractableCollection>().interactableName,
                    dropSpot.GetComponent<InteractableCollection>().interactableName);
            }

            RefreshTaskCollection();
        }


        /// <summary>
        /// Before dragging starts, a different selected item is deselected with Deselected and
        /// Clicked events; dragging the selected item itself keeps the selection. No refresh
        /// follows here.
        /// </summary>
        private void InventoryDragStarted(InventoryObjectCollection inventoryObject)
        {
            if (selectedInventoryItem != null && selectedInventoryItem != inventoryObject)
            {
                CheckAndExecuteCondition(ConditionEvent.Deselected,
                    selectedInventoryItem.GetInteractableName());
                CheckAndExecuteCondition(ConditionEvent.Clicked,
                    selectedInventoryItem.GetInteractableName());

                selectedInventoryItem = null;
            }

            InteractionController.instance.StartDraggingFromInventory(inventoryObject);
        }

        private void AssetCrafted(InventoryObjectCollection inventoryObject)
        {
        }


        /// <summary>
        /// Answers true only when both objects exist and some condition would accept DroppedOn for
        /// this pair; a null on either side rejects the drop.
        /// </summary>
        public bool IsDropGood(InteractableObject droppedObject, InteractableObject dropSpot)
        {
            if (droppedObject != null && dropSpot != null)
            {
                return CheckCondition(ConditionEvent.DroppedOn,
                    droppedObject.GetInteractableName(), dropSpot.GetInteractableName());
            }

            return false;
        }

        private bool IsCollectibleValid(InteractableObject interactable)
        {
            return CheckCondition(ConditionEvent.Collected,
                interactable.GetComponent<InteractableCollection>().interactableName);
        }

        /// <summary>
        /// Asks each task of a collection to re-check its conditions, then the collection to check
        /// its tasks, one collection at a time in array order.
        /// </summary>
        public void RefreshTaskCollection()
        {
            for (var i = 0; i < level.taskCollection.Length; i++)
            {
                for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                {
                    level.taskCollection[i].tasks[j].CheckConditions();
                }

                level.taskCollection[i].CheckTasks();
            }

            // A second pass calls CheckTasks on every collection again, after the tasks of all
            // collections have re-checked their conditions in the first pass.
            for (var i = 0; i < level.taskCollection.Length; i++)
            {
                level.taskCollection[i].CheckTasks();
            }

            if (HintManager.instance.IsFinishLevelNext())
            {
                Debug.Log("enable finish collider");
            }
        }

        //checks if any condition you may do is valid -> cost nothing
        public bool CheckCondition(ConditionEvent condition, string interactableName0)
        {
            isCurrentConditionNonFlow = false;
            for (var i = 0; i < level.taskCollection.Length; i++)
            {
                if (level.taskCollection[i].isFinished || !(level.taskCollection[i].isActive))
                    continue;

                for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                {
                    if (level.taskCollection[i].tasks[j].isCompleted)
                        continue;

                    for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                    {
                        if (!level.taskCollection[i].tasks[j].conditions[k].completed)
                        {
                            if (level.taskCollection[i].tasks[j].conditions[k].CheckCondition(condition,
                                    interactableName0))
                            {
                                return true;
                            }
                        }
                        else if (level.taskCollection[i].tasks[j].conditions[k].completed &&
                                 level.taskCollection[i].tasks[j].conditions[k].canBeUnfinished)
                        {
                            if (level.taskCollection[i].tasks[j].conditions[k].CheckCondition(condition,
                                    interactableName0))
                            {
                                return true;
                            }
                        }
                    }
                }


                for (int k = 0; k < level.taskCollection[i].nonFlowConditions.Count; k++)
                {
                    if (!level.taskCollection[i].nonFlowConditions[k].completed)
                    {
                        if (level.taskCollection[i].nonFlowConditions[k].CheckCondition(condition,
                                interactableName0))
                        {
                            isCurrentConditionNonFlow = true;
                            return true;
                        }
                    }
                    else if (level.taskCollection[i].nonFlowConditions[k].completed &&
                             level.taskCollection[i].nonFlowConditions[k].canBeUnfinished)
                    {
                        if (level.taskCollection[i].nonFlowConditions[k].CheckCondition(condition,
                                interactableName0))
                        {
                            isCurrentConditionNonFlow = true;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same search as the one-name overload for a pair of names, such as a dropped object and a
        /// drop spot. If nothing matches there, a final pass covers every collection, including
        /// finished or inactive ones and completed tasks, asking only conditions that are completed
        /// and canBeUnfinished.
        /// </summary>
        public bool CheckCondition(ConditionEvent condition, string interactableName0,
            string interactableName1)
        {
            for (var i = 0; i < level.taskCollection.Length; i++)
            {
                if (level.taskCollection[i].isFinished || !(level.taskCollection[i].isActive))
                    continue;

                for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                {
                    if (level.taskCollection[i].tasks[j].isCompleted)
                        continue;

                    for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                    {
                        if (!level.taskCollection[i].tasks[j].conditions[k].completed)
                        {
                            if (level.taskCollection[i].tasks[j].conditions[k].CheckCondition(condition,
                                    interactableName0, interactableName1))
                            {
                                return true;
                            }
                        }
                        else if (level.taskCollection[i].tasks[j].conditions[k].completed &&
                                 level.taskCollection[i].tasks[j].conditions[k].canBeUnfinished)
                        {
                            if (level.taskCollection[i].tasks[j].conditions[k].CheckCondition(condition,
                                    interactableName0, interactableName1))
                            {
                                return true;
                            }
                        }
                    }
                }

                for (int k = 0; k < level.taskCollection[i].nonFlowConditions.Count; k++)
                {
                    if (!level.taskCollection[i].nonFlowConditions[k].completed)
                    {
                        if (level.taskCollection[i].nonFlowConditions[k].CheckCondition(condition,
                                interactableName0, interactableName1))
                        {
                            return true;
                        }
                    }
                    else if (level.taskCollection[i].nonFlowConditions[k].completed &&
                             level.taskCollection[i].nonFlowConditions[k].canBeUnfinished)
                    {
                        if (level.taskCollection[i].nonFlowConditions[k].CheckCondition(condition,
                                interactableName0, interactableName1))
                        {
                            return true;
                        }
                    }
                }
            }

            for (int i = 0; i < level.taskCollection.Length; i++)
            {
                for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                {
                    for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                    {
                        if (level.taskCollection[i].tasks[j].conditions[k].completed &&
                            level.taskCollection[i].tasks[j].conditions[k].canBeUnfinished)
                        {
                            if (level.taskCollection[i].tasks[j].conditions[k].CheckCondition(condition,
                                    interactableName0, interactableName1))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tries first to complete something, then to undo something, and changes at most one
        /// condition per call, since it returns on the first condition that reports success.
        /// Callers rely on the boolean to know whether anything changed, then refresh status
        /// themselves.
        /// </summary>
        public bool CheckAndExecuteCondition(ConditionEvent condition, string interactableName0)
        {
            isCurrentConditionNonFlow = false;
            for (var i = 0; i < level.taskCollection.Length; i++)
            {
                if (level.taskCollection[i].isFinished || !(level.taskCollection[i].isActive))
                    continue;

                for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                {
                    if (level.taskCollection[i].tasks[j].isCompleted)
                        continue;

                    for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                    {
                        // The completing pass only looks at conditions not yet completed, in
                        // active unfinished collections and tasks not yet completed.
                        if (!level.taskCollection[i].tasks[j].conditions[k].completed)
                        {
                            if (level.taskCollection[i].tasks[j].conditions[k].CheckAndExecuteCondition(
                                    condition,
                                    interactableName0))
                            {
                                return true;
                            }
                        }
                    }
                }

                for (int k = 0; k < level.taskCollection[i].nonFlowConditions.Count; k++)
                {
                    if (!level.taskCollection[i].nonFlowConditions[k].completed)
                    {
                        if (level.taskCollection[i].nonFlowConditions[k].CheckAndExecuteCondition(condition,
                                interactableName0))
                        {
                            isCurrentConditionNonFlow = true;
                            return true;
                        }
                    }
                }
            }

            // Reached only when nothing was completed. This pass ignores the collection's isActive
            // and isFinished flags and the task's isCompleted, and offers the event to conditions
            // that are completed and canBeUnfinished, so the same action can reverse one. For
            // example, a Clicked event on an item whose only matching condition is already
            // completed and reversible lands here.
            for (int i = 0; i < level.taskCollection.Length; i++)
            {
                for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                {
                    for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                    {
                        if (level.taskCollection[i].tasks[j].conditions[k].completed &&
                            level.taskCollection[i].tasks[j].conditions[k].canBeUnfinished)
                        {
                            if (level.taskCollection[i].tasks[j].conditions[k]
                                .CheckAndUndoneCondition(condition,
                                    interactableName0))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Reversible nonFlowConditions of a collection are tried only after that
                // collection's task conditions found nothing to undo.
                for (int k = 0; k < level.taskCollection[i].nonFlowConditions.Count; k++)
                {
                    if (level.taskCollection[i].nonFlowConditions[k].completed &&
                        level.taskCollection[i].nonFlowConditions[k].canBeUnfinished)
                    {
                        if (level.taskCollection[i].nonFlowConditions[k].CheckAndUndoneCondition(condition,
                                interactableName0))
                        {
                            isCurrentConditionNonFlow = true;
                            return true;
                        }
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// Two-name form of the same complete-then-undo search, used for pair events such as
        /// DroppedOn, StayInTime and StayOnMove; both names are passed on to each condition in the
        /// same order.
        /// </summary>
        public bool CheckAndExecuteCondition(ConditionEvent condition, string interactableName0,
            string interactableName1)
        {
            isCurrentConditionNonFlow = false;
            for (var i = 0; i < level.taskCollection.Length; i++)
            {
                if (level.taskCollection[i].isFinished || !(level.taskCollection[i].isActive))
                    continue;
                for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                {
                    if (level.taskCollection[i].tasks[j].isCompleted)
                        continue;

                    for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                    {
                        if (!level.taskCollection[i].tasks[j].conditions[k].completed)
                        {
                            if (level.taskCollection[i].tasks[j].conditions[k].CheckAndExecuteCondition(
                                    condition,
                                    interactableName0, interactableName1))
                            {
                                return true;
                            }
                        }
                    }
                }


                for (int k = 0; k < level.taskCollection[i].nonFlowConditions.Count; k++)
                {
                    if (!level.taskCollection[i].nonFlowConditions[k].completed)
                    {
                        if (level.taskCollection[i].nonFlowConditions[k].CheckAndExecuteCondition(condition,
                                interactableName0, interactableName1))
                        {
                            isCurrentConditionNonFlow = true;
                            return true;
                        }
                    }
                }
            }

            // As in the one-name form, undoing is tried only after no incomplete condition
            // accepted the pair, and covers every collection and task regardless of their flags.
            for (int i = 0; i < level.taskCollection.Length; i++)
            {
                for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                {
                    for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                    {
                        if (level.taskCollection[i].tasks[j].conditions[k].completed &&
                            level.taskCollection[i].tasks[j].conditions[k].canBeUnfinished)
                        {
                            if (level.taskCollection[i].tasks[j].conditions[k]
                                .CheckAndUndoneCondition(condition,
                                    interactableName0, interactableName1))
                            {
                                return true;
                            }
                        }
                    }
                }

                for (int k = 0; k < level.taskCollection[i].nonFlowConditions.Count; k++)
                {
                    if (level.taskCollection[i].nonFlowConditions[k].completed &&
                        level.taskCollection[i].nonFlowConditions[k].canBeUnfinished)
                    {
                        if (level.taskCollection[i].nonFlowConditions[k].CheckAndUndoneCondition(condition,
                                interactableName0, interactableName1))
                        {
                            isCurrentConditionNonFlow = true;
                            return true;
                        }
                    }
                }
            }


            return false;
        }
    }
}
