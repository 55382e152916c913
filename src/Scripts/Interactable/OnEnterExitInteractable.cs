/*
 * Maps trigger contacts to events set up in the inspector. When another interactable enters or
 * leaves, every TriggerEvent whose interactableName equals the other object's interactableName
 * fires its enter or exit UnityEvent. Matching is by exact string equality, and each duplicate
 * entry in the list fires.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace Interfaces.Interactable
{
    public class OnEnterExitInteractable : DraggableObject
    {
        public List<TriggerEvent> triggerEvents = new List<TriggerEvent>();
        public override void OnEnterTriggerInteractable(InteractableCollection trigger)
        {
            for (int i = 0; i < triggerEvents.Count; i++)
            {
                if (trigger.interactableName.Equals(triggerEvents[i].interactableName))
                {
                    Debug.Log("Enter something = " + trigger.name);
                    triggerEvents[i].onEnterTrigger.Invoke();
                }
            }
        }

        public override void OnExitTriggerInteractable(InteractableCollection trigger)
        {
            for (int i = 0; i < triggerEvents.Count; i++)
            {
                if (trigger.interactableName.Equals(triggerEvents[i].interactableName))
                {
                    Debug.Log("Enter something = " + trigger.name);
                    triggerEvents[i].onExitTrigger.Invoke();
                }
            }
        }
    }
    /// <summary>
    /// Serializable so the list can be edited in the inspector. Each entry pairs a name with its
    /// enter and exit responses.
    /// </summary>
    [Serializable]
    public class TriggerEvent
    {
        public string interactableName;
        public UnityEngine.Events.UnityEvent onEnterTrigger;
        public UnityEngine.Events.UnityEvent onExitTrigger;
    }
}
