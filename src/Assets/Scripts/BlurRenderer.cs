/*
 * Covers the screen with one of two overlays. When useDimInsteadOfBlur is set, ShowBlur and
 * HideBlur fire animator triggers on dimObject. Otherwise Start renders blurCamera into a new
 * render texture that feeds blurMaterial, and the two calls fade the material's tint alpha toward
 * 1 or 0 over 0.4 seconds in coroutines. blurActive turns a repeated show or hide into a no-op.
 * The static instance is assigned in Start, not in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlurRenderer : MonoBehaviour {
    public static BlurRenderer instance;

    public Camera blurCamera;
    public Material blurMaterial;
    public float maxTextureSize = 1024f;
    Color matColor;
    public bool useDimInsteadOfBlur = true;
    bool blurActive = false;

    public Animator dimObject;

    void Start () {
        instance = this;
        // In dim mode the camera, material and render texture are never touched, so blurCamera and
        // blurMaterial can be left unassigned.
        if (useDimInsteadOfBlur)
            return;

        if (blurCamera.targetTexture != null)
            blurCamera.targetTexture.Release();

        // Caches the tint's RGB so the fades change only its alpha.
        matColor = blurMaterial.GetColor("_TintColor");

        int sizeX = (int)maxTextureSize;
        // Keeps the screen's aspect ratio at a fixed width. For example, 1024 on a 1920x1080
        // screen gives 1024 / 1920 * 1080 = 576 rows.
        int sizeY = (int)((maxTextureSize / Screen.width) * Screen.height);
        blurCamera.targetTexture = new RenderTexture(sizeX, sizeY, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        blurMaterial.SetTexture("_RenTex", blurCamera.targetTexture);



	}
    public void ShowBlur()
    {
        // Only a change of state does anything, so calling ShowBlur twice starts one fade, not
        // two.
        if (!blurActive)
        {
            blurActive = true;
            if (useDimInsteadOfBlur)
            {
                Debug.Log("dim shown");
                dimObject.SetTrigger("ShowDim");
                return;
            }

            StopCoroutine(HideBlurC());
            StartCoroutine(ShowBlurC());
        }
    }
    public void HideBlur()
    {
        if (blurActive)
        {
            blurActive = false;
            if (useDimInsteadOfBlur)
            {
                Debug.Log("dim hidden");
                dimObject.SetTrigger("HideDim");
                return;
            }
            StopCoroutine(ShowBlurC());
            StartCoroutine(HideBlurC());
        }
    }

    IEnumerator ShowBlurC()
    {
        Debug.Log("ShowBlurC");
        float timeOfAnim = 0.4f;
        float currentTime = 0;
        // The fade starts from the tint's current alpha rather than from 0, so showing after a
        // partial hide continues from the present value.
        float startValue = blurMaterial.GetColor("_TintColor").a;
        float endValue = 1f;
        while (currentTime < timeOfAnim)
        {
            blurMaterial.SetColor("_TintColor", new Color(matColor.r, matColor.g, matColor.b, Mathf.Lerp(startValue, endValue, currentTime / timeOfAnim)));
            currentTime += Time.deltaTime;
            yield return null;
        }
    }
    IEnumerator HideBlurC()
    {
        Debug.Log("HideBlurC");
        float timeOfAnim = 0.4f;
        float currentTime = 0;
        float startValue = blurMaterial.GetColor("_TintColor").a;
        float endValue = 0f;
        while (currentTime < timeOfAnim)
        {
            blurMaterial.SetColor("_TintColor", new Color(matColor.r, matColor.g, matColor.b, Mathf.Lerp(startValue, endValue, currentTime / timeOfAnim)));
            currentTime += Time.deltaTime;
            yield return null;
        }
    }
}
