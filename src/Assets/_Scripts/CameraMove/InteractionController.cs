/*
 * Manages the scene's interactables from a single globally reachable instance. On Start it makes
 * every InteractableCollection under this object, including inactive ones, cache its own
 * InteractableObject components, which StartDraggingFromInventory later depends on. Collections
 * registered for shake are kept in a list, and each one is announced through the objectShaken
 * event when CameraShaked runs. StartDraggingFromInventory turns an inventory item into its scene
 * counterpart, gets it ready to drag under the pointer and hands it to InputManager.
 */
using System.Collections.Generic;
using UnityEngine;
using Interfaces.Interactable;
using Interfaces.Inventory;
using Interfaces.CameraMove;

namespace Interfaces.Interactable
{
    public class InteractionController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the constructor and again in Awake; the last assignment wins.
        /// </summary>
        public static InteractionController instance;
        /// <summary>
        /// interactionCamera converts mouse screen positions into world positions here and in
        /// DraggableObject.
        /// </summary>
        public Camera interactionCamera, staticCamera;
        InteractableCollection activeInteractableCollection;
        GameObject dragObject;
        private Vector3 tempPos;
        /// <summary>
        /// Collections to notify on camera shake; Awake and Setup each replace it with an empty
        /// list, so registrations made before either call are dropped.
        /// </summary>
        public List<InteractableCollection> shakeObjects;

        public InteractionController()
        {
            instance = this;
            shakeObjects = new List<InteractableCollection>();
        }

        void Awake()
        {
            instance = this;
            shakeObjects = new List<InteractableCollection>();
        }


        public void Setup()
        {
            shakeObjects = new List<InteractableCollection>();
        }

        private void Start()
        {
            SetupInteractableCollections();
        }

        public void SetupInteractableCollections()
        {
            Debug.Log("SetupInteractableCollections");
            // Passing true includes inactive children, so collections that are switched on later
            // still have their interactables cached.
            InteractableCollection[] interactableCollections = transform.GetComponentsInChildren<InteractableCollection>(true);
            for (int i = 0; i < interactableCollections.Length; i++)
            {
                interactableCollections[i].GetInteractables();
            }
        }

        public void RegisterForShake(InteractableCollection collection)
        {
            Debug.Log("RegisterForShake: " + collection.interactableName);
            shakeObjects.Add(collection);
        }

        public void CameraShaked()
        {
            Debug.Log("CameraShaked");
            for (int i = 0; i < shakeObjects.Count; i++)
            {
                // One event per registered collection, passing its ShakeObject component; a
                // collection registered twice fires twice.
                InteractableObjectEvents.instance.objectShaken.Invoke(shakeObjects[i].GetComponent<ShakeObject>());
            }
        }

        public void StartDraggingFromInventory(InventoryObjectCollection inventoryObjectCollection)
        {
            Debug.Log("Start Dragging From Inventory!");

            // AssetBar maps the inventory item's name to the scene object that will be dragged.
            dragObject = AssetBar.instance.GetAssetInInteractables(inventoryObjectCollection.interactableName).gameObject;
            // Scale is reset to 1 so an item without DraggableInventoryObject drags at its natural
            // size; with one, a fromAssetBarScale of 0.5 gives (0.5, 0.5, 0.5).
            dragObject.transform.localScale = Vector3.one;
            if (inventoryObjectCollection.GetComponent<DraggableInventoryObject>())
            {
                dragObject.transform.localScale = Vector3.one * inventoryObjectCollection.GetComponent<DraggableInventoryObject>().fromAssetBarScale;
            }
            InteractableCollection interactableCollection = dragObject.GetComponent<InteractableCollection>();
            // Collect and click behaviours are switched off so the dragged object does not respond
            // as a pickup or a click target.
            if (dragObject.GetComponent<CollectableObject>() != null)
                dragObject.GetComponent<CollectableObject>().isActive = false;
            if (dragObject.GetComponent<ClickEventObject>() != null)
                dragObject.GetComponent<ClickEventObject>().isActive = false;
            // Child 0 and child 1 serve as two visual states: the first is hidden and the second
            // is shown while dragging.
            if (dragObject.transform.childCount > 0)
                dragObject.transform.GetChild(0).gameObject.SetActive(false);
            if (dragObject.transform.childCount > 1)
            {
                dragObject.transform.GetChild(1).gameObject.SetActive(true);
                //add material here
                SpriteRenderer[] spriteRenderers = dragObject.transform.GetChild(1).GetComponentsInChildren<SpriteRenderer>(true);
                for (int i = 0; i < spriteRenderers.Length; i++)
                {
                    // Every sprite under child 1, inactive ones included, takes
                    // ZoomZoneController's default material unless it carries
                    // SkipAddingDragMaterial.
                    if (!spriteRenderers[i].GetComponent<SkipAddingDragMaterial>())
                        spriteRenderers[i].material = ZoomZoneController.instance.defaultMaterial;
                }
            }
            // Needs interactables cached by GetInteractables; the is test also matches subclasses
            // such as DroppableOnEnterObject.
            for (int i = 0; i < interactableCollection.interactables.Length; i++)
            {
                if (interactableCollection.interactables[i] is DraggableObject)
                    interactableCollection.interactables[i].isActive = true;
            }
            Vector3 mousePos = interactionCamera.ScreenToWorldPoint(Input.mousePosition);
            // Only x and y follow the pointer; z is kept so the object's depth is unchanged.
            dragObject.transform.position = new Vector3(mousePos.x, mousePos.y, dragObject.transform.position.z);
            activeInteractableCollection = dragObject.GetComponent<InteractableCollection>();
            dragObject.gameObject.SetActive(true);
            if (dragObject.GetComponent<Collider2D>() != null)
                dragObject.GetComponent<Collider2D>().enabled = true;
            // InputManager receives the collection to make it the active one, after the object is
            // already positioned, enabled and collidable.
            InputManager.instance.SetActiveInteractableCollection(interactableCollection);
        }


        private InteractableCollection RaycastInteractable(Vector3 pos)
        {
            // A zero-direction ray works as a point test at the pointer's world position; a hit
            // counts only when that object has an InteractableCollection, otherwise null is
            // returned.
            RaycastHit2D hit = Physics2D.Raycast(interactionCamera.ScreenToWorldPoint(pos), Vector2.zero);
            if (hit.collider != null && hit.transform.GetComponent<InteractableCollection>() != null)
            {
                return hit.transform.GetComponent<InteractableCollection>();
            }
            return null;
        }

    }

}
