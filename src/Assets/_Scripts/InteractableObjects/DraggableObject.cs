/*
 * A draggable interactable that follows the pointer by the offset from where the press began. On
 * release it hides itself unless it also carries a drop component.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class DraggableObject : InteractableObject
    {
        private Vector3 mouseStartPosition, objectStartPosition;

        private void Start()
        {
            // Starts disabled while an active CollectableObject is present;
            // StartDraggingFromInventory switches it on later.
            if (GetComponent<CollectableObject>() != null && GetComponent<CollectableObject>().isActive)
            {
                isActive = false;
                return;
            }
            isActive = true;
        }
        public override void MouseDown(Vector3 mousePosition)
        {
            mouseStartPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            objectStartPosition = this.transform.position;
        }

        public override void MouseUp(Vector3 mousePosition, bool isClick)
        {
            // Without DroppableObject or DraggableOnDropObject on it, the object is hidden on
            // release; in either case it stops accepting drags until it is reactivated.
            if (!GetComponent<DroppableObject>() && !GetComponent<DraggableOnDropObject>())
            {
                gameObject.SetActive(false);
            }
            isActive = false;
        }

        public override void MouseDrag(Vector3 mousePosition)
        {
            base.MouseDrag(mousePosition);
            Vector3 mouseEndPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            // Example: a press at (2,3) with the object at (5,5), then the pointer at (4,2), moves
            // the object to (7,4) with z unchanged.
            Vector3 objectEndPosition = objectStartPosition + (mouseEndPosition - mouseStartPosition);
            transform.position = new Vector3(objectEndPosition.x, objectEndPosition.y, transform.position.z);
        }

        public void ReturnToStartPosition()
        {
            Debug.Log("ReturnToStartPosition");
            // Restores the position saved at the last MouseDown, including its z.
            transform.position = objectStartPosition;
        }
    }
}
