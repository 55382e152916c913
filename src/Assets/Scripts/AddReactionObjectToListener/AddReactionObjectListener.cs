using System;
using UnityEngine;

public class AddReactionObjectListener : MonoBehaviour
{
    private void Start()
    {
        try
        {
            var mainMenuObjects = transform.GetComponentsInChildren<ReactionObject>(true);
            if (mainMenuObjects == null || mainMenuObjects.Length == 0)
                return;

            foreach (var t in mainMenuObjects)
                t.InitializeListeners();
        }
        catch (Exception)
        {
        }
    }
}
