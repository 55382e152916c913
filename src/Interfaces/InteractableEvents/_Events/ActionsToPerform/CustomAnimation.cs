/*
 * Serializable custom-animation payload that ActionToPerform calls with the reaction id.
 */
using System;

namespace Interfaces.InteractableEvents._Events.ActionsToPerform
{
    [Serializable]
    public class CustomAnimation
    {
        public void PerformAnimation(string reactionId)
        {
        }
    }
}
