/*
 * At Start, calls InitializeListeners on every ReactionObject under this object, inactive ones
 * included; any exception ends the loop without being reported.
 */
using System;
using UnityEngine;

public class AddReactionObjectListener : MonoBehaviour
{
    private void Start()
    {
        try
        {
            var reactionObjects = transform.GetComponentsInChildren<ReactionObject>(true);
            if (reactionObjects == null || reactionObjects.Length == 0)
                return;

            foreach (var t in reactionObjects)
                t.InitializeListeners();
        }
        catch (Exception)
        {
        }
    }
}
