/*
 * Serializable block-click payload holding a duration, run by ActionToPerform through
 * PerformBlock.
 */
using System;

namespace Interfaces.InteractableEvents._Events.ActionsToPerform
{
    [Serializable]
    public class BlockClickToPerform
    {
        public float blockDuration;

        public void PerformBlock()
        {
        }
    }
}
