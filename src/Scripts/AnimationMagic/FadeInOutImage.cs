/*
 * Fades a list of UI Images by changing their alpha a fixed amount each frame. FadeInImage and
 * FadeOutImage set a starting alpha and a direction flag, and Update acts on that flag until the
 * first image reaches fadeInMax or 0. With AnimatorFade set, the public alpha field is written to
 * every image after the fade step each frame, so it takes precedence. The list comes from the
 * first child's hierarchy unless fadeOnlySelected keeps the inspector list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeInOutImage : MonoBehaviour
{
    public float fadeSpeed = 0.03f;
    public List<Image> images = new List<Image>();
    private bool fadeIn = false;
    private bool fadeOut = false;

    public float fadeInMax = 1;
    public bool FadeInOnEnable;
    public bool DisableAfterFadeOut;

    public bool fadeOnlySelected = false;

    public bool AnimatorFade;
    public float alpha;

    // Start is called before the first frame update
    void Start()
    {
        GetComponentsOnObject();
    }

    /// <summary>
    /// Needs at least one child, since GetChild(0) is read. GetComponentsInChildren without its
    /// includeInactive argument leaves out Images on inactive objects.
    /// </summary>
    private void GetComponentsOnObject()
    {
        if (fadeOnlySelected == false)
        {
            images.Clear();
            foreach (var item in transform.GetChild(0).GetComponentsInChildren<Image>())
            {
                images.Add(item);
            }
        }
    }

    private void OnEnable()
    {
        if (AnimatorFade == true)
        {
            SetImageAlpha(alpha);
        }

        // OnEnable runs before Start on first activation, so the list is filled here when empty.
        // Start then rebuilds it again unless fadeOnlySelected is set.
        if (images.Count == 0)
        {
            GetComponentsOnObject();
        }
        if (FadeInOnEnable == true)
        {
            FadeInImage();
        }
    }

    public void FadeInImage()
    {
        fadeOut = false;
        SetImageAlpha(0);
        fadeIn = true;
    }
    public void FadeOutImage()
    {
        fadeIn = false;
        SetImageAlpha(fadeInMax);
        fadeOut = true;
    }

    private void Update()
    {
        if (fadeIn == true)
        {
            // The step is per frame, not per second. With fadeSpeed 0.03, going from 0 to 1 takes
            // 34 frames: the 34th step reaches 1.02 and is set back to fadeInMax.
            FadeImage(fadeSpeed);

            // Only the first image decides when the fade ends. Every image starts from the same
            // alpha and moves by the same step, so they stay equal.
            if (images[0].color.a >= fadeInMax)
            {
                SetImageAlpha(fadeInMax);
                fadeIn = false;
            }
        }
        else if (fadeOut == true)
        {
            FadeImage(-fadeSpeed);

            if (images[0].color.a <= 0)
            {
                if (DisableAfterFadeOut == true)
                {
                    gameObject.SetActive(false);
                }
                SetImageAlpha(0);
                fadeOut = false;
            }
        }

        if (AnimatorFade == true)
        {
            SetImageAlpha(alpha);
        }
    }

    private void FadeImage(float value)
    {
        if (images.Count == 0)
            return;
        for (int i = 0; i < images.Count; i++)
        {
            Color c = images[i].color;
            c.a += value;
            images[i].color = c;
        }
    }

    public void SetImageAlpha(float value)
    {
        if (images.Count == 0)
            return;
        for (int i = 0; i < images.Count; i++)
        {
            Color c = images[i].color;
            c.a = value;
            images[i].color = c;
        }
    }

}
