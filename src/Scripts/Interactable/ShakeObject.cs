/*
 * At Start, registers this object's InteractableCollection with InteractionController for shakes.
 * Shake only logs.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class ShakeObject : InteractableObject
    {
        void Start()
        {
            InteractionController.instance.RegisterForShake(GetComponent<InteractableCollection>());
        }

        public void Shake()
        {
            Debug.Log("shake interactable");
        }
    }
}
