/*
 * Toggles selection on each click and sends the new state, passing itself, through the shared
 * InteractableObjectEvents selected or deselected event.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class SelectableObject : ClickableObject
    {
        public bool selected;
        public override void InteractableClicked()
        {
            selected = !selected;
            if (selected)
            {
                InteractableObjectEvents.instance.interactableSelected.Invoke(this);
            }
            else
            {
                InteractableObjectEvents.instance.interactableDeselected.Invoke(this);
            }
        }
    }
}
