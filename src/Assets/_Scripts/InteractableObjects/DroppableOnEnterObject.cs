/*
 * A draggable that counts as dropped the moment its trigger enters a DropSpotObject, without
 * waiting for release; release keeps DraggableObject's behaviour.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class DroppableOnEnterObject : DraggableObject
    {
        private DropSpotObject currentDropSpotTrigger;

        public override void MouseUp(Vector3 mousePosition, bool isClick)
        {
            base.MouseUp(mousePosition, isClick);
            Debug.Log("Droped on spot");
        }

        public override void OnEnterTriggerInteractable(InteractableCollection trigger)
        {
            Debug.Log("Something entered");
            base.OnEnterTriggerInteractable(trigger);
            DropSpotObject spot = trigger.GetComponent<DropSpotObject>();
            if (spot != null)
            {
                // Each entry into a spot raises interactableDroppedOn again, even while the
                // pointer is still held.
                currentDropSpotTrigger = spot;
                ObjectDropped();
            }
        }

        public override void OnExitTriggerInteractable(InteractableCollection trigger)
        {
            // Cleared on leaving any trigger, not only the stored spot.
            currentDropSpotTrigger = null;
        }

        private void ObjectDropped()
        {
            InteractableObjectEvents.instance.interactableDroppedOn.Invoke(this, currentDropSpotTrigger);
        }
    }
}
