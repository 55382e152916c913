/*
 * Concrete clickable object that keeps the base click behaviour unchanged.
 */
namespace Interfaces.Interactable
{
    public class ClickEventObject: ClickableObject
    {
        public override void InteractableClicked()
        {
            base.InteractableClicked();
        }
    }
}
