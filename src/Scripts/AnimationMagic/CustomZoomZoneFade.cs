/*
 * Base for components that fade over fadeSpeed seconds. Each coroutine moves alpha between 0 and 1
 * frame by frame and calls SetAlpha, which subclasses override to apply the value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class CustomZoomZoneFade : MonoBehaviour
{
    protected float alpha = 0;
    private float fadeSpeed = 0.2f;
    public void FadeIn()
    {
        StartCoroutine("FadeInCor");
    }

    public void FadeOut()
    {
        StartCoroutine("FadeOutCor");
    }

    public virtual void SetAlpha()
    {

    }


    IEnumerator FadeInCor()
    {

        float lerpValue = 0;
        // At 60 fps lerpValue grows by about 0.0167 per frame, so the loop runs about 12 or 13
        // frames before passing 0.2. At lerpValue 0.1, alpha is 0.5, and after the loop alpha is
        // set exactly to its end value.
        while (lerpValue <= fadeSpeed)
        {
            alpha = Mathf.Lerp(0, 1, lerpValue / fadeSpeed);
            SetAlpha();
            lerpValue += Time.deltaTime;
            yield return null;
        }
        alpha = 1;
        SetAlpha();
    }

    IEnumerator FadeOutCor()
    {
        float lerpValue = 0;
        while (lerpValue <= fadeSpeed)
        {
            alpha = Mathf.Lerp(1, 0, lerpValue / fadeSpeed);
            SetAlpha();

            lerpValue += Time.deltaTime;
            yield return null;
        }
        alpha = 0;
        SetAlpha();
    }



}
