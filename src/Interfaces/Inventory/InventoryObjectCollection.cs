/*
 * Tracks one asset-bar entry and how many pieces it still needs before it is complete.
 * completeIndex counts down as pieces are added. When it reaches zero or below, the entry is
 * marked complete, its InventoryObject components are enabled if it has no parent, and
 * assetCrafted is raised when its crafting zone is the topmost open zoom zone. A child entry
 * forwards each added piece to its parent collection, and a parent with hasCounter shows a
 * "collected/max" text after a short delay. The entry registers with HintHandController while it
 * is enabled.
 */
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.UI;


namespace Interfaces.Inventory
{
    public class InventoryObjectCollection : MonoBehaviour
    {
        [ReadOnly] public string interactableName;
        [ReadOnly] public bool hasCounter;
        /// <summary>
        /// Pieces still missing; zero or below means complete. The default of 1 means a single add
        /// completes it.
        /// </summary>
        [ReadOnly] public int completeIndex = 1;
        /// <summary>
        /// Captured at first appearance as the counter's denominator.
        /// </summary>
        private int maxAmount = 1;
        [HideInInspector] public Text amountText;
        [HideInInspector] public GameObject mainCraftingObjectIndicator;
        [HideInInspector] public InventoryObject[] inventoryObjects;
        /// <summary>
        /// Set only by CheckParent when the transform's parent carries a collection; a null value
        /// marks a top-level entry.
        /// </summary>
        [HideInInspector] private InventoryObjectCollection assetParent;
        private bool complete;
        private bool appeared = false;

        private void OnEnable()
        {
            // Calling with amount 0 marks an entry complete if it already is, without changing the
            // count of an incomplete one.
            SetCompleteIndex();
            if (HintHandController.instance != null)
                HintHandController.instance.AddInventoryCollection(this);
        }

        private void Start()
        {
            if (HintHandController.instance != null)
            {
                // The Contains check stops a second registration when OnEnable has already added
                // this entry.
                if (!HintHandController.instance.inventoryCollections.Contains(this))
                {
                    HintHandController.instance.AddInventoryCollection(this);
                }
            }
        }

        private void SetMainCraftObjectDelay()
        {
            // The indicator shows only when this name is a crafting asset and pieces are still
            // missing.
            mainCraftingObjectIndicator.SetActive(ZoomZoneController.instance.CheckIfCraftingAsset(interactableName) && completeIndex > 0);
        }

        private void OnDisable()
        {
            if (HintHandController.instance != null)
                HintHandController.instance.RemoveInventoryCollection(this);
        }
        public bool isComplete()
        {
            return complete;
        }
        public bool hasParent()
        {
            // Uses Unity's object-to-bool conversion, which is false for null or destroyed
            // references.
            return assetParent;
        }
        public bool hasAppeared()
        {
            return appeared;
        }
        /// <summary>
        /// A negative amount consumes pieces. For example, completeIndex 3 with amount -1 gives 2.
        /// Once the index is zero or below, every call only re-applies completion and returns
        /// before the counter refresh.
        /// </summary>
        public void SetCompleteIndex(int amount = 0)
        {
            if (completeIndex <= 0)
            {
                SetAssetComplete();
                return;
            }
            else
            {
                completeIndex += amount;

                // when the crafting is complete
                if (completeIndex <= 0)
                {
                    SetAssetComplete();
                    //if the asset currently being crafted is canvas in zone, everything with a reaction attached should activate
                    if (ZoomZoneController.instance.isSomethingOpened() && ZoomZoneController.instance.zoomZones[ZoomZoneController.instance.zoomZones.Count - 1].zoomZoneId.Equals(interactableName) && ZoomZoneController.instance.zoomZones[ZoomZoneController.instance.zoomZones.Count - 1].craftingObject)
                    {
                        InteractableObjectEvents.instance.assetCrafted.Invoke(this);
                    }
                }
            }
            // The parent counter is refreshed only for names that have no zoom zone of their own.
            if (!ZoomZoneController.instance.GetZoomZone(interactableName))
            {
                isCountable();
            }
        }

        private void SetAssetComplete()
        {
            complete = true;
            // Child entries stay inactive even when complete, so their parent handles input for
            // them.
            if (!hasParent())
            {
                foreach (InventoryObject io in inventoryObjects)
                {
                    io.isAcitve = true;
                }
            }
        }

        public void CheckParent()
        {

            // Fills inventoryObjects and assetParent, so it must run before SetAssetComplete or
            // AddAmount use them; transform.parent must exist.
            inventoryObjects = GetComponents<InventoryObject>();
            if (transform.parent.GetComponent<InventoryObjectCollection>() != null)
            {
                assetParent = transform.parent.GetComponent<InventoryObjectCollection>();
                // Disables selection and dragging on a child, so only the parent entry reacts to
                // input.
                if (GetComponent<SelectableInventoryObject>() != null)
                    GetComponent<SelectableInventoryObject>().isAcitve = false;
                if (GetComponent<DraggableInventoryObject>() != null)
                    GetComponent<DraggableInventoryObject>().isAcitve = false;
            }
        }
        private void isCountable()
        {
            if (assetParent != null && assetParent.hasCounter)
                assetParent.InvokeSetTextWithDelay();
        }
        public void InvokeSetTextWithDelay()
        {
            // Invoke looks the method up by its string name, so renaming SetText breaks the
            // counter without a compile error.
            Invoke("SetText", 0.2f);
        }
        public void AddAmount(int index = 0)
        {
            // A child re-enables itself, passes one piece to its parent (the parent's count drops
            // by 1) and schedules the parent's counter text.
            if (hasParent()) //this asset has parent, so it should call parent asset for adjustments and then disable this one
            {
                gameObject.SetActive(true);
                assetParent.AddAmount(1);
                isCountable();
            }
            else
            {
                // The first add on a top-level entry plays the appear animation. Later adds replay
                // AddAmount.
                if (!appeared)
                {
                    gameObject.SetActive(true);
                    // For example, an entry needing 3 pieces records maxAmount 3, so the counter
                    // reads 0/3 at first.
                    maxAmount = completeIndex;
                    appeared = true;
                    //make counter invisible
                    foreach (Image counterImage in transform.GetChild(0).GetComponentsInChildren<Image>())
                    {
                        Color col = counterImage.color;
                        col.a = 0;
                        counterImage.color = col;
                    }
                    // normalizedTime 0 restarts the state from its beginning even if it is already
                    // playing.
                    GetComponent<Animator>().Play("AssetAppear", -1, 0f);

                    //if the asset is the one currently being crafted in a zone
                    SetMainCraftObjectDelay();
                }
                else
                {
                    GetComponent<Animator>().Play("AddAmount", -1, 0f);
                }
                SetCompleteIndex(-index);
            }
        }
        private void SetText()
        {
            // A count above maxAmount, for instance before the first appearance has set maxAmount,
            // hides the text instead of showing a negative number.
            if (maxAmount < completeIndex)
            {
                amountText.gameObject.SetActive(false);
                return;
            }
            // For example, maxAmount 3 with completeIndex 1 shows "2/3".
            amountText.text = (maxAmount - completeIndex).ToString() + "/" + maxAmount.ToString();
            amountText.gameObject.SetActive(true);
        }

        public InventoryObjectCollection GetParent()
        {
            return assetParent;
        }

        /// <summary>
        /// Called from Parent on Child, and child's ID is returned
        /// </summary>
        /// <returns>Child id</returns>
        public string GetInteractableName()
        {
            return GetComponent<InventoryObjectCollection>().interactableName;
        }

        /// <summary>
        /// Clears the asset bar's selection before this entry is removed from the bar.
        /// </summary>
        public void RemoveFromAssetbar()
        {
            AssetBar.instance.Deselect(true, true);
            AssetBar.instance.RemoveAsset(gameObject);
        }
    }
}
