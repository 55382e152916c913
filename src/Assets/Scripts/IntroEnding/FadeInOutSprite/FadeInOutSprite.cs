/*
 * Fades a sprite's alpha in or out by a fixed step per frame, and can toggle its BoxCollider2D and
 * deactivate the object once the fade out ends. FadeInSprite and FadeOutSprite snap alpha to the
 * start value and raise one of two flags. Update then steps alpha each frame until it reaches 1 or
 * 0. Component references are fetched in Start, or earlier in OnEnable when that runs first.
 */
using UnityEngine;

public class FadeInOutSprite : MonoBehaviour
{
    SpriteRenderer sr;
    /// <summary>
    /// Alpha changes by this much per frame, not per second, so the fade length depends on frame
    /// rate: at 0.03, going from 0 to 1 takes 34 frames.
    /// </summary>
    public float fadeSpeed = 0.03f;

    bool fadeIn;
    bool fadeOut;

    public bool FadeInOnEnable;

    public bool DisableAfterFadeOut;

    public bool ActivateColliderAfterFadeIn;
    public bool DeactivateColliderAfterFadeOut;

    BoxCollider2D collider;
    void Start()
    {
        GetComponentsOnObject();
    }

    private void GetComponentsOnObject()
    {
        sr = GetComponent<SpriteRenderer>();
        collider = GetComponent<BoxCollider2D>();
    }

    void OnEnable()
    {
        if (sr == null)
        {
            GetComponentsOnObject();
        }

        if (FadeInOnEnable)
        {
            FadeInSprite();
        }
    }


    public void FadeInSprite()
    {
        fadeOut = false;

        SetSpriteAlpha(0f);

        // The collider is enabled when the fade in starts, not when it ends.
        if (ActivateColliderAfterFadeIn && collider!=null)
        {
            collider.enabled = true;
        }

        fadeIn = true;
    }


    public void FadeOutSprite()
    {
        fadeIn = false;
        SetSpriteAlpha(1f);
        fadeOut = true;
    }


    void Update()
    {
        if (fadeIn)
        {
            FadeSprite(fadeSpeed);
            if (sr.color.a >= 1)
            {
                fadeIn = false;
            }
        }
        else
        {
            if (fadeOut)
            {
                FadeSprite(-fadeSpeed);
                if (sr.color.a <= 0)
                {
                    if (DisableAfterFadeOut)
                    {
                        // The rest of this branch still runs after deactivation, so the collider
                        // and the flag are still reset.
                        gameObject.SetActive(false);
                    }
                    if (DeactivateColliderAfterFadeOut && collider != null)
                    {
                        collider.enabled = false;
                    }
                    fadeOut = false;
                }
            }
        }
    }

    void FadeSprite(float value)
    {
        if (sr != null)
        {
            Color tempColor;
            tempColor = sr.color;
            tempColor.a += value;
            sr.color = tempColor;
        }
    }

    void SetSpriteAlpha(float value)
    {
        if (sr != null)
        {
            Color tempColor = sr.color;
            tempColor.a = value;
            sr.color = tempColor;
        }
    }


    public void AddSpriteAlpha(float value)
    {
        if (sr != null)
        {
            Color tempColor = sr.color;
            tempColor.a += value;
            sr.color = tempColor;
        }
    }


}
