/*
 * Fades the alpha of a SpriteRenderer and, optionally, of every SpriteRenderer beneath it. A
 * coroutine lerps each frame from a start alpha to the fade-in or fade-out target over the set
 * duration. FadeIn, FadeOut and SetSpriteAlpha each stop any running fade, rebuild the children
 * list with start alphas, then start a coroutine. Fade records the fade in progress so OnDisable
 * can snap it to its end when fadeWhenInactive is set. On inactive objects, where no coroutine can
 * run, FadeIn and FadeOut apply the end alpha at once if fadeWhenInactive allows it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MyBox;

public class BgSpriteFader : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Passed to GetComponentsInChildren, so renderers on inactive children are faded too when set.
    /// </summary>
    [ConditionalField(nameof(fadeChildren))] public bool fadeInactiveChildren;
    public bool disableAfterFadeOut = false;
    public bool fadeChildren = true;
    public bool fadeWhenInactive = false;
    [Header("Fade In Options")]
    public float fadeInDuration = 0f;
    [Range(0f, 1f)]
    public float fadeInAlpha = 1f;
    [Header("Fade Out Options")]
    public float fadeOutDuration = 0f;
    [Range(0f, 1f)]
    public float fadeOutAlpha = 0f;

    /// <summary>
    /// Set only by Fade and cleared at its end or by FadeInstant; OnDisable reads it to find an
    /// unfinished fade.
    /// </summary>
    private enum State { FadeIn, FadeOut, Idle };
    private State currentState = State.Idle;

    /// <summary>
    /// Pairs a child renderer with the alpha its fade starts from.
    /// </summary>
    private struct Child
    {
        public SpriteRenderer spriteRenderer;
        public float startAlpha;
    }
    /// <summary>
    /// Rebuilt on every FadeIn, FadeOut and SetSpriteAlpha call; FadeInstant reuses the last list,
    /// so renderers added since then are not touched.
    /// </summary>
    private List<Child> children = new List<Child>();
    /// <summary>
    /// Collects the renderers before the Child entries are built from them.
    /// </summary>
    private List<SpriteRenderer> srCh = new List<SpriteRenderer>();
    #endregion


    #region Privates
    SpriteRenderer renderer;
    #endregion

    #region Functions
    private void Awake()
    {
        renderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// With fadeWhenInactive, a fade still in progress when the component is disabled is set
    /// straight to its target alpha so the object is not left half faded.
    /// </summary>
    private void OnDisable()
    {
        if (!fadeWhenInactive) return;
        if (currentState == State.FadeIn)
        {
            FadeInstant(true);
        }
        else if (currentState == State.FadeOut)
            FadeInstant(false);
    }

    public void FadeIn(bool startFromCurrentAlpha = false)
    {
        if (renderer == null) renderer = GetComponent<SpriteRenderer>();
        // A missing own renderer is tolerated only when fadeChildren is set and there are children
        // to fade; otherwise the call logs and returns.
        if (renderer == null)
        {
            if (transform.childCount == 0 || !fadeChildren)
            {
                Debug.LogError("BG: BgSpriteFader doesn't have SpriteRenderer attached! - " + gameObject.name);
                return;
            }
        }
        // Stops a running fade so that two coroutines never write the same alphas.
        StopAllCoroutines();

        if (fadeChildren)
        {
            children.Clear();
            srCh.Clear();

            // GetComponentsInChildren includes this object, so its own renderer is also in the
            // list and gets written twice per frame, first through renderer and then as a child.
            srCh.AddRange(GetComponentsInChildren<SpriteRenderer>(fadeInactiveChildren));
            for (int i = 0; i < srCh.Count; i++)
            {
                // Without startFromCurrentAlpha each child starts from 0, so it drops to
                // transparent before fading in.
                children.Add(new Child
                {
                    spriteRenderer = srCh[i],
                    startAlpha = startFromCurrentAlpha == true ? srCh[i].color.a : 0f
                });
            }
        }
        renderer = GetComponent<SpriteRenderer>();
        // Coroutines cannot start on an inactive object, so that case either jumps to fadeInAlpha
        // or, without fadeWhenInactive, only rebuilds the list.
        if (gameObject.activeInHierarchy)
            StartCoroutine(Fade(true, startFromCurrentAlpha));
        else
            if (fadeWhenInactive)
            FadeInstant(true);
    }
    public void SetSpriteAlpha(float val)
    {
        if (renderer == null) renderer = GetComponent<SpriteRenderer>();
        if (renderer == null)
        {
            if (transform.childCount == 0 || !fadeChildren)
            {
                Debug.LogError("BG: BgSpriteFader doesn't have SpriteRenderer attached! - " + gameObject.name);
                return;
            }
        }
        StopAllCoroutines();

        if (fadeChildren)
        {
            children.Clear();
            srCh.Clear();

            srCh.AddRange(GetComponentsInChildren<SpriteRenderer>(fadeInactiveChildren));
            for (int i = 0; i < srCh.Count; i++)
            {
                // Children always start from their current alpha here.
                children.Add(new Child
                {
                    spriteRenderer = srCh[i],
                    startAlpha = srCh[i].color.a
                });
            }
        }
        renderer = GetComponent<SpriteRenderer>();
        // Inactive objects are left unchanged; there is no instant fallback here.
        if (gameObject.activeInHierarchy)
            StartCoroutine( FadeToSpecificValue(val));
    }


    public void FadeOut(bool startFromCurrentAlpha = false)
    {
        if (renderer == null) renderer = GetComponent<SpriteRenderer>();
        if (renderer == null)
        {
            if (transform.childCount == 0 || !fadeChildren)
            {
                Debug.LogError("BG: BgSpriteFader doesn't have SpriteRenderer attached! - " + gameObject.name);
                return;
            }
        }
        StopAllCoroutines();

        if (fadeChildren)
        {
            children.Clear();
            srCh.Clear();

            srCh.AddRange(GetComponentsInChildren<SpriteRenderer>(fadeInactiveChildren));
            for (int i = 0; i < srCh.Count; i++)
            {
                // Without startFromCurrentAlpha each child starts fully opaque at 1.
                children.Add(new Child
                {
                    spriteRenderer = srCh[i],
                    startAlpha = startFromCurrentAlpha == true ? srCh[i].color.a : 1f
                });
            }
        }
        renderer = GetComponent<SpriteRenderer>();

        if (gameObject.activeInHierarchy)
            StartCoroutine(Fade(false, startFromCurrentAlpha));
        else
            if (fadeWhenInactive)
            FadeInstant(false);
    }

    /// <summary>
    /// Lerps from this renderer's current alpha (0 when there is none) to alphaValue. It never sets
    /// currentState, so OnDisable never completes it.
    /// </summary>
    private IEnumerator FadeToSpecificValue(float alphaValue)
    { 
        float elapsed = 0f;
                float startingAlpha = 0f;
                
                
                            if (renderer != null) startingAlpha = renderer.color.a;
        // This if/else chooses which loop runs: a target below the current alpha uses
        // fadeInDuration, and any other target uses fadeOutDuration.
        if (alphaValue  < startingAlpha)
            
        while (elapsed <= fadeInDuration)
        {
            elapsed += Time.deltaTime;

            if (renderer != null)
                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, Mathf.Lerp(startingAlpha, alphaValue, elapsed / (fadeInDuration)));

            if (fadeChildren)
            {
                foreach (var ch in children)
                    ch.spriteRenderer.color = new Color(ch.spriteRenderer.color.r, ch.spriteRenderer.color.g, ch.spriteRenderer.color.b, Mathf.Lerp(ch.startAlpha, alphaValue, elapsed / (fadeInDuration)));
            }
            yield return new WaitForEndOfFrame();
        }
        else 
        
            while (elapsed <= fadeOutDuration)
        {
            elapsed += Time.deltaTime;

            if (renderer != null)
                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, Mathf.Lerp(startingAlpha, alphaValue, elapsed / (fadeOutDuration)));

            if (fadeChildren)
            {
                foreach (var ch in children)
                    ch.spriteRenderer.color = new Color(ch.spriteRenderer.color.r, ch.spriteRenderer.color.g, ch.spriteRenderer.color.b, Mathf.Lerp(ch.startAlpha, alphaValue, elapsed / (fadeOutDuration)));
            }
            yield return new WaitForEndOfFrame();
        }
           
    }

    public void SetFadeInAlpha(float value)
    {
        fadeInAlpha = value;
    }

    public void SetFadeOutAlpha(float value)
    {
        fadeOutAlpha = value;
    }

    private IEnumerator Fade(bool FadeIn, bool startFromCurrentAlpha)
    {
        if (FadeIn) currentState = State.FadeIn;
        else currentState = State.FadeOut;

        float elapsed = 0f;

        if (FadeIn == true)
        {
            // Without startFromCurrentAlpha the own renderer starts from 0, matching the
            // children's start.
            float startingAlpha = 0f;
            if (startFromCurrentAlpha == true)
            {
                if (renderer != null) startingAlpha = renderer.color.a;
            }
            // Each step adds the frame time and sets alpha to Lerp(start, target, elapsed /
            // duration), and Mathf.Lerp clamps t to 0..1. Example: a duration of 0.5 with
            // 0.2-second frames gives t of 0.4, 0.8, then 1.2 clamped, so the last step lands
            // exactly on the target. A duration of 0 makes t infinite on the first step, which
            // also clamps, giving one instant step.
            while (elapsed <= fadeInDuration)
            {
                elapsed += Time.deltaTime;

                if (renderer != null)
                    renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, Mathf.Lerp(startingAlpha, fadeInAlpha, elapsed / (fadeInDuration)));

                if (fadeChildren)
                {
                    foreach (var ch in children)
                    {
                        if (ch.spriteRenderer != null)
                        {
                            ch.spriteRenderer.color = new Color(ch.spriteRenderer.color.r, ch.spriteRenderer.color.g, ch.spriteRenderer.color.b, Mathf.Lerp(ch.startAlpha, fadeInAlpha, elapsed / (fadeInDuration)));
                        }
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            // Without startFromCurrentAlpha the own renderer starts fully opaque, matching the
            // children's start of 1.
            float startingAlpha = 1f;
            if (startFromCurrentAlpha == true)
            {
                if (renderer != null) startingAlpha = renderer.color.a;
            }
            while (elapsed <= fadeOutDuration)
            {
                elapsed += Time.deltaTime;

                if (renderer != null)
                    renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, Mathf.Lerp(startingAlpha, fadeOutAlpha, elapsed / (fadeOutDuration)));

                if (fadeChildren)
                {
                    foreach (var ch in children)
                        ch.spriteRenderer.color = new Color(ch.spriteRenderer.color.r, ch.spriteRenderer.color.g, ch.spriteRenderer.color.b, Mathf.Lerp(ch.startAlpha, fadeOutAlpha, elapsed / (fadeOutDuration)));
                }
                yield return new WaitForEndOfFrame();
            }

            // currentState becomes Idle before deactivating, so OnDisable, which runs during
            // SetActive(false), does not apply fadeOutAlpha again.
            if (disableAfterFadeOut == true) { currentState = State.Idle; gameObject.SetActive(false); }
        }
        currentState = State.Idle;
    }

    /// <summary>
    /// Sets the end alpha at once on the own renderer and on the children list from the last
    /// rebuild, skipping null entries.
    /// </summary>
    private void FadeInstant(bool FadeIn)
    {
        currentState = State.Idle;

        if (FadeIn == true)
        {
            if (renderer != null)
                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, fadeInAlpha);

            if (fadeChildren)
            {
                foreach (var ch in children)
                {
                    if (ch.spriteRenderer != null)
                    {
                        ch.spriteRenderer.color = new Color(ch.spriteRenderer.color.r, ch.spriteRenderer.color.g, ch.spriteRenderer.color.b, fadeInAlpha);
                    }
                }
            }
        }
        else
        {
            if (renderer != null)
                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, fadeOutAlpha);

            if (fadeChildren)
            {
                foreach (var ch in children)
                {
                    if (ch.spriteRenderer != null)
                        ch.spriteRenderer.color = new Color(ch.spriteRenderer.color.r, ch.spriteRenderer.color.g, ch.spriteRenderer.color.b, fadeOutAlpha);
                }
            }

            // Deactivating here triggers OnDisable, which finds the state already Idle and does
            // nothing.
            if (disableAfterFadeOut == true) gameObject.SetActive(false);
        }
    }
    #endregion
}
