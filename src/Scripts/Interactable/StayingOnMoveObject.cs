/*
 * A draggable object that raises the staying-on-move event while it stays inside a trigger,
 * throttled so events are more than minimumTimeBetweenMoves apart.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class StayingOnMoveObject : DraggableObject
    {
        public float minimumTimeBetweenMoves;
        private float timeOfLastMove;
        private DropSpotObject currentDropSpotTrigger;

        public override void OnStayTriggerInteractable(InteractableCollection trigger)
        {
            base.OnStayTriggerInteractable(trigger);
            Debug.Log(trigger.name);
            var triggerDS = trigger.GetComponent<DropSpotObject>();
            // A trigger without a DropSpotObject keeps the previous spot, which may be null, yet
            // can still raise the event.
            if (triggerDS != null)
            {
                currentDropSpotTrigger = triggerDS;
            }
            // Uses unscaled real time. With a minimum of 0.5 and the last move at 10.0, a call at
            // 10.4 is skipped and one at 10.6 fires.
            if ((Time.realtimeSinceStartup - timeOfLastMove) > minimumTimeBetweenMoves)
            {
                timeOfLastMove = Time.realtimeSinceStartup;
                StayedInObject();
            }
        }

        private void StayedInObject()
        {
            Debug.Log("StayedInObject");
            InteractableObjectEvents.instance.interactableStayingOnMove.Invoke(this, currentDropSpotTrigger);
        }
    }
}
