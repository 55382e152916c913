/*
 * A drag behaviour that decides on drop targets. With invokeOnEnter set, a target is accepted the
 * moment this object's trigger enters it. Otherwise entered targets are collected and tested on
 * mouse release, and the first one SingleLevelController approves raises interactableDroppedOn.
 * Entering and leaving a DropSpotObject also fires name-matched events on both sides through
 * CheckTrigger. With returnToOrigin set, the position stored at press is restored when no drop
 * happens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Interfaces.Interactable
{
    public class DraggableOnDropObject : InteractableObject
    {
        /// <summary>
        /// Triggers currently overlapped; filled on enter only when invokeOnEnter is false, and
        /// emptied on every release that finds entries.
        /// </summary>
        public List<InteractableCollection> colliders = new List<InteractableCollection>();
        public List<TriggerEvents> triggerEvents = new List<TriggerEvents>();

        public bool disableOnDrop, invokeOnEnter, deselectAllOnDrop = true, useEnterExitEvents, returnToOrigin;
        private Vector3 startPosition;
        public override void MouseDown(Vector3 mousePosition)
        {
            base.MouseDown(mousePosition);
            // The start position is refreshed only while returnToOrigin is on.
            if (returnToOrigin)
            {
                startPosition = transform.position;
            }
        }
        public override void MouseUp(Vector3 mousePosition, bool isClick)
        {
            if (colliders.Count > 0)
            {
                // When invokeOnEnter is set, any entries in the list are only cleared here and the
                // position is not restored.
                if (!invokeOnEnter)
                {
                    for (int i = 0; i < colliders.Count; i++)
                    {
                        Debug.Log(colliders[i].name, colliders[i].gameObject);
                        // Checked in list order; the first approved target wins, later overlaps
                        // are ignored and the position is kept.
                        if (SingleLevelController.instance.IsDropGood(this, colliders[i].GetComponent<InteractableObject>()))
                        {
                            InteractableObjectEvents.instance.interactableDroppedOn.Invoke(this, colliders[i].GetComponent<DropSpotObject>());
                            colliders.Clear();
                            Debug.Log("dropped on mouse up");
                            return;
                        }
                    }
                    // No overlapped target was approved, so the object goes back to where it was
                    // pressed.
                    if (returnToOrigin)
                    {
                        transform.position = startPosition;
                    }
                }
                colliders.Clear();
                return;
            }
            // Releasing over nothing also sends it back when returnToOrigin is set.
            if (returnToOrigin)
            {
                transform.position = startPosition;
            }

        }

        public override void OnEnterTriggerInteractable(InteractableCollection trigger)
        {
            base.OnEnterTriggerInteractable(trigger);
            Debug.Log("enter " + trigger.interactableName);
            // While a zoom zone is open, only triggers tagged colliderTag are considered.
            if (ZoomZoneController.instance.isSomethingOpened() && trigger.tag != "colliderTag")
                return;
            if (invokeOnEnter)
            {
                // Approval drops the object at once, while it is still held; a rejected target is
                // neither dropped on nor remembered.
                if (SingleLevelController.instance.IsDropGood(this, trigger.GetComponent<InteractableObject>()))
                {
                    InteractableObjectEvents.instance.interactableDroppedOn.Invoke(this, trigger.GetComponent<DropSpotObject>());
                    Debug.Log("dropped on enter");
                }
            }
            else
            {
                colliders.Add(trigger);
            }
            // Both sides are told about the overlap, each using the other's name, so name-matched
            // events on the spot and on this object fire together.
            if (trigger.GetComponent<DropSpotObject>())
            {
                trigger.GetComponent<DropSpotObject>().CheckTrigger(GetInteractableName(), true);
                this.CheckTrigger(trigger.GetComponent<DropSpotObject>().GetInteractableName(), true);
            }
        }

        public override void OnExitTriggerInteractable(InteractableCollection trigger)
        {
            if (ZoomZoneController.instance.isSomethingOpened() && trigger.tag != "colliderTag")
                return;
            // Removes one occurrence; nothing happens if the trigger was never added.
            colliders.Remove(trigger);

            if (trigger.GetComponent<DropSpotObject>())
            {
                trigger.GetComponent<DropSpotObject>().CheckTrigger(GetInteractableName(), false);
                this.CheckTrigger(trigger.GetComponent<DropSpotObject>().GetInteractableName(), false);
            }
        }

        /// <summary>
        /// Every TriggerEvents entry whose name equals the given one fires, so two entries with the
        /// same name both run; with useEnterExitEvents off nothing happens.
        /// </summary>
        public void CheckTrigger(string interactableName, bool enter = true)
        {
            if (useEnterExitEvents)
            {
                for (int i = 0; i < triggerEvents.Count; i++)
                {
                    if (triggerEvents[i].interactableName.Equals(interactableName))
                    {
                        if (enter)
                        {
                            triggerEvents[i].onTriggerEnter.Invoke();
                        }
                        else
                        {
                            triggerEvents[i].onTriggerExit.Invoke();
                        }
                    }
                }
            }
        }

        private void OnDisable()
        {
            Debug.Log("onDisable");
        }
    }
}
