/*
 * Serializable toggle payload naming the object to toggle, called with the reaction id.
 */
using System;

namespace Interfaces.InteractableEvents._Events.ActionsToPerform
{
    [Serializable]
    public class ToggleToPerform
    {
        public string objectToToggle;

        public void PerformToggle(string reactionId)
        {
        }
    }
}
