/*
 * Moves this object under the ParentHolder whose parentId matches its own, at a set local
 * position, and can later restore it. Start records the original parent and transform, then a
 * coroutine searches the holders every frame until a match appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParentChange : MonoBehaviour
{
    public GameObject target; 

    [ReadOnly] public string parentId;
    [ReadOnly] public Vector3 localPositionInParent;

    Transform originalParent;
    Vector3 originalPosition;
    Quaternion originalRotation;
    Vector3 originalScale;

    // Start is called before the first frame update
    void Start()
    {
        originalParent = transform.parent;
        originalPosition = transform.position;
        originalRotation = transform.rotation;
        originalScale = transform.localScale;

        StartCoroutine(LookForParent());
    }

    IEnumerator LookForParent()
    {
        Transform parent = FindParent();
        // With no match, the search repeats each frame and the coroutine keeps running until one
        // appears.
        while (!parent)
        {
            parent = FindParent();
            yield return null;
        }

        transform.parent = parent;
        transform.localPosition = localPositionInParent;
    }

    Transform FindParent()
    {
        if(ParentHolder.parentHolders != null)
        {
            foreach (ParentHolder p in ParentHolder.parentHolders)
            {
                // The first match in list order wins.
                if (p.parentId.Equals(parentId))
                {
                    return p.transform;
                }
            }
        }

        return null;
    }

    public void ReturnToOriginalParent()
    {
        transform.parent = originalParent;
        // Position and rotation are restored in world space, scale in local space.
        transform.position = originalPosition;
        transform.rotation = originalRotation;
        transform.localScale = originalScale;
    }
}
