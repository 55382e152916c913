/*
 * Serializable event payload that ActionToPerform calls with the reaction id.
 */
using System;

namespace Interfaces.InteractableEvents._Events.ActionsToPerform
{
    [Serializable]
    public class EventToPerform
    {
        public void PerformEvent(string reactionId)
        {
            
        }
    }
}
