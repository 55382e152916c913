/*
 * A clickable object that logs each click and then hands it to ClickableObject unchanged.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class DropSpotClickableObject : ClickableObject
    {
        public override void InteractableClicked()
        {
            Debug.Log("InteractableClicked");
            base.InteractableClicked();
        }
    }
}
