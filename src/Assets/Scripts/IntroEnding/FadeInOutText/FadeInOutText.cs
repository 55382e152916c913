/*
 * Fades a UI Text and its optional Outline effect in or out together by a fixed alpha step per
 * frame, and can deactivate the object when the fade out ends. FadeInText and FadeOutText snap
 * both alphas to the start value and raise one flag. Update steps both alphas each frame and stops
 * when the text alpha reaches 1 or 0. References come from Start, or from OnEnable if that runs
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInOutText : MonoBehaviour
{
    Text objectsText;
    Outline outline;
    /// <summary>
    /// Alpha changes by this much per frame, so at 0.03 a full fade takes 34 frames.
    /// </summary>
    public float fadeSpeed = 0.03f;

    bool fadeIn;
    bool fadeOut;

    public bool FadeInOnEnable;

    public bool DisableAfterFadeOut;
    // Start is called before the first frame update
    void Start()
    {
        GetComponentsOnObject();
    }

    private void GetComponentsOnObject()
    {
        objectsText = GetComponent<Text>();
        // The Outline is optional; when it is absent, the outline setters and step methods do
        // nothing.
        if(GetComponent<Outline>() != null)
        {
            outline = GetComponent<Outline>();
        }   
    }

    void OnEnable()
    {
        // OnEnable can run before Start on first activation, so missing references are fetched
        // here.
        if (objectsText == null)
        {
            GetComponentsOnObject();
        }

        if (FadeInOnEnable)
        {
            FadeInText();
        }
    }

    public void FadeInText()
    {
        fadeOut = false;

        SetTextColor(0f);
        SetOutLineColor(0f);

        fadeIn = true;
    }


    public void FadeOutText()
    {
        fadeIn = false;
        SetTextColor(1f);
        SetOutLineColor(1f);
        fadeOut = true;
    }


    void Update()
    {
        if (fadeIn)
        {
            FadeText(fadeSpeed);
            FadeOutline(fadeSpeed);
            // Only the text alpha ends the fade; the outline starts at the same value and takes
            // the same steps, so it ends alongside the text.
            if (objectsText.color.a >= 1)
            {
                fadeIn = false;
            }
        }
        else
        {
            if (fadeOut)
            {
                FadeText(-fadeSpeed);
                FadeOutline(-fadeSpeed);
                if (objectsText.color.a <= 0)
                {
                    if (DisableAfterFadeOut)
                    {
                        gameObject.SetActive(false);
                    }

                    fadeOut = false;
                }
            }
        }
    }

    void FadeText(float value)
    {
        if (objectsText != null)
        {
            Color tempColor;
            tempColor = objectsText.color;
            tempColor.a += value;
            objectsText.color = tempColor;
        }
    }

    void FadeOutline(float value)
    {
        if(outline != null)
        {
            Color tempColor;
            tempColor = outline.effectColor;
            tempColor.a += value;
            outline.effectColor = tempColor;
        }
    }

    void SetTextColor(float value)
    {
        if (objectsText != null)
        {
            Color tempColor = objectsText.color;
            tempColor.a = value;
            objectsText.color = tempColor;
        }
    }

    void SetOutLineColor(float value)
    {
        if(outline != null)
        {
            Color tempColor = outline.effectColor;
            tempColor.a = value;
            outline.effectColor = tempColor;
        }
    }
}
