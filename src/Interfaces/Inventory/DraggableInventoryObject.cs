/*
 * Lets the player pull an asset-bar item out by dragging it left. Press records the pointer's
 * world position, and each Update compares the current pointer position against it. Once the
 * horizontal pull passes the threshold and the item's collection is complete, the drag starts a
 * single time and raises inventoryDragStarted. Camera zoom is disabled while the item is held, and
 * Release turns it back on only when no zoom zone is open.
 */
using Interfaces.Interactable;
using UnityEngine;

namespace Interfaces.Inventory
{
    public class DraggableInventoryObject : InventoryObject
    {
        private bool selected;
        private bool isDragging;
        private Vector3 mouseStartPosition;
        private InventoryObjectCollection inventoryObjectCollection;
        public float fromAssetBarScale = 1;

        private void Start()
        {
            inventoryObjectCollection = GetComponent<InventoryObjectCollection>();
        }

        public override void Press()
        {
            base.Press();
            // Stored in world space through the interaction camera, so the threshold test below is
            // measured in world units rather than pixels.
            mouseStartPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(Input.mousePosition);
            selected = true;
            SetZoom(false);
        }

        public override void Release()
        {
            base.Release();
            if (ZoomZoneController.instance && !ZoomZoneController.instance.isSomethingOpened())
            {
                SetZoom(true);
            }
        }

        private void SetZoom(bool zoomEnabled)
        {
            if (CameraMoveController.instance != null)
            {
                CameraMoveController.instance.SetZoomEnabled(zoomEnabled);
            }
        }
        private void Update()
        {
            // Polling the raw mouse state resets the drag even when the button is released away
            // from this object, where OnPointerUp would not fire.
            if (Input.GetMouseButtonUp(0))
            {
                selected = false;
                isDragging = false;
            }
            Drag();
        }
        public void Drag()
        {
            // isDragging keeps the drag from starting more than once per press.
            if (selected && !isDragging && Input.GetMouseButton(0))
            {
                Vector3 actualPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(Input.mousePosition);
                // The pull counts only leftward motion. For example, with a start x of 3, a
                // current x of 1.5 and a threshold of 1, the pull is 1.5, which is greater than 1,
                // so the drag starts. An incomplete collection never starts a drag.
                if (mouseStartPosition.x - actualPosition.x > InventoryController.dragThreshold && inventoryObjectCollection.isComplete())
                {
                    isDragging = true;
                    StartedDragging();
                    if (AssetBar.instance != null)
                    {
                        AssetBar.instance.InventoryObjectPulled();
                    }
                }
            }
        }

        private void StartedDragging()
        {
            InteractableObjectEvents.instance.inventoryDragStarted.Invoke(inventoryObjectCollection);
        }
    }
}
