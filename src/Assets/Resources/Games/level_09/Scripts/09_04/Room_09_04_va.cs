/*
 * Exposes the most recently awakened instance statically and switches its Spine skeleton to a
 * given skin. It resets slots to the setup pose and reapplies the animation state before passing
 * either a static animation or a looping play animation.
 */
using EP.Utils;
using Spine.Unity;
using UnityEngine;

public class Room_09_04_va : MonoBehaviour
{
    public static Room_09_04_va instance;
    private void Awake()
    {
        instance = this;
    }

    public SkeletonAnimation vinyl;

    public void SetSkinAndAnimation(string skin, bool play)
    {
        vinyl.Skeleton.SetSkin(skin);
        vinyl.Skeleton.SetSlotsToSetupPose();
        vinyl.AnimationState.Apply(vinyl.Skeleton);
        
        if(!play)
            vinyl.EP_SpineAddAnimation(new SpineHelper.SpineAnimation(){animation = "gramophone_static", loop = false});
        else 
            vinyl.EP_SpineAddAnimation(new SpineHelper.SpineAnimation(){animation = "gramophone_play", loop = true});
    }
}
