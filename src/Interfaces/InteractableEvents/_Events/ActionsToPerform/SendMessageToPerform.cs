/*
 * Serializable payload that calls a method, by name, on a scene object found by name.
 */
using System;
using UnityEngine;

namespace Interfaces.InteractableEvents._Events.ActionsToPerform
{
    [Serializable]
    public class SendMessageToPerform
    {
        public string objectToSendTo;
        public string messageToSend;

        public void PerformSend()
        {
            // GameObject.Find matches active objects only; when nothing matches, the step is
            // silently skipped.
            if (GameObject.Find(objectToSendTo) != null)
                GameObject.Find(objectToSendTo).SendMessage(messageToSend);
        }
    }
}
