/*
 * Serializable animation payload with a parameter-type enum and a PerformAnimation entry point
 * that ActionToPerform calls with the reaction id.
 */
using System;

namespace Interfaces.InteractableEvents._Events.ActionsToPerform
{
    [Serializable]
    public class AnimationToPerform
    {
        public enum AnimParameterType
        {
            Trigger,
            Bool,
            Integer,
            Float,
            String,
        }

        public void PerformAnimation(string reactionId)
        {
        }
    }
}
