/*
 * Runs a scrollable vertical inventory bar whose slots are the InventoryObjectCollection children
 * below this object. As a singleton it answers select, drag-start and drop events from
 * InteractableObjectEvents, keeps listOfAssets filled from its children, and rebuilds the divider
 * objects and soft-mask components whenever the set of active slots changes. Selecting a slot
 * moves one highlight image under it. A drop lowers a DroppableObject's amount and hides the slot
 * once the amount reaches zero. Scrolling only changes scrollBar.value, either in fixed steps per
 * arrow press or in per-frame nudges until a slot lies between topPosition and bottomPosition.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Coffee.UISoftMask;
using Interfaces;
using Interfaces.Inventory;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.UI;


public class AssetBar : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the AssetBar that woke last; other code reaches the bar
    /// through it.
    /// </summary>
    public static AssetBar instance;
    public GameObject assetDivider;
    
    /// <summary>
    /// The slot that carries the highlight, or null when none does; only Select sets it and only
    /// Deselect clears it.
    /// </summary>
    [ReadOnly] public GameObject selected;
    public GameObject ContentObj;
    public GameObject slotPrefab;
    public ImageFade select;
    public ImageFade fadePanel;
    /// <summary>
    /// Filled by GetAssetsInAssetbarOnStart, inactive slots included; name lookups return the first
    /// entry that matches.
    /// </summary>
    public List<InventoryObjectCollection> listOfAssets = new List<InventoryObjectCollection>();
    /// <summary>
    /// Scratch reference shared by ActivateAssetInAssetBar and AddAsset; it holds whichever slot
    /// was handled last.
    /// </summary>
    private InventoryObjectCollection assetInAssetBar;
    public GameObject closeZoomZone;

    public Button assetbarBtnUp;
    public Button assetbarBtnDown;
    private float assetbarY;
    private float spacing;
    private float topSpacing;
    public float assetbarMovementSpeed = 800f;

    /// <summary>
    /// Number of top-level active slots that fit without scrolling; only above this count is
    /// vertical scrolling enabled and do the arrows move.
    /// </summary>
    public int numberOfAssetsSeen = 3;

    private RectTransform contentRectTransform;
    private float defaultAssetbarHeight;
    private float defaultYAssetbar;

    public GameObject softMaskObject;
    public ParticleSystem stealItemEffect;
    public ScrollRect scrollRect;
    private int returnPosIndex;
    public Scrollbar scrollBar;
    public Transform topPosition;
    public Transform bottomPosition;
    /// <summary>
    /// Handles for the move-into-view coroutines, kept so that starting a new move can stop the
    /// running one.
    /// </summary>
    private Coroutine activeTopCoroutine;
    private Coroutine activeBottomCoroutine;

    public float targetValue = 178f;

    /// <summary>
    /// Duration in seconds of each LerpScroll started by an arrow press.
    /// </summary>
    private float assetbarSpeed = 0.4f;

    /// <summary>
    /// Static buffer that FixDividers refills on each call instead of allocating a new list.
    /// </summary>
    private static readonly List<Graphic> s_Graphics = new List<Graphic>();

    public void ShowAssetBar()
    {
        GetComponent<CanvasGroup>().interactable = true;
        // Interactable switches at once, while the alpha fades in over the coroutine.
        StartCoroutine(AnimateAssetBar(true)); // Use a helper function for coroutine
    }

    public void HideAssetBar()
    {
        GetComponent<CanvasGroup>().interactable = false;
        StartCoroutine(AnimateAssetBar(false)); // Use a helper function for coroutine
    }

    /// <summary>
    /// Alpha follows elapsed/0.4 in a straight line: after 0.1 s it is 0.25 when showing and 0.75
    /// when hiding. The loop ends before reaching 0.4, so the code after it writes the exact final
    /// value.
    /// </summary>
    private IEnumerator AnimateAssetBar(bool show)
    {
        float maxTime = .4f; // in seconds
        float currentTime = 0;

        while (currentTime < maxTime)
        {
            if (show)
            {
                GetComponent<CanvasGroup>().alpha = (currentTime / maxTime);
            }
            else
            {
                GetComponent<CanvasGroup>().alpha = 1 - (currentTime / maxTime);
            }

            currentTime += Time.deltaTime;
            yield return null;
        }

        // Set the final value after the animation
        if (show)
        {
            GetComponent<CanvasGroup>().alpha = 1;
        }
        else
        {
            GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    private void Awake()
    {
        // The content RectTransform is cached here because Start and later layout reads depend on
        // it.
        instance = this;
        contentRectTransform = ContentObj.GetComponent<RectTransform>();
        defaultAssetbarHeight = contentRectTransform.anchoredPosition.y;
    }


    private void Start()
    {
        // Listeners are added here and removed in OnDestroy.
        InteractableObjectEvents.instance.inventorySelect.AddListener(SelectAsset);
        InteractableObjectEvents.instance.inventoryDragStarted.AddListener(DragStarted);
        InteractableObjectEvents.instance.dropIsGood.AddListener(DroppedOn);
        
        // The slot list and dividers are built before the layout values below are read.
        GetAssetsInAssetbarOnStart();

        assetbarY = contentRectTransform.anchoredPosition.y;

        // Slot height plus the layout group's spacing: a 100-unit slot with spacing 10 gives 110.
        spacing = slotPrefab.GetComponent<RectTransform>().rect.height + ContentObj.GetComponent<VerticalLayoutGroup>().spacing;
        topSpacing =
            slotPrefab.GetComponent<RectTransform>().rect.height + ContentObj.GetComponent<VerticalLayoutGroup>().padding.top;
        FixDividers();
    }

    /// <summary>
    /// Scrolls back to value 1, rebuilds the slot list and dividers, and records the content's
    /// world y.
    /// </summary>
    public void Setup()
    {
        ResetAssetbar();
        GetAssetsInAssetbarOnStart();

        defaultYAssetbar = ContentObj.transform.position.y;
        FixDividers();
    }

    /// <summary>
    /// Walks the children backwards so destroying one child doesn't shift the indices still to be
    /// visited; DestroyImmediate lowers childCount at once.
    /// </summary>
    private void RemoveDividers()
    {
        for (int i = ContentObj.transform.childCount - 1; i >= 0; i--)
        {
            if (ContentObj.transform.GetChild(i).name.Contains("divider_c_"))
            {
                DestroyImmediate(ContentObj.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Rebuilds the dividers from scratch. With 3 active slots, dividers go to sibling indices 1
    /// and 3, giving slot, divider, slot, divider, slot. This works because inactive slots are kept
    /// at the end, so the active slots fill the first siblings.
    /// </summary>
    private void FixDividers()
    {
        for (int i = ContentObj.transform.childCount - 1; i >= 0; i--)
        {
            if (ContentObj.transform.GetChild(i).name.Contains("divider_c_"))
            {
                // The removal matches by name, so it only finds clones of a divider prefab whose
                // name contains divider_c_.
                DestroyImmediate(ContentObj.transform.GetChild(i).gameObject);
            }
        }

        // Nested slots (hasParent) are not counted, so they get no divider of their own.
        int assetCount = getNumberOfActiveAssets();
        
        for (int i = 0; i < assetCount - 1; i++)
        {
            Instantiate(assetDivider, ContentObj.transform).transform.SetSiblingIndex(i * 2 + 1);
        }

        if (assetCount > numberOfAssetsSeen)
        {
            scrollRect.vertical = true;
        }
        else
        {
            scrollRect.vertical = false;
        }
        
        // Adds SoftMaskable to every graphic under the soft mask that lacks it, so newly made
        // dividers and slots are clipped too. The mask's own object is skipped, and so is any
        // object whose Mask hides its graphic.
        var mask = softMaskObject.GetComponent<SoftMask>();
        mask.GetComponentsInChildren<Graphic>(true, s_Graphics);
        var targets = s_Graphics.Where(x => x.gameObject != mask.gameObject).Where(x => !x.GetComponent<SoftMaskable>()&& (!x.GetComponent<Mask>() || x.GetComponent<Mask>().showMaskGraphic)).ToList();

        if (0 < targets.Count)
        {
            foreach (var t in targets)
            {
                t.gameObject.AddComponent<SoftMaskable>();
            }
        }
    }
    
    /// <summary>
    /// Scrolling is locked while an item is dragged out of the bar.
    /// </summary>
    public void InventoryObjectPulled()
    {
        scrollRect.vertical = false;
    }

    /// <summary>
    /// Scrolling is turned back on only when the active slots exceed numberOfAssetsSeen; otherwise
    /// it stays off.
    /// </summary>
    public void InventoryObjectReleased()
    {
        if (getNumberOfActiveAssets() > numberOfAssetsSeen)
        {
            scrollRect.vertical = true;
        }

        // Forces a layout rebuild so slot positions read afterwards are current.
        Canvas.ForceUpdateCanvases();
    }

    private void OnDestroy()
    {
        InteractableObjectEvents.instance.inventorySelect.RemoveListener(SelectAsset);
        InteractableObjectEvents.instance.inventoryDragStarted.RemoveListener(DragStarted);
        InteractableObjectEvents.instance.dropIsGood.RemoveListener(DroppedOn);
    }

    /// <summary>
    /// Selecting the selected slot again deselects it, whereas DragStarted leaves it selected.
    /// </summary>
    public void SelectAsset(InventoryObjectCollection asset)
    {
        Select(asset.gameObject, true);
    }

    public void DragStarted(InventoryObjectCollection asset)
    {
        Select(asset.gameObject, false);
    }

    /// <summary>
    /// Only DroppableObjects count. The slot for the open zoom zone first has its complete index
    /// set to -1. A negative amount leaves everything else alone. The amount goes down by one
    /// unless the current condition is non-flow, and at zero the slot is hidden: amount 1 becomes 0
    /// and the slot is removed, while amount 2 becomes 1 and the slot stays.
    /// </summary>
    public void DroppedOn(InteractableObject droppedObject, InteractableObject dropSpot)
    {
        if (droppedObject.gameObject.GetComponent<DroppableObject>() != null)
        {
            if (GetAssetInAssetbar(ZoomZoneController.instance.GetOpenedZoomZoneId()))
            {
                GetAssetInAssetbar(ZoomZoneController.instance.GetOpenedZoomZoneId()).SetCompleteIndex(-1);
            }
            if (droppedObject.gameObject.GetComponent<DroppableObject>().amount <= -1)
            {
                return;
            }

            if (!Interfaces.SingleLevelController.isCurrentConditionNonFlow)
            {
                droppedObject.gameObject.GetComponent<DroppableObject>().amount--;
            }

            if (droppedObject.gameObject.GetComponent<DroppableObject>().amount <= 0)
            {
                RemoveAsset(GetAssetInAssetbar(droppedObject.gameObject).gameObject);
                // Clears the highlight instantly, without fading and without the auto-deselect
                // callback.
                Deselect(false, true);
            }
        }
    }

    public void Select(GameObject obj, bool deselectIfSelected)
    {
        // Slots with a positive completeIndex can't be selected.
        if (obj.GetComponent<InventoryObjectCollection>().completeIndex > 0)
        {
            return;
        }

        if (selected != null && selected == obj)
        {
            if (deselectIfSelected)
            {
                Deselect(true, false);
            }

            return;
        }

        selected = obj;
        // Parenting the highlight to the slot makes it scroll along with the slot.
        select.transform.parent = obj.transform;
        select.transform.position = obj.transform.position;
        select.FadeIn();
    }

    /// <summary>
    /// isAutoCall notifies SingleLevelController. fadeIn picks an animated fade-out over an instant
    /// alpha of 0.
    /// </summary>
    public void Deselect(bool fadeIn = true, bool isAutoCall = true)
    {
        if (isAutoCall)
        {
            SingleLevelController.instance.AutoDeselectInvoked();
        }

        if (fadeIn)
        {
            select.FadeOut();
        }
        else
        {
            select.SetImageAlpha(0);
        }

        // Moving the highlight off the slot means it no longer follows scrolling.
        select.transform.parent = ContentObj.transform.parent;
        selected = null;
        InventoryObjectReleased();
    }

    public void MoveToAssetbar(InteractableObject obj)
    {
        obj.GetComponent<CollectableObject>().MoveToAssetbar();
    }

    /// <summary>
    /// Finds the slot, either directly or by name. A crafting slot is just shown in place; other
    /// slots move to just after the last active child. After a short delay the bar scrolls to the
    /// slot, and the AssetRemove animation restarts from time 0.
    /// </summary>
    public void ActivateAssetInAssetBar(GameObject obj, bool craftingObj = false)
    {
        if (obj.GetComponent<InventoryObjectCollection>() != null)
        {
            assetInAssetBar = obj.GetComponent<InventoryObjectCollection>();
        }
        else //if object passed is not already an inventoryObject - will not work if object is not child of an inventoryObject
        {
            assetInAssetBar = GetAssetInAssetbar(obj).GetComponent<InventoryObjectCollection>();
        }

        if (craftingObj)
        {
            assetInAssetBar.gameObject.SetActive(true);
        }
        else
        {
            ActivateAssetAsLast(assetInAssetBar.gameObject);
        }
        // The delay lets layout place the newly active slot before its y is compared with the edge
        // markers.
        StartCoroutine(waitForAssetToActivate(assetInAssetBar));
        assetInAssetBar.GetComponent<Animator>().Play("AssetRemove", -1, 0f);

    }

    /// <summary>
    /// Adds 1 to the slot's amount, or 0 when the slot's name is one of the level's zoom zone
    /// names; then rebuilds the dividers.
    /// </summary>
    public void AddAsset(GameObject obj) //when a new object is added to the assetbar
    {
        if (obj.GetComponent<InventoryObjectCollection>())
        {
            assetInAssetBar = obj.GetComponent<InventoryObjectCollection>();
        }
        else
        {
            assetInAssetBar = GetAssetInAssetbar(obj).GetComponent<InventoryObjectCollection>();
        }

        if (assetInAssetBar != null)
        {
            assetInAssetBar.AddAmount(SingleLevelController.instance.level.zoomZoneNames.Contains((assetInAssetBar.interactableName)) ? 0 : 1);
        }

        FixDividers();
    }

    /// <summary>
    /// Hidden slots go to the end so the active ones stay first, which the divider sibling indices
    /// in FixDividers depend on.
    /// </summary>
    public void RemoveAsset(GameObject obj)
    {
        var asset = obj.GetComponent<InventoryObjectCollection>();
        asset.gameObject.SetActive(false);
        asset.transform.SetAsLastSibling();
        FixDividers();
    }

    /// <summary>
    /// Clears and refills the list, inactive slots included, and calls CheckParent on each slot as
    /// it is added.
    /// </summary>
    public void GetAssetsInAssetbarOnStart()
    {
        listOfAssets.Clear();
        foreach (var asset in GetComponentsInChildren<InventoryObjectCollection>(true))
        {
            listOfAssets.Add(asset);
            asset.CheckParent();
        }

        FixDividers();
    }

    /// <summary>
    /// Counts active children, dividers included; with contiguous active children this is the index
    /// just after the last one. For example, 2 slots and 1 divider give 3.
    /// </summary>
    private int getLastPositionInAssetbar()
    {
        var searchCount = 0;

        for (var i = 0; i < ContentObj.transform.childCount; i++)
        {
            if (ContentObj.transform.GetChild(i).gameObject.activeSelf)
            {
                searchCount++;
            }
        }

        return searchCount;
    }

    /// <summary>
    /// The sibling index is set while the slot is still inactive, so the count doesn't include the
    /// slot itself.
    /// </summary>
    private void ActivateAssetAsLast(GameObject obj)
    {
        obj.transform.SetSiblingIndex(getLastPositionInAssetbar());
        obj.gameObject.SetActive(true);
    }

    /// <summary>
    /// A nested slot reports its parent slot's position.
    /// </summary>
    public Vector3 GetPos(GameObject obj)
    {
        var assetObj = GetAssetInAssetbar(obj);
        if (assetObj.hasParent())
        {
            return returnPos(assetObj.GetParent().gameObject);
        }

        return returnPos(assetObj.gameObject);
    }

    /// <summary>
    /// Returns the sibling index (dividers included) of obj, either as a slot or as the parent of a
    /// slot. When obj is null or not found it returns 0, the same as the first child.
    /// </summary>
    public int GetAssetbarPositionID(GameObject obj = null)
    {
        for (var i = 0; i < listOfAssets.Count; i++)
        {
            if (obj != null)
            {
                if (listOfAssets[i].hasParent() && listOfAssets[i].GetParent().gameObject == obj)
                {
                    return listOfAssets[i].GetParent().transform.GetSiblingIndex();
                }

                if (listOfAssets[i].gameObject == obj)
                {
                    return listOfAssets[i].gameObject.transform.GetSiblingIndex();
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Both coroutines are stopped so two moves never push scrollBar in opposite directions.
    /// </summary>
    private void MoveUpToView(GameObject assetbarObj)
    {
        if (activeTopCoroutine != null)
        {
            StopCoroutine(activeTopCoroutine);
        }

        if (activeBottomCoroutine != null)
        {
            StopCoroutine(activeBottomCoroutine);
        }

        activeTopCoroutine = StartCoroutine(MoveUp(assetbarObj));
    }

    private void MoveDownToView(GameObject assetbarObj)
    {
        if (activeTopCoroutine != null)
        {
            StopCoroutine(activeTopCoroutine);
        }

        if (activeBottomCoroutine != null)
        {
            StopCoroutine(activeBottomCoroutine);
        }

        activeBottomCoroutine = StartCoroutine(MoveDown(assetbarObj));
    }

    /// <summary>
    /// Lowers the value by 0.05 each frame until the slot rises to bottomPosition.
    /// </summary>
    private IEnumerator MoveUp(GameObject assetbarObj)
    {
        while (assetbarObj.transform.position.y < bottomPosition.position.y)
        {
            scrollBar.value -= 0.05f;
            yield return null;
        }
    }

    /// <summary>
    /// Raises the value by 0.05 each frame until the slot drops to topPosition.
    /// </summary>
    private IEnumerator MoveDown(GameObject assetbarObj)
    {
        while (assetbarObj.transform.position.y > topPosition.position.y)
        {
            scrollBar.value += 0.05f;
            yield return null;
        }
    }

    public void ArrowUp()
    {
        var assetCount = getNumberOfActiveAssets();
        if (assetCount <= numberOfAssetsSeen)
        {
            return;
        }

        // One step equals one slot of overflow: with 5 active slots and 3 seen, each press moves
        // 0.5, clamped to 0..1.
        var unitPerPosition = 1f / (assetCount - numberOfAssetsSeen);
        var value = Mathf.Clamp(scrollBar.value + unitPerPosition, 0, 1f);
        StartCoroutine(LerpScroll(value, assetbarSpeed));
    }

    public void ArrowDown()
    {
        var assetCount = getNumberOfActiveAssets();
        if (assetCount <= numberOfAssetsSeen)
        {
            return;
        }

        var unitPerPosition = 1f / (assetCount - numberOfAssetsSeen);
        var value = Mathf.Clamp(scrollBar.value - unitPerPosition, 0, 1f);
        StartCoroutine(LerpScroll(value, assetbarSpeed));
    }

    /// <summary>
    /// Moves the value in a straight line from where it started to endValue over time seconds, then
    /// sets endValue exactly.
    /// </summary>
    private IEnumerator LerpScroll(float endValue, float time)
    {
        var elapsedTime = 0f;

        var startingScrollBarLerpValue = scrollBar.value;

        while (elapsedTime < time)
        {
            scrollBar.value = Mathf.Lerp(startingScrollBarLerpValue,
                endValue, (elapsedTime / time));
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        scrollBar.value = endValue;
    }
    
    private IEnumerator waitForAssetToActivate(InventoryObjectCollection assetObject)
    {
        yield return new WaitForSeconds(0.02f);
        MoveScrollBarToAsset(assetObject);
    }

    /// <summary>
    /// A slot below bottomPosition scrolls up into view and one above topPosition scrolls down; a
    /// slot between the markers doesn't move.
    /// </summary>
    public void MoveScrollBarToAsset(InventoryObjectCollection assetObject)
    {
        if(assetObject.transform.position.y < bottomPosition.position.y)
        {
            MoveUpToView(assetObject.gameObject);
        }
        else if(assetObject.transform.position.y > topPosition.position.y)
        {
            MoveDownToView(assetObject.gameObject);
        }
    }

    /// <summary>
    /// With isHint, an off-view slot starts scrolling and the nearer edge marker's position is
    /// returned in place of the slot's. Otherwise the slot's own position is returned.
    /// </summary>
    public Vector3 returnPos(GameObject assetbarObj, bool isHint = false)
    {
        if (isHint)
        {
            if (assetbarObj.transform.position.y > topPosition.position.y)
            {
                MoveDownToView(assetbarObj);
                return topPosition.position;
            }
     
            if (assetbarObj.transform.position.y < bottomPosition.position.y)
            {
                MoveUpToView(assetbarObj);
                return bottomPosition.position;
            }          
        }
        return new Vector3(assetbarObj.transform.position.x, assetbarObj.transform.position.y,
            assetbarObj.transform.position.z);
    }

    /// <summary>
    /// Matches on the interactableName of obj's InteractableCollection; returns the first hit, or
    /// null when none matches.
    /// </summary>
    public InventoryObjectCollection GetAssetInAssetbar(GameObject obj)
    {
        for (var i = 0; i < listOfAssets.Count; i++)
        {
            if (listOfAssets[i].interactableName.Equals(
                    obj.GetComponent<InteractableCollection>().interactableName))
            {
                return listOfAssets[i];
            }
        }

        return null;
    }

    public InventoryObjectCollection GetAssetInAssetbar(string interactableName)
    {
        for (var i = 0; i < listOfAssets.Count; i++)
        {
            if (listOfAssets[i].interactableName.Equals(interactableName))
            {
                return listOfAssets[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Searches every InteractableCollection under InteractionController, inactive ones included,
    /// and returns the first name match or null.
    /// </summary>
    public InteractableCollection GetAssetInInteractables(string interactableName)
    { 
        foreach (var collection in InteractionController.instance.transform.GetComponentsInChildren<InteractableCollection>(true))
        {
            if (collection.interactableName.Equals(interactableName))
            {
                return collection;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Same search, but the name is taken from obj's InventoryObjectCollection.
    /// </summary>
    public InteractableCollection GetAssetInInteractables(GameObject obj)
    {
        foreach (var collection in InteractionController.instance.transform.GetComponentsInChildren<InteractableCollection>(true))
        {
            if (collection.interactableName.Equals(obj.GetComponent<InventoryObjectCollection>().interactableName))
            {
                return collection;
            }
        }

        return null;
    }


    /// <summary>
    /// The zoom-zone close control is shown and hidden together with the black panel.
    /// </summary>
    public void FadeBlackPanel(bool fade)
    {
        closeZoomZone.SetActive(fade);
        if (fade)
        {
            fadePanel.FadeIn();
        }
        else
        {
            fadePanel.FadeOut();
        }
    }

    /// <summary>
    /// Counts slots that are active and not nested; dividers are never in the list, so they never
    /// count.
    /// </summary>
    private int getNumberOfActiveAssets()
    {
        var activeAssets = 0;
        for (var i = 0; i < listOfAssets.Count; i++)
        {
            if (listOfAssets[i].gameObject.activeSelf && !listOfAssets[i].hasParent())
            {
                activeAssets++;
            }
        }

        return activeAssets;
    }

    /// <summary>
    /// Called by Setup before the list is rebuilt.
    /// </summary>
    private void ResetAssetbar()
    {
        scrollBar.value = 1;
    }
}
