/*
 * Handles dropping a dragged item onto other interactables. Trigger enter and exit keep a list of
 * what the item overlaps, and on release the first overlap that SingleLevelController accepts
 * receives an interactableDroppedOn event and the item is hidden. If none is accepted, the asset
 * bar is deselected and the item is hidden and deactivated. While the item overlaps a
 * DropSpotObject, both it and the drop spot run CheckTrigger with each other's name, so either
 * side can fire its configured enter or exit reactions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Interfaces.Interactable
{
    /// <summary>
    /// Links an interactable name to the reaction IDs that CheckTrigger invokes on entering or
    /// leaving it.
    /// </summary>
    [System.Serializable]
    public class TriggerEvents
    {
        public string interactableName;
        public string onEnterReactionID;
        public string onExitReactionID;
        public UnityEvent onTriggerEnter, onTriggerExit;
    }

    public class DroppableObject : DraggableObject
    {
        public List<InteractableCollection> colliders = new List<InteractableCollection>();
        public List<TriggerEvents> triggerEvents = new List<TriggerEvents>();
        public bool deselectAllOnDrop = true, useEnterExitEvents;
        [ReadOnly] public int amount = 1;

        private void Start()
        {
            // While an active CollectableObject sits on the same GameObject, this item stays
            // inactive.
            if (GetComponent<CollectableObject>() != null && GetComponent<CollectableObject>().isActive)
            {
                isActive = false;
                return;
            }
            isActive = true;
        }

        public override void MouseUp(Vector3 mousePosition, bool isClick)
        {
            if (colliders.Count > 0)
            {
                // Overlaps are checked in the order they were entered, and the first accepted one
                // wins.
                for (int i = 0; i < colliders.Count; i++)
                {
                    if (SingleLevelController.instance.IsDropGood(this, colliders[i].GetComponent<InteractableObject>()))
                    {
                        InteractableObjectEvents.instance.interactableDroppedOn.Invoke(this, colliders[i].GetComponent<DropSpotObject>());
                        // The list is cleared on both outcomes so that overlaps don't carry over
                        // into the next drag.
                        colliders.Clear();
                        gameObject.SetActive(false);
                        return;
                    }
                }
                colliders.Clear();
            }
            AssetBar.instance.Deselect(true, true);
            gameObject.SetActive(false);
            isActive = false;
        }

        public override void OnEnterTriggerInteractable(InteractableCollection trigger)
        {
            base.OnEnterTriggerInteractable(trigger);
            // While a zoom zone is open, only triggers tagged "colliderTag" are tracked.
            if (ZoomZoneController.instance.isSomethingOpened() && trigger.tag != "colliderTag")
                return;

            colliders.Add(trigger);
            if (trigger.GetComponent<DropSpotObject>())
            {
                // Each side receives the other's name: the drop spot gets this item's name, and
                // this item gets the drop spot's.
                trigger.GetComponent<DropSpotObject>().CheckTrigger(GetInteractableName(), true);
                this.CheckTrigger(trigger.GetComponent<DropSpotObject>().GetInteractableName(), true);
            }
        }

        public override void OnExitTriggerInteractable(InteractableCollection trigger)
        {
            if (ZoomZoneController.instance.isSomethingOpened() && trigger.tag != "colliderTag")
                return;
            colliders.Remove(trigger);

            if (trigger.GetComponent<DropSpotObject>())
            {
                trigger.GetComponent<DropSpotObject>().CheckTrigger(GetInteractableName(), false);
                this.CheckTrigger(trigger.GetComponent<DropSpotObject>().GetInteractableName(), false);
            }
        }

        public void CheckTrigger(string interactableName, bool enter = true)
        {
            // Nothing fires unless useEnterExitEvents is set. Every entry whose name matches
            // fires, so duplicate names invoke several reactions.
            if (useEnterExitEvents)
            {
                for (int i = 0; i < triggerEvents.Count; i++)
                {
                    if (triggerEvents[i].interactableName.Equals(interactableName))
                    {
                        if (enter)
                        {
                            ReactionController.instance.InvokeReaction(triggerEvents[i].onEnterReactionID, ReactionObject.CompletionType.Normal);
                        }
                        else
                        {
                            ReactionController.instance.InvokeReaction(triggerEvents[i].onExitReactionID, ReactionObject.CompletionType.Normal);
                        }
                    }
                }
            }
        }
    }
}
