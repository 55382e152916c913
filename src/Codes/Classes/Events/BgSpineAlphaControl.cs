/*
 * Controls the alpha of the Spine skeleton on this object. The alpha can be set directly,
 * previewed from the inspector value, zeroed on enable, or faded over time. FadeIn and FadeOut
 * share one stored coroutine, so starting a fade stops the one already running. The skeleton
 * reference is cached in Awake, so SetAlphaValue and the fades need Awake to have run.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;


public class BgSpineAlphaControl : MonoBehaviour
{
    SkeletonAnimation skeletonAnimation;
    /// <summary>
    /// Holds the running fade so the next FadeIn or FadeOut can stop it; otherwise two fades would
    /// overwrite the alpha on the same frames.
    /// </summary>
    IEnumerator fadeCorutine;
    [Range(0, 1)] public float spineAlphaVal = 1;

    public bool startInvisible;
    public float fadeInDelay;
    public float fadeInDuration;
    void Awake()
    {
        if (skeletonAnimation == null)
        {
            skeletonAnimation = GetComponent<SkeletonAnimation>();
        }
    }
    [ExecuteInEditMode]
    private void OnValidate()
    {
        // OnValidate can run before Awake, so this reads the component directly instead of the
        // cached field and skips when no skeleton exists yet.
        if ((GetComponent<SkeletonAnimation>() != null) && (GetComponent<SkeletonAnimation>().skeleton != null))
        {

            GetComponent<SkeletonAnimation>().skeleton.A = spineAlphaVal;
        }
    }

    public void SetAlphaValue(float alphaValue)
    {
        skeletonAnimation.skeleton.A = alphaValue;
    }

    private void OnEnable()
    {
        if (startInvisible)
        {

            if ((GetComponent<SkeletonAnimation>() != null) && (GetComponent<SkeletonAnimation>().skeleton != null))
            {

                GetComponent<SkeletonAnimation>().skeleton.A = 0;
            }
        }
    }

    public void FadeInSpine()
    {
        StartCoroutine(FadeinSpineCo());
    }
    IEnumerator FadeinSpineCo()
    {
        yield return new WaitForSeconds(fadeInDelay);
        // FadeInSpine starts this wait; FadeIn then replaces any fade running at that moment.
        FadeIn(fadeInDuration);
    }
    public void PlaySpineAnimation(string animationName)
    {

    }

    public void FadeOut(float duration)
    {
        if (fadeCorutine != null)
        {

            StopCoroutine(fadeCorutine);
        }
        fadeCorutine = LateFade(duration, false);
        StartCoroutine(fadeCorutine);

    }

    public void FadeIn(float duration)
    {
        if (fadeCorutine != null)
        {
            StopCoroutine(fadeCorutine);
        }
        fadeCorutine = LateFade(duration, true);
        StartCoroutine(fadeCorutine);

    }
    IEnumerator LateFade(float duration, bool state)
    {
        float time = 0;
        float val = 0;
        // Lerp clamps its fraction, so the last frame lands exactly on the end value: duration 0.5
        // with 0.2 s frames gives 0.4, 0.8, 1. With a duration of 0 or less the loop never runs
        // and the alpha is left unchanged.
        while (time < duration)
        {
            time += Time.deltaTime;
            if (state == true)
            {

                val = Mathf.Lerp(0, 1, time / (duration));
            }
            else
            {

                val = Mathf.Lerp(1, 0, time / (duration));
            }
            skeletonAnimation.skeleton.A = val;
            yield return new WaitForEndOfFrame();
        }
    }


}
