/*
 * Runs a Spine background character in an endless cycle. Awake starts a coroutine that queues the
 * "1. Idle" loop on track 0, waits mainIdleDuration seconds, queues one random animation and then
 * starts itself again. SetSkin swaps the skin on the fly, and InvokeSoundEvent passes a reaction
 * name on to ReactionController after one yield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
public class BG_CharacterHelper : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened helper wins.
    /// </summary>
    public static BG_CharacterHelper instance;
    public SkeletonAnimation BG_Character_SkeletAnimation;
    [ReadOnly]
    public List<string> reactionId;
    public float mainIdleDuration = 20;
    IEnumerator startIdleCoroutine;
    private void Awake()
    {
        instance = this;
        reactionId = new List<string>();
        CallForAnimationChange();
    }
    public void SetSkin(string skin)
    {
        BG_Character_SkeletAnimation.Skeleton.SetSkin(skin);
        // Resetting slots drops attachments left from the previous skin, and Apply re-poses the
        // skeleton with the current animation straight away.
        BG_Character_SkeletAnimation.Skeleton.SetSlotsToSetupPose();
        BG_Character_SkeletAnimation.AnimationState.Apply(BG_Character_SkeletAnimation.Skeleton);
    }
    public void CallForAnimationChange()
    {
        startIdleCoroutine = CallForIdle();
        StartCoroutine(startIdleCoroutine);
    }
    public IEnumerator CallForIdle()
    {
        float time = 0;
        // Waits because Awake starts this coroutine before the reference may be assigned.
        yield return new WaitUntil(() => BG_Character_SkeletAnimation != null);
        BG_Character_SkeletAnimation.state.AddAnimation(0, "1. Idle", true, 0);
        while(time < mainIdleDuration)
        {
            time += Time.deltaTime;
            yield return null;
        }

        // The int overload excludes the max, so indices 2 to Count-1 are chosen and the first two
        // animations are never picked.
        int startIndex = Random.Range(2,BG_Character_SkeletAnimation.skeleton.Data.Animations.Count);
            BG_Character_SkeletAnimation.state.AddAnimation(0, BG_Character_SkeletAnimation.skeleton.Data.Animations.Items[startIndex].Name, false, 0);
        // Each pass starts a fresh coroutine, which queues idle again behind the random animation,
        // so the sequence runs idle, random, idle and so on.
        CallForAnimationChange();
    }
    public IEnumerator CallRndomAnim()
    {
        int startIndex = Random.Range(2,BG_Character_SkeletAnimation.skeleton.Data.Animations.Count);
        float time = 0;
        float endTime = BG_Character_SkeletAnimation.skeleton.Data.Animations.Items[startIndex].Duration / 1;
        // Assigning AnimationName sets the chosen animation on track 0, and the loop below waits
        // out its duration in seconds.
        BG_Character_SkeletAnimation.AnimationName = BG_Character_SkeletAnimation.skeleton.Data.Animations.Items[startIndex].Name;
        while (time < endTime)
        {
            time += Time.deltaTime;
            yield return null;
        }
        CallForAnimationChange();
    }
    public void InvokeSoundEvent(string reaction)
    {
        Debug.Log("<color=cyan> InvokeSoundEvent </color>");
        StartCoroutine(InvokeDelayed(reaction));
    }
    private IEnumerator InvokeDelayed(string reaction)
    {
        Debug.Log("<color=cyan> InvokeDelayed </color>");
        yield return new WaitForSeconds(0);
        if (reactionId != null)
        {
            Debug.Log("<color=cyan> If InvokeDelayed </color>");
            ReactionController.instance.InvokeReaction(reaction, ReactionObject.CompletionType.Normal);
        }
    }
}
