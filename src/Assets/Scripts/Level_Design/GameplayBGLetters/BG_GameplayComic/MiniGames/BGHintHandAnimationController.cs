/*
 * Plays the hint hand's press animation once on Spine track 0, replacing whatever that track was
 * playing.
 */
using Spine.Unity;
using UnityEngine;

public class BGHintHandAnimationController : MonoBehaviour
{
    public SkeletonAnimation skeletonAnimation;
    public MeshRenderer handRenderer;

    public void PlayHandClickAnimation()
    {
        skeletonAnimation.AnimationState.SetAnimation(0, "hand press", false);
    }
}
