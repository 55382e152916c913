/*
 * Plays a chosen vinyl on the gramophone and records the order in which vinyls are dropped.
 * SetSkinAndPlay stops any running hint, applies the vinyl's skin and starts a timed coroutine.
 * That coroutine blocks further clicks, fires onPlay partway through and finally asks
 * Bg_Vinyls_Sequence to check for a win. The Bg_Vinyls_Sequence singleton holds the shared hint
 * and sequence state.
 */
using EP.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class Bg_Vinyls_Collider : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts reach the most recently awoken collider through this
    /// field.
    /// </summary>
    public static Bg_Vinyls_Collider instance;

    /// <summary>
    /// Running drop count: the first SetCombNum call stores 1, the second stores 2.
    /// </summary>
    public int dropped;
    public int currentVinyls;

    public SkeletonAnimation vinyl;

    /// <summary>
    /// True from the moment the collider is disabled until the empty animation is queued.
    /// </summary>
    public bool animating;

    public BgEventSystem onPlay;

	void Awake()
    {
        instance = this;
    }

    public void SetCombNum(int i)
    {
        dropped++;

        // Example: the third drop onto index 4 writes combNum 3 into sequence[4].
        Bg_Vinyls_Sequence.instance.sequence[i].combNum = dropped;

        Bg_Vinyls_Sequence.instance.sequence[i].done = true;
    }

    public void SetSkinAndPlay(string skin)
    {
        if (Bg_Vinyls_Sequence.instance.hint != null)
        {
            StopCoroutine(Bg_Vinyls_Sequence.instance.hint);

        }

        Bg_Vinyls_Sequence.instance.hint = null;

        HintHandController.instance.StopDraggingCorutine();
        StopCoroutine(Bg_Vinyls_Sequence.instance.ShowHint());


        vinyl.Skeleton.SetSkin(skin);

        // Resetting the slots and re-applying the animation state makes the new skin's attachments
        // show right away.
        vinyl.Skeleton.SetSlotsToSetupPose();

        vinyl.AnimationState.Apply(vinyl.Skeleton);


        StartCoroutine(PlayVinyl());
    }


    IEnumerator PlayVinyl()
    {
        GetComponent<Collider2D>().enabled = false;

        animating = true;

        vinyl.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation { animation = "gramophone_use_vinyl", loop = false});

        // The two fixed waits add up to 3.53 seconds before the collider works again.
        yield return new WaitForSeconds(1.33f);

        onPlay.InvokeEvents();

        vinyl.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation { animation = "gramophone_play", loop = false });

        yield return new WaitForSeconds(2.2f);

        vinyl.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation { animation = "gramophone_empty", loop = false});

        GetComponent<Collider2D>().enabled = true;

        animating = false;

        // The win check runs only after playback ends.
        Bg_Vinyls_Sequence.instance.WinCheck();
    }

}
