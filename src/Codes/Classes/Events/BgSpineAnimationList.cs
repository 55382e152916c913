/*
 * Queues a list of Spine animations on a skeleton and fires a disturb event each time the list
 * starts. The last entry carries a callback that calls SetAnimations again.
 */
using Spine.Unity;
using UnityEngine;

using SELDELOR.Utils;

public class BgSpineAnimationList : MiniGameInputController
{
    public SkeletonAnimation spineSkeleton;
    public BgSpineHelper.SpineAnimation[] animationName;

    public BgEventSystem parrotDisturbEvent;

    public void SetAnimations()
    {

        // Index 0 passes true and fires the event. A single entry gets no callback, so the list is
        // never queued again. An empty array does nothing.
        for (int i = 0; i < animationName.Length; i++)
        {
            if (i == 0)
            {
                parrotDisturbEvent.InvokeEvents();
                BgSpineHelper.BG_SpineAddAnimation(spineSkeleton, animationName[i], true,0);
            }
            else if (i < animationName.Length - 1)
            {
                BgSpineHelper.BG_SpineAddAnimation(spineSkeleton, animationName[i], false, 0);
            }
            else
            {
                BgSpineHelper.BG_SpineAddAnimation(spineSkeleton, animationName[i], (a) =>
                {
                    SetAnimations();
                }, false, 0);
            }

        }


    }

    public void SetLoop(bool loop)
    {
        spineSkeleton.loop = loop;
    }
}
