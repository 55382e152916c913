/*
 * Serializable sound payload pairing a SoundItem with a delay, run through PerformSound.
 */
using System;
using UnityEngine;

namespace Interfaces.InteractableEvents._Events.ActionsToPerform
{
    [Serializable]
    public class SoundToPerform
    {
        public SoundItem soundItem;
        public float delay;

        public void PerformSound()
        {
        }
    }
}
