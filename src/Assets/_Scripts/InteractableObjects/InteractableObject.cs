/*
 * Base for every interactable behaviour. Input code calls the virtual mouse hooks, and Unity's 2D
 * trigger callbacks become the trigger hooks when the other collider belongs to an interactable.
 * Subclasses override only the hooks they need, and the rest do nothing.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    [RequireComponent(typeof(InteractableCollection))]
    public abstract class InteractableObject : MonoBehaviour
    {
        /// <summary>
        /// Flag that other code reads and writes to switch the behaviour on or off; nothing in this
        /// class checks it.
        /// </summary>
        public bool isActive = true;

        public virtual void MouseDown(Vector3 mousePosition)
        {

        }

        public virtual void MouseDrag(Vector3 mousePosition)
        {
            // Overrides that call base while dragging keep camera movement working during drags.
            CameraMoveController.instance.CheckCameraMoveWithAssetDrag();
        }

        public virtual void MouseUp(Vector3 mousePosition, bool isClick)
        {

        }

        public virtual void OnEnterTriggerInteractable(InteractableCollection trigger)
        {

        }

        public virtual void OnStayTriggerInteractable(InteractableCollection trigger)
        {

        }

        public virtual void OnExitTriggerInteractable(InteractableCollection trigger)
        {

        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Enter needs only an InteractableCollection on the other collider, while stay and
            // exit below need an InteractableObject there.
            if (other.GetComponent<InteractableCollection>() != null)
            {
                OnEnterTriggerInteractable(other.GetComponent<InteractableCollection>());
            }
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            if (other.GetComponent<InteractableObject>() != null)
            {
                OnStayTriggerInteractable(other.GetComponent<InteractableCollection>());
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.GetComponent<InteractableObject>() != null)
            {
                OnExitTriggerInteractable(other.GetComponent<InteractableCollection>());
            }
        }

        public string GetInteractableName()
        {
            // RequireComponent guarantees the collection exists on this GameObject.
            return GetComponent<InteractableCollection>().interactableName;
        }

        public void SetActive(bool active)
        {
            isActive = active;
        }

        public void ToggleActive()
        {
            isActive = !isActive;
        }
    }
}
