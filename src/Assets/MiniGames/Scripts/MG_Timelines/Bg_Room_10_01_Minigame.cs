/*
 * Runs a pair-matching drag puzzle: items are dragged into left and right slots, and each index
 * pairs m_slotLeft[i] with m_slotRight[i]. The puzzle is solved when every pair holds two items
 * whose GameObjects share a name. Pressed picks an item, and OnItemSelected removes it from any
 * slot and swaps which colliders are active. Holding moves it with the pointer, and Released drops
 * it into a slot or sends it back. Each drop runs IsLevelCompleted, which can also lock finished
 * pairs. HintItems finds the first unfinished pair and shows a drag from a suitable item to the
 * slot it lacks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class Bg_Room_10_01_Minigame : MiniGameInputController
{
    #region Fields
    /// <summary>
    /// Pressed, Holding and Released ignore input while this is false. A win clears it.
    /// </summary>
    public bool canPlay = false;
    public bool CanPlay
    {
        get
        {
            return canPlay;
        }
        set
        {
            canPlay = value;
        }
    }
    /// <summary>
    /// When set, matched pairs are locked so that their items cannot be picked up again.
    /// </summary>
    [SerializeField] private bool m_lockSlotOnCorrect;
    [Space]
    [SerializeField] private ItemSlot[] m_slotLeft;
    [SerializeField] private ItemSlot[] m_slotRight;
    [SerializeField] private Item[] m_items;
    [Space]
    [SerializeField] private int m_sortOrderDefault;
    [SerializeField] private int m_sortOrderOnPlaced;

    public BgEventSystem onPick, onDrop;

    /// <summary>
    /// The item being dragged, or null. Only one item can be dragged at a time.
    /// </summary>
    private Item m_selectedItem;

    private Camera _camera;
    private Camera MainCamera => _camera ?? (_camera = Camera.main);
    #endregion

    #region Hooks
    private void Start()
    {
        foreach (var item in m_items)
        {
            // Records each item's resting position, used by ReturnSelectedItem and when a slot's
            // item is displaced.
            item.startLocalPos = item.item.localPosition;
            item.SortingOrder(m_sortOrderDefault);
        }

        // Passing null sets the idle collider state: item colliders on and slot colliders off.
        OnItemSelected(null);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        // Clears any drag in progress, so the selection and collider states do not outlive the
        // disable.
        OnItemSelected(null);
    }
    #endregion

    public void HintItems()
    {
        // The hint is paid for before anything is checked, so it is spent even when no hint is
        // shown.
        HintManager.instance.MgSpendHint();

        int unmatchingIndex = -1;
        // After these removals the list holds only the items that are in no slot.
        List<Item> unusedItems = new List<Item>(m_items);
        for (int i = 0; i < m_slotLeft.Length; i++)
        {
            if (m_slotLeft[i].ItemInSlot != null) unusedItems.Remove(m_slotLeft[i].ItemInSlot);
            if (m_slotRight[i].ItemInSlot != null) unusedItems.Remove(m_slotRight[i].ItemInSlot);
        }

        // A pair with one side filled wins at once through the break. Otherwise the first pair
        // that is full but mismatched, or empty, is kept, whichever comes first.
        for (int i = 0; i < m_slotLeft.Length; i++)
        {
            if (m_slotLeft[i].ItemInSlot != null && m_slotRight[i].ItemInSlot != null)
            {
                if (!m_slotLeft[i].ItemInSlot.item.name.Equals(m_slotRight[i].ItemInSlot.item.name) && unmatchingIndex == -1)
                {
                    unmatchingIndex = i;
                }
            }
            else if (m_slotLeft[i].ItemInSlot != null || m_slotRight[i].ItemInSlot != null)
            {
                unmatchingIndex = i;
                break;
            }
            else
            {
                if (unmatchingIndex == -1) unmatchingIndex = i;
            }
        }

        if (unmatchingIndex == -1) return;

        ItemSlot hintItemSlot;
        Item hintItem;
        // For a full mismatched pair, the hint drags a match for the left item onto the right
        // slot, replacing the wrong one.
        if (m_slotLeft[unmatchingIndex].ItemInSlot != null && m_slotRight[unmatchingIndex].ItemInSlot != null)
        {
            hintItemSlot = m_slotRight[unmatchingIndex];
            hintItem = GetHintItem(m_slotLeft[unmatchingIndex].ItemInSlot, unusedItems);
        }
        else if (m_slotLeft[unmatchingIndex].ItemInSlot != null)
        {
            hintItemSlot = m_slotRight[unmatchingIndex];
            hintItem = GetHintItem(m_slotLeft[unmatchingIndex].ItemInSlot, unusedItems);
        }
        else if (m_slotRight[unmatchingIndex].ItemInSlot != null)
        {
            hintItemSlot = m_slotLeft[unmatchingIndex];
            hintItem = GetHintItem(m_slotRight[unmatchingIndex].ItemInSlot, unusedItems);
        }
        else
        {
            // An empty pair is seeded with the first unused item in the left slot.
            hintItemSlot = m_slotLeft[unmatchingIndex];
            hintItem = unusedItems[0];
        }

        // Nothing is shown when no item with a matching name could be found.
        if (hintItemSlot != null && hintItem != null)
        {
            HintHandController.instance.ShowDragHint(hintItem.item.gameObject, hintItemSlot.slot.gameObject);
        }
    }

    private Item GetHintItem(Item matchingItem, List<Item> unusedItems)
    {
        // Prefers a free item with the same name. Failing that, it takes a same-named item already
        // in another slot, trying the right slots before the left, and skipping matchingItem
        // itself.
        Item retItem = unusedItems.Find(x => x.item.name.Equals(matchingItem.item.name));

        if (retItem == null)
        {
            var temSlot = System.Array.Find(m_slotRight, x => x.ItemInSlot != null && x.ItemInSlot != matchingItem && x.ItemInSlot.item.name.Equals(matchingItem.item.name));
            if (temSlot == null)
                temSlot = System.Array.Find(m_slotLeft, x => x.ItemInSlot != null && x.ItemInSlot != matchingItem && x.ItemInSlot.item.name.Equals(matchingItem.item.name));

            if (temSlot != null) retItem = temSlot.ItemInSlot;
        }

        return retItem;
    }

    private void OnItemSelected(Item selectedItem)
    {
        bool isSelected = selectedItem != null;

        m_selectedItem = selectedItem;

        if (selectedItem != null)
        {
            onPick.InvokeEvents();
            var temSlot = System.Array.Find(m_slotLeft, x => x.ItemInSlot == selectedItem);
            if (temSlot == null) temSlot = System.Array.Find(m_slotRight, x => x.ItemInSlot == selectedItem);
            // Picking up an item empties its slot, so dropping it back later fills that slot
            // again.
            if (temSlot != null) temSlot.ItemInSlot = null;
        }

        foreach (var item in m_items)
        {
            if (item == selectedItem) item.SortingOrder(m_sortOrderDefault + 1);
            // While dragging, every item collider is off and slot colliders are on, so the release
            // raycast hits slots rather than items. Locked items stay disabled, which keeps them
            // from being picked.
            item.EnableCollider(!isSelected);
        }

        foreach (var slot in m_slotLeft)
        {
            slot.EnableCollider(isSelected);
        }

        foreach (var slot in m_slotRight)
        {
            slot.EnableCollider(isSelected);
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay) return;

        if (hitObject)
        {
            var item = System.Array.Find(m_items, x => x.item == hitObject.transform);
            if (item != null) OnItemSelected(item);
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);

        if (!canPlay) return;

        if (m_selectedItem == null) return;

        // Converts the screen position to world space but keeps the item's own z, so its depth
        // does not change while it is dragged.
        position = MainCamera.ScreenToWorldPoint(position);
        position.z = m_selectedItem.item.position.z;
        m_selectedItem.item.position = position;
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);

        if (!canPlay) return;

        if (m_selectedItem == null) return;

        if (releasedObject)
        {
            var slot = System.Array.Find(m_slotLeft, x => x.slot == releasedObject.transform);
            if (slot == null) slot = System.Array.Find(m_slotRight, x => x.slot == releasedObject.transform);

            if (slot != null)
            {
                onDrop.InvokeEvents();

                m_selectedItem.SortingOrder(m_sortOrderOnPlaced);

                // A slot holds one item. The item already there is sent back to its start position
                // and resting sorting order.
                if (slot.ItemInSlot != null)
                {
                    slot.ItemInSlot.item.localPosition = slot.ItemInSlot.startLocalPos;
                    slot.ItemInSlot.SortingOrder(m_sortOrderDefault);
                }

                slot.ItemInSlot = m_selectedItem;
                // Sets the world position, so the item snaps exactly onto the slot.
                slot.ItemInSlot.item.position = slot.slot.position;

                IsLevelCompleted();
            }
            else
            {
                ReturnSelectedItem();
            }
        }
        else
        {
            ReturnSelectedItem();
        }

        // Always ends the drag and restores the idle collider state, whatever the drop result.
        OnItemSelected(null);
    }

    private void ReturnSelectedItem()
    {
        if (m_selectedItem == null) return;

        m_selectedItem.item.localPosition = m_selectedItem.startLocalPos;
        m_selectedItem.SortingOrder(m_sortOrderDefault);
    }

    private void IsLevelCompleted()
    {
        bool isCompleted = true;
        for (int i = 0; i < m_slotLeft.Length; i++)
        {
            // A pair fails if either side is empty or the two item names differ. With locking on,
            // a failing pair is unlocked again, so a broken pair can be changed.
            if (m_slotLeft[i].ItemInSlot == null || m_slotRight[i].ItemInSlot == null || !m_slotLeft[i].ItemInSlot.item.name.Equals(m_slotRight[i].ItemInSlot.item.name))
            {
                isCompleted = false;
                if (m_lockSlotOnCorrect)
                {
                    m_slotLeft[i].IsLocked = false;
                    m_slotRight[i].IsLocked = false;
                    if (m_slotLeft[i].ItemInSlot != null) m_slotLeft[i].ItemInSlot.IsLocked = false;
                    if (m_slotRight[i].ItemInSlot != null) m_slotRight[i].ItemInSlot.IsLocked = false;
                }
            }
            else if (m_lockSlotOnCorrect)
            {
                // A matched pair locks both slots and both items, so their colliders stay off from
                // then on.
                m_slotLeft[i].IsLocked = true;
                m_slotRight[i].IsLocked = true;
                m_slotLeft[i].ItemInSlot.IsLocked = true;
                m_slotRight[i].ItemInSlot.IsLocked = true;
            }
        }

        if (isCompleted)
        {
            canPlay = false;
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    [System.Serializable]
    private class ItemSlot
    {
        public Transform slot;
        private Collider2D m_collider;
        public Item ItemInSlot { get; set; }
        public bool IsLocked { get; set; }
        public void EnableCollider(bool isEnabled)
        {
            // A locked slot ignores enable requests and keeps its current collider state.
            // Disabling is still applied.
            if (isEnabled && IsLocked) return;
            // The collider is fetched on first use and cached for later calls.
            if (m_collider == null) m_collider = slot.GetComponent<Collider2D>();
            m_collider.enabled = isEnabled;
        }
    }

    [System.Serializable]
    private class Item
    {
        public Transform item;
        public Vector3 startLocalPos;
        private SpriteRenderer m_renderer;
        private Collider2D m_collider;
        public bool IsLocked { get; set; }
        public void SortingOrder(int sortingOrder)
        {
            if (m_renderer == null) m_renderer = item.GetComponent<SpriteRenderer>();
            m_renderer.sortingOrder = sortingOrder;
        }

        public void EnableCollider(bool isEnabled)
        {
            // A locked item ignores enable requests. Its collider, already off from the drag that
            // placed it, stays off.
            if (IsLocked && isEnabled) return;
            if (m_collider == null) m_collider = item.GetComponent<Collider2D>();
            m_collider.enabled = isEnabled;
        }
    }
}
