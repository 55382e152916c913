/*
 * Keeps a shared list in Constants of the enabled holders: each adds itself on enable, creating
 * the list if needed, and removes itself on disable.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowObjectHolder : MonoBehaviour
{
    [ReadOnly]
    public string followObjectId;

    private void OnEnable()
    {
        if (Constants.followObjectHolders == null)
        {
            Constants.followObjectHolders = new List<FollowObjectHolder>();
        }
        Constants.followObjectHolders.Add(this);
    }

    private void OnDisable()
    {
        Constants.followObjectHolders.Remove(this);
    }
}
