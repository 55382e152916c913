/*
 * Tracks the start of a swipe. MouseDown sets startedSwipe and stores the press point in world
 * space through the interaction camera, and MouseUp clears the flag. Each handler also runs the
 * base behaviour and logs its stage.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class SwipeObject : InteractableObject
    {
        bool startedSwipe;
        
        private Vector3 mouseStartPosition;
        public override void MouseDown(Vector3 mousePosition)
        {
            base.MouseDown(mousePosition);
            Debug.Log("MouseDown");
            startedSwipe = true;
            mouseStartPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
        }

        public override void MouseDrag(Vector3 mousePosition)
        {
            base.MouseDrag(mousePosition);
            Debug.Log("MouseDrag");
        }
        public override void MouseUp(Vector3 mousePosition, bool isClick)
        {
            base.MouseUp(mousePosition, isClick);
            startedSwipe = false;
            Debug.Log("MouseUp");
        }

        void ObjectSwiped()
        {

        }
    }
}
