/*
 * Makes this object track a FollowObjectHolder's transform that has the same followObjectId. Start
 * saves the starting rotation and scale, then a coroutine searches Constants.followObjectHolders
 * once per frame until it finds a match. Once found, it can take the current gap to the target as
 * the offset and switch following on. After that, Update moves the object to the target's position
 * plus the offset each frame, and copies rotation and scale if those are enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FollowObject : MonoBehaviour
{

    public Transform target;
    [ReadOnly]
    public string followObjectId;
    public bool followRotation = false;
    public bool followScale = false;
    public bool followOnEnable = true;
    public bool followWithOffset = true;
    bool doFollow = false;
    public Vector3 offset;
    public bool followX = true;
    public bool followY = true;

    /// <summary>
    /// Saved in Start so that ReturnToOriginal can restore them; position is never restored.
    /// </summary>
    Quaternion originalRotation;
    Vector3 originalScale;

    void Start()
    {
        originalRotation = transform.rotation;
        originalScale = transform.localScale;
        StartCoroutine(LookForObjectToFollow());
    }

    IEnumerator LookForObjectToFollow()
    {
        target = FindObjectToFollow();
        // The loop yields one frame after each failed search, so the coroutine keeps polling until
        // a holder with this id registers.
        while (!target)
        {
            target = FindObjectToFollow();
            yield return null;
        }

        if (followWithOffset)
        {
            // Keeps the gap seen at match time. Example: self at (2,1,0) and target at (0,0,0)
            // give offset (2,1,0), so a target at (5,0,0) puts this object at (7,1,0). If this is
            // off, the offset set in the Inspector is used instead.
            offset = transform.position - target.position;
        }

        if (followOnEnable)
        {
            StartFallow();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Following needs both a found target and StartFallow, so StopFallow pauses movement
        // without dropping the target.
        if (target && doFollow)
        {
            transform.position = target.position + offset;
            if (followRotation)
            {
                transform.rotation = target.rotation;
            }
            if (followScale)
            {
                transform.localScale = target.localScale;
            }
        }
    }

    Transform FindObjectToFollow()
    {
        if (Constants.followObjectHolders != null)
        {
            foreach (FollowObjectHolder fl in Constants.followObjectHolders)
            {
                if (fl.followObjectId.Equals(followObjectId))
                {
                    return fl.transform;
                }
            }
        }
        return null;
    }

    public void StartFallow()
    {
        doFollow = true;
    }

    public void StopFallow()
    {
        doFollow = false;
    }

    public void ReturnToOriginal()
    {
        StopFallow();
        transform.rotation = originalRotation;
        transform.localScale = originalScale;
    }

}
