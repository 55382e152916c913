/*
 * Declares no members, so it behaves exactly like InteractableObject.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class TargetSpotObject : InteractableObject
    {

    }
}
