/*
 * Singleton controller for the inventory scroll list. It reveals hidden entries by name, locks
 * vertical scrolling while an item is being moved and remembers the selected entry.
 * StartMovingObject and DropObject are meant to be called as a pair.
 */
using UnityEngine;

using UnityEngine.UI;
using Interfaces;
using Interfaces.Inventory;

public class InventoryController : MonoBehaviour
{
    public static InventoryController instance;

    public static float dragThreshold = 1f;

    public ScrollRect inventoryScrollRect;

    InventoryObjectCollection currentlySelectedInventoryObject;

    private void Awake()
    {
        // Each Awake overwrites the static reference, so the last instance awakened is the one
        // used.
        instance = this;
    }

    public void AddToInventory(string interactableName)
    {

        Debug.Log("AddToInventory: " + interactableName);
        // Every child must carry an InventoryObjectCollection. All children with a matching name
        // are activated, not just the first.
        for (int i = 0; i < inventoryScrollRect.content.transform.childCount; i++)
        {
            if (inventoryScrollRect.content.transform.GetChild(i).GetComponent<InventoryObjectCollection>().interactableName == interactableName)
            {
                inventoryScrollRect.content.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }

    public void StartMovingObject()
    {
        inventoryScrollRect.vertical = false;
    }

    public void DropObject()
    {
        Debug.Log("DropObject");
        inventoryScrollRect.vertical = true;
    }

    public void InventoryObjectSelected(InventoryObjectCollection selectableInventoryObject)
    {
        Debug.Log("InventoryObjectSelected: " + selectableInventoryObject.gameObject.name);
        currentlySelectedInventoryObject = selectableInventoryObject;

    }

    public void InventoryObjectDeselected()
    {
        currentlySelectedInventoryObject = null;
    }

    public Vector3 GetNextFreePosition()
    {
        // Always returns the first child's position, so the content needs at least one child.
        return inventoryScrollRect.content.transform.GetChild(0).transform.position;
    }

}
