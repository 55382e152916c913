/*
 * Makes a sprite behave as a mouse-driven button. Unity's OnMouse callbacks swap the renderer's
 * sprite and tint among the normal, pressed and hover pairs. An optional child renderer with an
 * additive material is shown while the pointer hovers without pressing. The click and overSp flags
 * carry press and hover state between callbacks, so a release restores either the hover or the
 * normal look depending on where the pointer is. Enter and exit also fire the BgEventSystem hooks.
 */
using UnityEngine;
using MyBox;
using UnityEngine.Events;
using DG.Tweening;

public class BgSpriteButton : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// When left empty, Awake falls back to the SpriteRenderer on this object.
    /// </summary>
    [ConditionalField(nameof(useOwnSpriteRenderer), false, false)] public SpriteRenderer spriteRenderer;
    public bool dontShow;
    public bool dontChangeSprite;
    public bool useOwnSpriteRenderer = true;
    [Space]
    [ConditionalField(nameof(dontChangeSprite), false, false)] 
    [Tooltip("Change on mouse up exit or on enable, null will change sprite")] public Sprite normalSprite;
    [ConditionalField(nameof(dontChangeSprite), false, false)] public Color normalSpriteColor = Color.white;
    [Space]
    [ConditionalField(nameof(dontChangeSprite), false, false)]
    [Tooltip("Change on mouse pressed, null will change sprite")] public Sprite pressedSprite;
    [ConditionalField(nameof(dontChangeSprite), false, false)] public Color pressedSpriteColor = Color.white;
    [Space]
    [ConditionalField(nameof(dontChangeSprite), false, false)]
    [Tooltip("Change on mouse enter, null wont change sprite")] public Sprite overSprite;
    [ConditionalField(nameof(dontChangeSprite), false, false)] public Color overSpriteColor = Color.white;
    [Space]
    public bool useAdditive;
    [ConditionalField(nameof(useAdditive), false, true)] public bool skipAddingZoomZoneMaterial = true;
    [ConditionalField(nameof(useAdditive), false, true)] public Material additiveMaterial;
    [ConditionalField(nameof(useAdditive), false, true)] public Sprite additiveSprite;
    [ConditionalField(nameof(useAdditive), false, true)] public Color addittiveColor = Color.white;
    [Header("Events")]
    public BgEventSystem onMouseEnter;
    public BgEventSystem onMouseExit;
    #endregion

    #region Privates
    /// <summary>
    /// True from a press until release or exit; while set, OnMouseEnter is ignored and OnMouseUp
    /// acts.
    /// </summary>
    private bool click;
    /// <summary>
    /// True while the pointer is over the sprite, so OnMouseUp knows whether to restore the hover
    /// or the normal look.
    /// </summary>
    private bool overSp;

    private SpriteRenderer additiveRenderer;


    #endregion

    #region Functions

    private void Awake()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        // init additive mesh transforms
        if (useAdditive)
        {
            // Builds a hidden overlay child that copies the main renderer's sorting layer and
            // draws one order above it, so the additive sprite lies on top; it stays disabled
            // until hovered.
            additiveRenderer = new GameObject(name + "_additive").AddComponent<SpriteRenderer>();
            if (skipAddingZoomZoneMaterial)
            {
                var skipMaterial = additiveRenderer.gameObject.AddComponent<SkipAddingZoomZoneMaterial>();
                // The new component gets its own empty onOpen and onClose events rather than none.
                skipMaterial.onOpen = new UnityEvent();
                skipMaterial.onClose = new UnityEvent();
            }
            additiveRenderer.sortingLayerID = spriteRenderer.sortingLayerID;
            additiveRenderer.material = additiveMaterial;
            additiveRenderer.sprite = additiveSprite;
            additiveRenderer.sortingOrder = spriteRenderer.sortingOrder + 1;
            additiveRenderer.enabled = false;
            additiveRenderer.transform.parent = transform;
            additiveRenderer.transform.localPosition = Vector3.zero;
            additiveRenderer.color = addittiveColor;
            additiveRenderer.transform.localScale = Vector3.one;

        }

        if (spriteRenderer == null)
        {
            Debug.LogError("BG: There is no sprite renderer component!");
            return;
        }
    }

    private void OnEnable()
    {
        if (dontShow) return;

        // Re-enabling resets the press and hover state and returns to the normal look.
        click = false;
        overSp = false;

        if (useAdditive) additiveRenderer.enabled = false;
        SetSprite(normalSprite, normalSpriteColor);
    }

    public void OnMouseDown()
    {
        click = true;

        if (useAdditive) additiveRenderer.enabled = false;
        SetSprite(pressedSprite, pressedSpriteColor);
    }

    private void OnMouseUp()
    {
        // Ignores releases that did not start with a press here, or whose press was cleared by
        // OnMouseExit.
        if (click == false) return;

        if (overSp == false)
        {
            if (useAdditive) additiveRenderer.enabled = false;
            SetSprite(normalSprite, normalSpriteColor);
        }
        else
        {
            if (useAdditive) additiveRenderer.enabled = true;
            if (overSprite != null)
            {
                SetSprite(overSprite, overSpriteColor);
            }
            else
            {
                SetSprite(normalSprite, overSpriteColor);
            }
        }

        click = false;
    }

    private void OnMouseEnter()
    {
        // Entering while a press is held changes nothing, so the pressed look stays and the enter
        // event is not fired.
        if (click) return;

        if (onMouseEnter != null) onMouseEnter.InvokeEvents();
        if (useAdditive) additiveRenderer.enabled = true;
        overSp = true;

        // With no over sprite, the current sprite and colour are left as they are.
        if (overSprite != null)
        {
            SetSprite(overSprite, overSpriteColor);
        }
    }

    private void OnMouseExit()
    {
        if (onMouseExit != null) onMouseExit.InvokeEvents();
        // Leaving also clears the press, so a release outside the sprite does nothing.
        click = false;
        overSp = false;

        if (useAdditive) additiveRenderer.enabled = false;
        SetSprite(normalSprite, normalSpriteColor);
    }

    private void SetSprite(Sprite sprite, Color spriteColor)
    {
        // dontChangeSprite blocks every sprite and colour change made through this method, while
        // the additive overlay still toggles.
        if (dontChangeSprite) return;

        spriteRenderer.sprite = sprite;
        spriteRenderer.color = spriteColor;
    }
    #endregion
}
