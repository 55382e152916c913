/*
 * Handles clicks on an asset-bar item by choosing among three outcomes. If the item carries a
 * ZoomZoneClickObject, that object's click runs unless its zone is already the open one.
 * Otherwise, a collection with pieces still missing opens its zoom zone at the item's position.
 * Any other item raises inventorySelect. Clicks are dropped when InputManager.isBlockerActive
 * returns false.
 */
using Interfaces.Interactable;

namespace Interfaces.Inventory
{
    public class SelectableInventoryObject : InventoryObject
    {
        private InventoryObjectCollection inventoryObjectCollection;
        private ZoomZoneClickObject zoomZoneClickObject;
        private void Start()
        {
            // Looked up in Start, so a click that arrives before Start runs sees null references.
            inventoryObjectCollection = GetComponent<InventoryObjectCollection>();
            if (GetComponent<ZoomZoneClickObject>() != null)
            {
                zoomZoneClickObject = GetComponent<ZoomZoneClickObject>();
            }
        }

        public override void Click()
        {
            if (!InputManager.instance.isBlockerActive())
            {
                return;
            }

            if (zoomZoneClickObject != null)
            {
                if (!isAlreadyOpened(zoomZoneClickObject.GetInteractableName()))
                    zoomZoneClickObject.InteractableClicked();
            }
            else if (inventoryObjectCollection && inventoryObjectCollection.completeIndex > 0)
            {
                if (!isAlreadyOpened(inventoryObjectCollection.interactableName))
                {
                    ZoomZoneController.instance.FindZoomZoneAndOpen(inventoryObjectCollection.interactableName, transform.position, true);
                }
            }
            else
            {
                InteractableObjectEvents.instance.inventorySelect.Invoke(inventoryObjectCollection);
            }
        }

        private bool isAlreadyOpened(string interactableName)
        {
            // Returns true only when a zone is open and its id equals the given name, which keeps
            // the same zone from being opened twice.
            if(ZoomZoneController.instance.isSomethingOpened() && ZoomZoneController.instance.GetOpenedZoomZoneId().Equals(interactableName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the inherited isAcitve flag, which gates all three pointer handlers of the base
        /// class.
        /// </summary>
        public void SetSelectActive(bool active)
        {
            isAcitve = active;
        }
    }
}
