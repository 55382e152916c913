/*
 * Relays reactions. InvokeReaction sends an id and completion type through the hint UnityEvent to
 * the ReactionObjects that FindInInteractables told to register. Only Normal completions also make
 * HintManager recheck its tasks. keypadCurrentEvent relays keypad slots the same way.
 */
using System;
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.Events;

// The reaction bus: InvokeReaction raises hint, and every listening ReactionObject runs its entries for that id.
public class ReactionController : MonoBehaviour
{
    [Serializable]
    public class HintEvent : UnityEvent<string, ReactionObject.CompletionType>
    {
    }

    [Serializable]
    public class KeypadEvent : UnityEvent<string, List<KeypadSlot>>
    {
    }

    public static ReactionController instance;

    public HintEvent hint = new HintEvent();
    public KeypadEvent keypadEvent = new KeypadEvent();

    private void Awake()
    {
        instance = this;
    }

    public void InvokeReaction(string reactionId, ReactionObject.CompletionType completionType = ReactionObject.CompletionType.Normal)
    {
        Debug.Log("InvokeReaction: " + reactionId + " (" + completionType + ")");
        // Listeners run in registration order, and all of them finish before HintManager is told.
        hint.Invoke(reactionId, completionType);

        if (completionType == ReactionObject.CompletionType.Normal)
        {
            HintManager.instance.TasksChanged();
        }
    }

    public void keypadCurrentEvent(string keypadName, List<KeypadSlot> slots)
    {
        keypadEvent.Invoke(keypadName, slots);
    }

    // the loaded level's reaction objects (the menus' ones are added by AddReactionObjectListener)
    public void FindInInteractables()
    {
        // The true argument includes inactive children, so objects in zones that are still hidden
        // register too.
        ReactionObject[] reactionObjects = InteractionController.instance.GetComponentsInChildren<ReactionObject>(true);
        for (int i = 0; i < reactionObjects.Length; i++)
        {
            reactionObjects[i].InitializeListeners();
        }
    }
}
