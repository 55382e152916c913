/*
 * Shows and hides named slots of the Spine skeleton on this object. Start caches each editParts
 * slot's attachment so EnableSlot can restore it later, then clears the disableOnStartParts slots.
 * The permanent lists are reapplied every LateUpdate and in SpineChanged, so animation cannot keep
 * those slots changed. Disabled names run before enabled ones, so a slot in both lists and in
 * editParts ends up shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class CustomSpineActions : MonoBehaviour
{
    private SkeletonAnimation mySkeletonAnimation;
    public List<string> editParts;
    public List<string> disableOnStartParts;
    /// <summary>
    /// Parallel to editParts: index i holds the attachment that slot editParts[i] had at Start.
    /// </summary>
    private List<Attachment> attachments;
    public List<ListToEnable> listToEnable;

    public List<string> permanentlyDisabled;
    public bool hasPermanentlyDisabled;

    public List<string> permanentlyEnabled;
    public bool hasPermanentlyEnabled;

    public void SpineChanged()
    {
        if (hasPermanentlyDisabled)
        {
            for (int i = 0; i < permanentlyDisabled.Count; i++)
            {
                DisableSlot(permanentlyDisabled[i]);
            }
        }

        if (hasPermanentlyEnabled)
        {
            for (int i = 0; i < permanentlyEnabled.Count; i++)
            {
                EnableSlot(permanentlyEnabled[i]);
            }
        }


    }

    /// <summary>
    /// Named groups of slots that EnableListPart turns on by index.
    /// </summary>
    [System.Serializable]
    public class ListToEnable
    {
        public List<string> listOfSlots;
    }

    void Start()
    {
        if (permanentlyDisabled == null)
            permanentlyDisabled = new List<string>();

        mySkeletonAnimation = GetComponent<SkeletonAnimation>();

        attachments = new List<Attachment>();

        for (int i = 0; i < editParts.Count; i++)
        {
            // Every editParts name must resolve to a slot. Attachments are captured before
            // disableOnStartParts clears anything, so a part in both lists can still be restored.
            attachments.Add(mySkeletonAnimation.skeleton.FindSlot(editParts[i]).Attachment);
        }

        for (int i = 0; i < disableOnStartParts.Count; i++)
        {
            mySkeletonAnimation.skeleton.FindSlot(disableOnStartParts[i]).Attachment = null;
        }
    }

    public void EnableListPart(int index)
    {
        for (int i = 0; i < listToEnable[index].listOfSlots.Count; i++)
        {
            EnableSlot(listToEnable[index].listOfSlots[i]);
        }
    }

    /// <summary>
    /// Only removes the name, and clears the flag once the list is empty. The slot stays hidden
    /// until EnableSlot or EnableAll restores its attachment.
    /// </summary>
    public void EnableSlotThatWasPermanentlyDisabled(string nameOfSlot)
    {
        
        if(hasPermanentlyDisabled)
        {
            if (permanentlyDisabled.Contains(nameOfSlot))
                permanentlyDisabled.Remove(nameOfSlot);

            if (permanentlyDisabled.Count == 0)
                hasPermanentlyDisabled = false;
        }
    }
    /// <summary>
    /// A name missing from editParts does nothing, since it has no cached attachment; the first
    /// matching entry wins. Alpha goes back to 1 to undo DisableSlot.
    /// </summary>
    public void EnableSlot(string nameOfSlot)
    {
        Debug.Log("EnableSlot: " + nameOfSlot);
        for (int i = 0; i < editParts.Count; i++)
        {
            if (editParts[i] == nameOfSlot)
            {
                mySkeletonAnimation.skeleton.FindSlot(editParts[i]).Attachment = attachments[i];
                mySkeletonAnimation.skeleton.FindSlot(editParts[i]).A = 1;
                return;
            }
        }
    }

    /// <summary>
    /// Skips names currently in permanentlyDisabled, so LateUpdate has nothing to undo for them.
    /// </summary>
    public void EnableAll()
    {
        Debug.Log("EnableAll spine slots: ");
        for (int i = 0; i < editParts.Count; i++)
        {
            if (hasPermanentlyDisabled == true && permanentlyDisabled.Contains(editParts[i]))
                continue;

            mySkeletonAnimation.skeleton.FindSlot(editParts[i]).Attachment = attachments[i];
            mySkeletonAnimation.skeleton.FindSlot(editParts[i]).A = 1;
        }
    }

    /// <summary>
    /// Unlike EnableSlot, this works on any slot name, not just editParts, and does nothing if the
    /// skeleton or slot is missing.
    /// </summary>
    public void DisableSlot(string nameOfSlot)
    {
        //invisible alpha
        if (mySkeletonAnimation != null && mySkeletonAnimation.skeleton != null && mySkeletonAnimation.skeleton.FindSlot(nameOfSlot) != null)
        {
            mySkeletonAnimation.skeleton.FindSlot(nameOfSlot).A = 0;
            mySkeletonAnimation.skeleton.FindSlot(nameOfSlot).Attachment = null;
        }
    }

    /// <summary>
    /// Takes effect from the next LateUpdate. A name added twice needs two
    /// EnableSlotThatWasPermanentlyDisabled calls, since Remove drops one occurrence.
    /// </summary>
    public void DisablePermanently(string nameOfSlot)
    {
        hasPermanentlyDisabled = true;
        permanentlyDisabled.Add(nameOfSlot);
    }

    public void EnablePermanently(string nameOfSlot)
    {
        hasPermanentlyEnabled = true;
        permanentlyEnabled.Add(nameOfSlot);
    }

    /// <summary>
    /// Reapplied every frame so animation keys that change attachments or alpha cannot keep these
    /// slots changed.
    /// </summary>
    void LateUpdate()
    {
        if (hasPermanentlyDisabled)
        {
            for (int i = 0; i < permanentlyDisabled.Count; i++)
            {
                DisableSlot(permanentlyDisabled[i]);
            }
        }

        if (hasPermanentlyEnabled)
        {
            for (int i = 0; i < permanentlyEnabled.Count; i++)
            {
                EnableSlot(permanentlyEnabled[i]);
            }
        }
    }

    public void PlayAnimation(string anim)
    {

    }

    public void PlayAnimation(string anim, bool fadeIn, float fadeSpeed, float fadeOutAfter, int startFromFrame, bool disableAfterFadeOut, bool loopValue, bool playOnAwakeValue, string skinName, SpriteMaskInteraction maskInteraction, float timeScale)
    {

    }

    public void SetLayerIndex(int index)
    {
    }

    public void StopAnimation()
    {

    }

    public void ResumeAnimation()
    {

    }
}
