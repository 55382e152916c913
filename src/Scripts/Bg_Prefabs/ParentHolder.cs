/*
 * Keeps a static list of live ParentHolder objects so other code can look one up by parentId.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParentHolder : MonoBehaviour
{
    [ReadOnly]
    public string parentId;

    public static List<ParentHolder> parentHolders;

    private void Awake()
    {
        if(parentHolders == null)
        {
            parentHolders = new List<ParentHolder>();
        }
    }

    void Start()
    {
        // An instance is added in Start, not Awake, so it is absent from the list until its first
        // frame.
        parentHolders.Add(this);
    }

    private void OnDestroy()
    {
        parentHolders.Remove(this);
    }
}
