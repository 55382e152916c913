/*
 * Names an interactable and gathers the InteractableObject behaviours on its GameObject. It also
 * keeps HintHandController's list of hintable objects in step with whether this object is enabled.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class InteractableCollection : MonoBehaviour
    {
        [ReadOnly]
        public string interactableName;

        [HideInInspector]
        public InteractableObject[] interactables;

        public void GetInteractables()
        {
            // The array stays unset until this is called, which InteractionController does for its
            // children on Start.
            interactables = GetComponents<InteractableObject>();
        }

        private void OnEnable()
        {
            if (HintHandController.instance != null)
            {
                // Only objects with a Collider2D or a Keypad are offered to hints.
                if (!GetComponent<Collider2D>() && GetComponent<Keypad>() == null)
                {
                    return;
                }

                HintHandController.instance.AddInteractableCollection(this);
            }
        }

        private void Start()
        {
            // Covers objects enabled before HintHandController had an instance; the Contains check
            // stops an already registered collection from being added again.
            if (HintHandController.instance != null && !HintHandController.instance.interactableCollections.Contains(this))
            {
                if (!GetComponent<Collider2D>() && GetComponent<Keypad>() == null)
                {
                    return;
                }

                HintHandController.instance.AddInteractableCollection(this);
            }
        }

        private void OnDisable()
        {
            if (HintHandController.instance != null)
            {
                // Removal happens whether or not the collection was ever added.
                HintHandController.instance.RemoveInteractableCollection(this);
            }
        }
    }
}
