/*
 * Keeps a zoom zone's look through one open and close: Opened swaps child sprite materials for the
 * zoom material and starts open hooks and fade-ins, Closing starts close hooks and fade-outs, and
 * Closed puts each swapped material back, resets the Awake scale and deactivates the object.
 * originalMaterials is the state that Opened and Closed share. Children with
 * SkipAddingZoomZoneMaterial or SkipAddingDragMaterial keep their own material, and the former get
 * onOpen, onClose and changeAlpha calls instead.
 */
using System.Collections.Generic;
using UnityEngine;

// A zoom zone (close-up) of a level; ZoomZoneController opens and closes it by zoomZoneId.
public class ZoomZone : MonoBehaviour
{
    public string zoomZoneId;
    public bool craftingObject;

    [HideInInspector] public Vector3 defaultScale;
    [HideInInspector] public Vector3 openedFrom;
    [HideInInspector] public Coroutine currentAnimation;

    /// <summary>
    /// Holds only the renderers whose material was swapped, each mapped to the material it had
    /// before.
    /// </summary>
    private Dictionary<SpriteRenderer, Material> originalMaterials = new Dictionary<SpriteRenderer, Material>();

    private void Awake()
    {
        defaultScale = transform.localScale;
    }

    public void Opened(Material zoomZoneMaterial)
    {
        // reopened before its close animation ended: its sprites still hold the zoom material, so their own comes back first
        foreach (KeyValuePair<SpriteRenderer, Material> original in originalMaterials)
        {
            original.Key.material = original.Value;
        }
        originalMaterials.Clear();
        // Passing true includes inactive children, so sprites hidden at open time are swapped too
        // and get their material back on close.
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (spriteRenderers[i].GetComponent<SkipAddingZoomZoneMaterial>() || spriteRenderers[i].GetComponent<SkipAddingDragMaterial>())
                continue;

            originalMaterials.Add(spriteRenderers[i], spriteRenderers[i].material);
            spriteRenderers[i].material = zoomZoneMaterial;
        }

        foreach (SkipAddingZoomZoneMaterial skip in GetComponentsInChildren<SkipAddingZoomZoneMaterial>(true))
        {
            skip.onOpen.Invoke();
        }

        // Unlike the searches above, this one skips inactive objects, so fades on hidden children
        // do not run.
        foreach (CustomZoomZoneFade fade in GetComponentsInChildren<CustomZoomZoneFade>())
        {
            fade.FadeIn();
        }
    }

    public void Closing()
    {
        foreach (SkipAddingZoomZoneMaterial skip in GetComponentsInChildren<SkipAddingZoomZoneMaterial>(true))
        {
            skip.onClose.Invoke();
        }

        foreach (CustomZoomZoneFade fade in GetComponentsInChildren<CustomZoomZoneFade>())
        {
            fade.FadeOut();
        }
    }

    public void Closed()
    {
        foreach (KeyValuePair<SpriteRenderer, Material> original in originalMaterials)
        {
            original.Key.material = original.Value;
        }
        originalMaterials.Clear();

        // Undoes whatever scale the open or close animation left behind.
        transform.localScale = defaultScale;
        gameObject.SetActive(false);
    }

    public void SetAlpha(float alpha)
    {
        foreach (SkipAddingZoomZoneMaterial skip in GetComponentsInChildren<SkipAddingZoomZoneMaterial>(true))
        {
            if (skip.changeAlpha != null)
                skip.changeAlpha.Invoke(alpha);
        }
    }
}
