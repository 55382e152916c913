/*
 * Abstract base that separates a click from a pan on world objects. MouseDown records the pointer
 * position and the time. MouseDrag cancels the click once the pointer moves more than about 44.7
 * units or the press lasts over 0.8 s, and from then on every drag frame is forwarded to
 * InputManager as camera movement. MouseUp relies on the caller's isClick flag, not on
 * clickIsValid. InteractableClicked raises interactableClicked unless a drop conflict claims the
 * click.
 */
using Interfaces.Tasks;
using UnityEngine;

namespace Interfaces.Interactable
{
    public abstract class ClickableObject : InteractableObject
    {
        /// <summary>
        /// Compared against sqrMagnitude, so the limit is √2000 ≈ 44.7 units. For example, a
        /// movement of (30, 35) gives 2125, which cancels the click.
        /// </summary>
        private static float minMagnitude = 2000f;
        private static float minSeconds = 0.8f;
        private float timeOfMouseDown;
        private Vector3 positionOfMouseDown;
        private bool clickIsValid;

        public override void MouseDown(Vector3 mousePosition)
        {
            base.MouseDown(mousePosition);
            positionOfMouseDown = mousePosition;
            // Real time is used, so the 0.8 s limit is not affected by Time.timeScale.
            timeOfMouseDown = Time.realtimeSinceStartup;
            clickIsValid = true;
        }

        public override void MouseDrag(Vector3 mousePosition)
        {
            base.MouseDrag(mousePosition);
            Vector3 distance = mousePosition - positionOfMouseDown;
            // Once invalid, the click stays invalid until the next MouseDown, and each later drag
            // pans.
            if (!clickIsValid)
            {
            }
            else if (distance.sqrMagnitude > minMagnitude)
            {
                clickIsValid = false;
            }
            else if (Time.realtimeSinceStartup - timeOfMouseDown > minSeconds)
            {
                clickIsValid = false;
            }
            if (!clickIsValid)
            {
                ActLikePan();
            }
        }

        public override void MouseUp(Vector3 mousePosition, bool isClick)
        {
            base.MouseUp(mousePosition, isClick);

            if (isClick)
                InteractableClicked();
        }

        public virtual void InteractableClicked()
        {
            if (CheckDropClickConflict())
                return;
            InteractableObjectEvents.instance.interactableClicked.Invoke(this);
        }

        /// <summary>
        /// Returns true to suppress the click when the object also has a DropSpotObject and either
        /// its conflict flag is set or the selected asset is a correct drop for it.
        /// AssetBar.instance must exist whenever a drop spot is present.
        /// </summary>
        protected bool CheckDropClickConflict()
        {
            DropSpotObject dropSpot = GetComponent<DropSpotObject>();

            if (!dropSpot)
                return false;

            if (dropSpot.dropspotAndClickableConflict || (AssetBar.instance.selected && SingleLevelController.instance.IsDropGood(AssetBar.instance.GetAssetInInteractables(AssetBar.instance.selected).GetComponent<InteractableObject>(), dropSpot)))
            {
                /* if the drop is supposed to be the correct one, then we're here only because 
                 * our drop and click object are whatever.
                 * Assume this object to be the right one, and click it. */
                dropSpot.dropspotAndClickableConflict = false;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Virtual, so subclasses can replace the pan response.
        /// </summary>
        public virtual void ActLikePan()
        {
            InputManager.instance.MoveWithInput();
        }
    }
}
