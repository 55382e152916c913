/*
 * Serializable custom-action payload that holds a reference to one target GameObject.
 */
using System;
using UnityEngine;

namespace Interfaces.InteractableEvents._Events.ActionsToPerform
{
    [Serializable]
    public class CustomAction
    {
        public GameObject targetObject;
    }
}
