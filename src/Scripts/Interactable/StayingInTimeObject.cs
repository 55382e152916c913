/*
 * A draggable object that raises the shared staying-in-time event while it rests in a drop spot.
 * The event fires either once on entry or every repeatTime seconds, until the object leaves the
 * spot or the mouse is released.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class StayingInTimeObject : DraggableObject
    {
        public float repeatTime;
        private DropSpotObject currentDropSpotTrigger;

        public override void MouseUp(Vector3 mousePosition, bool isClick)
        {
            base.MouseUp(mousePosition, isClick);
            // Stops the repeating event on release so it does not keep firing for a dropped
            // object.
            CancelInvoke("StayedInObject");
        }

        public override void OnEnterTriggerInteractable(InteractableCollection trigger)
        {
            base.OnEnterTriggerInteractable(trigger);
            var triggerDS = trigger.GetComponent<DropSpotObject>();
            // Triggers without a DropSpotObject get only the base handling.
            if(triggerDS != null)
            {
                currentDropSpotTrigger = triggerDS;
                // With repeatTime 2, the event fires at entry and then at 2, 4 and 6 seconds; zero
                // or less fires once immediately.
                if (repeatTime > 0)
                {
                    InvokeRepeating("StayedInObject", 0, repeatTime);
                }
                else
                {
                    StayedInObject();
                }

                Debug.Log("OnEnterTriggerInteractable");
            }
        }
        public override void OnExitTriggerInteractable(InteractableCollection trigger)
        {
            CancelInvoke("StayedInObject");
            // Cleared after cancelling, so the spot is only held while inside it.
            currentDropSpotTrigger = null;
        }

        private void StayedInObject()
        {
            Debug.Log("StayedInObject");
            InteractableObjectEvents.instance.interactableStayingInTime.Invoke(this, currentDropSpotTrigger);
        }
    }
}
