using Spine.Unity;
using UnityEngine;

// Plays a named animation on this object's Spine skeleton, or else on its Animator (ReactionType.CustomAnimation).
public class CustomAnimationObject : MonoBehaviour
{
    public void PlayCustomAnimation(string animationName)
    {
        SkeletonAnimation skeletonAnimation = GetComponent<SkeletonAnimation>();
        if (skeletonAnimation != null)
        {
            skeletonAnimation.AnimationState.SetAnimation(0, animationName, false);
            return;
        }

        Animator animator = GetComponent<Animator>();
        if (animator == null)
        {
            Debug.LogError("Missing Animator or SkeletonAnimation on " + gameObject.name);
            return;
        }

        animator.Play(animationName, -1, 0);
    }
}
