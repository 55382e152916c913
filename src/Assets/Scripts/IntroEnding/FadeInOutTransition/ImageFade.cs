/*
 * Fades a UI Image's alpha between 0 and maxAlpha over secondsToFade using a coroutine. FadeIn and
 * FadeOut stop any running fade before starting a new one. Both share lerpValue, the elapsed fade
 * time, so a fade out starts from wherever the last fade in stopped and runs backwards.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ImageFade : MonoBehaviour
{
    public float secondsToFade;
    /// <summary>
    /// Set on a 0–255 scale; GetMaxAlpha divides by 255, so 127.5 gives an alpha of 0.5.
    /// </summary>
    [Range(0, 255)]
    public float maxAlpha;    //as 255 scale

    private Coroutine tempCoroutine;
    private Color tempColor;
    private Image img;
    private float lerpValue;

    private void Awake()
    {
        img = GetComponent<Image>();
    }

    public void FadeIn()
    {
        StopFadeCorotuine();

        tempCoroutine = StartCoroutine(FadeInCor());
    }

    public void FadeOut()
    {
        StopFadeCorotuine();
        tempCoroutine = StartCoroutine(FadeOutCor());
    }


    private void StopFadeCorotuine()
    {
        if (tempCoroutine != null)
            StopCoroutine(tempCoroutine);
    }


    IEnumerator FadeInCor()
    {
        tempColor = img.color;
        while (lerpValue <= secondsToFade)
        {
            tempColor.a = Mathf.Lerp(0, GetMaxAlpha(), (lerpValue / secondsToFade));

            img.color = tempColor;
            lerpValue += Time.deltaTime;

            yield return null;
        }
        // The loop can end between frames, so alpha is set exactly to the maximum afterwards.
        tempColor.a = GetMaxAlpha();
        img.color = tempColor;
    }

    IEnumerator FadeOutCor()
    {
        tempColor = img.color;
        while(lerpValue > 0)
        {
            tempColor.a = Mathf.Lerp(0, GetMaxAlpha(), lerpValue / secondsToFade);

            img.color = tempColor;
            lerpValue -= Time.deltaTime;

            yield return null;
        }
        tempColor.a = 0;
        img.color = tempColor;
    }


    public void SetImageAlpha(float value)
    {
        tempColor = img.color;
        tempColor.a = value;
        img.color = tempColor;
    }


    private float GetMaxAlpha()
    {
        return maxAlpha / 255;
    }
}
