/*
 * Rotates the object about its z axis to follow the cursor around the object's screen position.
 * Both handlers read Input.mousePosition rather than the position passed in, and keep the grab
 * offset so the object does not snap.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class SimpleRotatableObject : InteractableObject
    {
        public bool enableRotation = true;
        private Vector3 myPosition;

        private float angleOffset;
        public override void MouseDown(Vector3 mousePosition)
        {
            base.MouseDown(mousePosition);
            myPosition = InteractionController.instance.interactionCamera.WorldToScreenPoint(transform.position);
            var currVec = Input.mousePosition - myPosition;
            var currAngle = Mathf.Atan2(transform.right.y, transform.right.x);
            var mouseAngle = Mathf.Atan2(currVec.y, currVec.x);
            // Example: with the right vector at 90° and the cursor at 30°, the offset is 60, so
            // dragging the cursor to 40° sets the object to 100°.
            angleOffset = (currAngle-mouseAngle)*Mathf.Rad2Deg;
        }

        public override void MouseDrag(Vector3 mousePosition)
        {
            base.MouseDrag(mousePosition);
            if (enableRotation)
            {
                var currVec = Input.mousePosition - myPosition;
                float rotation = Mathf.Atan2(currVec.y, currVec.x) * Mathf.Rad2Deg;
                transform.eulerAngles = new Vector3(0, 0, rotation + angleOffset);
            }
        }
    }
}
