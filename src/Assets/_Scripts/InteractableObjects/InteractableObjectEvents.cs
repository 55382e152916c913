/*
 * Declares UnityEvent types for interactable and inventory happenings and exposes one field per
 * event on a component reached through its static instance, set in Awake. Senders invoke these
 * fields directly, and listeners are attached in the inspector or in code. That way the code
 * raising an event is kept apart from the code that reacts to it. The named subclasses give each
 * event its own serializable type.
 */
using Interfaces.Inventory;
using UnityEngine;
using UnityEngine.Events;

namespace Interfaces.Interactable
{
    [System.Serializable]
    public class InteractableClicked : UnityEvent<InteractableObject>
    {

    }

    [System.Serializable]
    public class InteractableCollected : UnityEvent<InteractableObject>
    {

    }

    [System.Serializable]
    public class InteractableSelected : UnityEvent<InteractableObject>
    {

    }

    [System.Serializable]
    public class InteractableDeselected : UnityEvent<InteractableObject>
    {

    }

    [System.Serializable]
    public class InventorySelect : UnityEvent<InventoryObjectCollection>
    {

    }

    /// <summary>
    /// The drag code shown invokes it with the dragged object first and the drop target second; the
    /// target is passed as a DropSpotObject.
    /// </summary>
    [System.Serializable]
    public class InteractableDroppedOn : UnityEvent<InteractableObject, InteractableObject>
    {

    }

    [System.Serializable]
    public class DropIsGood : UnityEvent<InteractableObject, InteractableObject>
    {

    }

    /// <summary>
    /// Shared by interactableStayingInTime and interactableStayingOnMove, which differ only in
    /// field name.
    /// </summary>
    [System.Serializable]
    public class InteractableStayingInObject : UnityEvent<InteractableObject, InteractableObject>
    {

    }

    [System.Serializable]
    public class InventoryDragStarted : UnityEvent<InventoryObjectCollection>
    {

    }

    [System.Serializable]
    public class AssetCrafted : UnityEvent<InventoryObjectCollection>
    {

    }

    [System.Serializable]
    public class CompleteMinigame : UnityEvent<InteractableObject>
    {

    }

    [System.Serializable]
    public class CompleteKeypad : UnityEvent<InteractableObject>
    {

    }

    [System.Serializable]
    public class ObjectShaken : UnityEvent<InteractableObject>
    {

    }

    [System.Serializable]
    public class SkipMinigame : UnityEvent<InteractableObject>
    {

    }

    /// <summary>
    /// Other scripts reach it as InteractableObjectEvents.instance, so its Awake must have run
    /// before any sender uses it.
    /// </summary>
    public class InteractableObjectEvents : MonoBehaviour
    {
        public static InteractableObjectEvents instance;


        [SerializeField]
        public InteractableClicked interactableClicked;

        [SerializeField]
        public InteractableCollected interactableCollected;

        [SerializeField]
        public InteractableSelected interactableSelected;

        [SerializeField]
        public InteractableDeselected interactableDeselected;

        /// <summary>
        /// Raised by DraggableOnDropObject and DroppableOnEnterObject when a drop lands.
        /// </summary>
        [SerializeField]
        public InteractableDroppedOn interactableDroppedOn;

        [SerializeField]
        public DropIsGood dropIsGood;

        [SerializeField]
        public InteractableStayingInObject interactableStayingInTime;

        [SerializeField]
        public InteractableStayingInObject interactableStayingOnMove;

        [SerializeField]
        public CompleteMinigame completeMinigame;

        [SerializeField]
        public CompleteKeypad completeKeypad;

        [SerializeField]
        public InventorySelect inventorySelect;

        [SerializeField]
        public InventoryDragStarted inventoryDragStarted;

        [SerializeField]
        public AssetCrafted assetCrafted;

        /// <summary>
        /// Raised once per shake-registered collection by InteractionController.CameraShaked.
        /// </summary>
        [SerializeField]
        public ObjectShaken objectShaken;

        [SerializeField]
        public SkipMinigame skipMinigame;

        void Awake()
        {
            instance = this;
        }
    }
}
