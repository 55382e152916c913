/*
 * Lets a tentacle take back items that were collected but not yet used. StealItem loops forever:
 * with no item targeted it picks the first one whose collect task collection is finished and whose
 * use collection is not. Once one is targeted it waits ten seconds and, if the item is still
 * unused and more than a third of the level's starting time remains, disables that item's
 * inventory entry and sends the tentacle from Bg_Troubles toward it. If the tentacle has not been
 * stopped 1.5 seconds later, the item returns to its start place in the scene and its collect task
 * is reset; otherwise the inventory entry is re-enabled. ResetLevelTasks must run first so the
 * task references and start state are current.
 */
using System.Collections;
using UnityEngine;

public class Bg_Level_Tentacle : MonoBehaviour
{
    public static Bg_Level_Tentacle instance;

    [System.Serializable]
    public struct Item
    {
        public GameObject item;
        public Interfaces.Tasks.TaskCollection collectTaskCollection;
        public Interfaces.Tasks.TaskCollection useTaskCollection;
        public ParticleSystem itemParticle;
        public int orderInLayer;
        public Vector3 startPosition;
        public Vector3 startScale;
    }
    /// <summary>
    /// Each entry pairs a scene item with the task collections tracking its collection and use,
    /// plus the start position, scale and sorting order captured by ResetLevelTasks for restoring
    /// it after a steal.
    /// </summary>
    public Item[] items;
    /// <summary>
    /// -1 means no item is targeted; otherwise the index into items of the item being watched for
    /// stealing.
    /// </summary>
    public int itemIndex = -1;
    bool collected;

    Coroutine stealItem;

    RectTransform itemRectTransform;

    void OnEnable()
    {
        instance = this;
    }

    public void ResetLevelTasks()
    {
        for (int i = 0; i < items.Length; i++)
        {
            // Swaps each stored task collection for the one with the same name in the current
            // level's task list, so the finished flags read later are the level's live ones;
            // Array.Find yields null when no name matches.
            items[i].collectTaskCollection = System.Array.Find(LevelManager.instance.singleLevel.taskCollection, x => x.name.Equals(items[i].collectTaskCollection.name));
            items[i].useTaskCollection = System.Array.Find(LevelManager.instance.singleLevel.taskCollection, x => x.name.Equals(items[i].useTaskCollection.name));
            // Position, scale and sorting order are captured from the item as it is at reset time
            // and reused to put it back after a steal.
            items[i].startPosition = items[i].item.transform.position;
            items[i].startScale = items[i].item.transform.localScale;
            items[i].orderInLayer = items[i].item.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder;
        }
        itemIndex = -1;
        // Starts the steal loop fresh, stopping any earlier one first.
        MoveItemBack();
    }

    void OnDisable()
    {
        instance = null;
    }

    public void MoveItemBack()
    {
        if (stealItem != null) { StopCoroutine(stealItem); }
        stealItem = null;
        stealItem = StartCoroutine(StealItem());
    }
    public IEnumerator StealItem()
    {
        yield return null;
        while (true)
        {
                // Picks the lowest-index item that is collected but unused; if none qualifies the
                // loop waits a frame and checks again.
                if (itemIndex == -1)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (items[i].collectTaskCollection.isFinished == true && items[i].useTaskCollection.isFinished == false)
                        {
                            itemIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    // The wait means an item is never taken the moment it is collected, and gives
                    // the player ten seconds to use it.
                    yield return new WaitForSeconds(10f);
                    string itemName = "";
                    // Example: with a 120 s level limit, stealing happens only while more than
                    // about 40 s remain; below that, or once the item is used, the target is
                    // dropped.
                    if (items[itemIndex].useTaskCollection.isFinished == false && Bg_GameplayTimer.instance.currentTime > (Bg_GameplayTimer.instance.timerLvls[LevelOrder.instance.GetCurrentLevelIndex()].timerStartingValues * 0.333333f))
                    {
                        // Finds the inventory entry whose interactable name matches the item's;
                        // with several matches the last one wins. With no match, itemRectTransform
                        // keeps its previous value and itemName stays empty.
                        for (int i = 0; i < AssetBar.instance.ContentObj.transform.childCount; i++)
                        {
                            if (AssetBar.instance.ContentObj.transform.GetChild(i).GetComponent<Interfaces.Inventory.InventoryObjectCollection>() && AssetBar.instance.ContentObj.transform.GetChild(i).GetComponent<Interfaces.Inventory.InventoryObjectCollection>().interactableName == items[itemIndex].item.GetComponent<Interfaces.Interactable.InteractableCollection>().interactableName)
                            {
                            itemRectTransform = AssetBar.instance.ContentObj.transform.GetChild(i).GetComponent<RectTransform>();
                            itemName = AssetBar.instance.ContentObj.transform.GetChild(i).GetComponent<Interfaces.Inventory.InventoryObjectCollection>().interactableName;
                            }
                        }
                    // Input is force-released and the selection cleared so the player cannot be
                    // dragging or using the item while the tentacle reaches for it.
                    items[itemIndex].item.GetComponent<Collider2D>().enabled = false;
                    InputManager.instance.ForceRelease();
                    AssetBar.instance.Deselect(true);
                    // This lookup compares the scene object's name, not its interactable name, and
                    // disables only the first matching entry.
                    for (int i = 0; i < AssetBar.instance.ContentObj.transform.childCount; i++)
                    {
                        if (AssetBar.instance.ContentObj.transform.GetChild(i).gameObject.GetComponent<Interfaces.Inventory.InventoryObjectCollection>() && items[itemIndex].item.name.Equals(AssetBar.instance.ContentObj.transform.GetChild(i).gameObject.GetComponent<Interfaces.Inventory.InventoryObjectCollection>().interactableName))
                        {
                            AssetBar.instance.ContentObj.transform.GetChild(i).GetComponent<Interfaces.Inventory.DraggableInventoryObject>().isAcitve = false;
                            AssetBar.instance.ContentObj.transform.GetChild(i).GetComponent<Interfaces.Inventory.SelectableInventoryObject>().isAcitve = false;
                            break;
                        }
                    }
                        Bg_Troubles.instance.MoveTentacle(itemRectTransform);
                        // Gives Bg_Troubles 1.5 s in which tentacleStopped can be set to save the
                        // item.
                        yield return new WaitForSeconds(1.5f);
                        Debug.Log("Testiranje 1");
                        if (Bg_Troubles.instance.tentacleStopped == false)
                        {
                            Debug.Log("Testiranje 2");
                            AssetBar.instance.stealItemEffect.transform.position = itemRectTransform.position;
                            AssetBar.instance.stealItemEffect.Play();
                            items[itemIndex].itemParticle.Play();
                            // Restores the captured start position, scale and sorting, reparents
                            // the item under this object, shows child 0, hides child 1 and makes
                            // it collectable again.
                            items[itemIndex].item.transform.position = items[itemIndex].startPosition;
                            items[itemIndex].item.transform.localScale = items[itemIndex].startScale;
                            items[itemIndex].item.transform.GetChild(0).gameObject.SetActive(true);
                            items[itemIndex].item.transform.SetParent(gameObject.transform);
                            items[itemIndex].item.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                            items[itemIndex].item.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = items[itemIndex].orderInLayer;
                            items[itemIndex].item.transform.GetChild(1).gameObject.SetActive(false);
                            items[itemIndex].item.GetComponent<Collider2D>().enabled = true;
                            items[itemIndex].item.GetComponent<Interfaces.Interactable.CollectableObject>().isActive = true;
                            items[itemIndex].item.SetActive(true);
                            // The reaction key is tentacle_remove_ followed by the inventory name
                            // found above.
                            ReactionController.instance.InvokeReaction("tentacle_remove_" + itemName, ReactionObject.CompletionType.Normal);
                            // Resets the first task and its first condition and reopens the
                            // collection, so the item must be collected again before it can be
                            // targeted.
                            items[itemIndex].collectTaskCollection.tasks[0].isCompleted = false;
                            items[itemIndex].collectTaskCollection.tasks[0].conditions[0].completed = false;
                            items[itemIndex].collectTaskCollection.isActive = true;
                            items[itemIndex].collectTaskCollection.isFinished = false;
                            itemIndex = -1;
                        }
                        else
                        {
                            // The tentacle was stopped: the collider and inventory entry are
                            // re-enabled, and itemIndex stays set so the same item is tried again
                            // after another ten seconds.
                            items[itemIndex].item.GetComponent<Collider2D>().enabled = true;
                            for (int i = 0; i < AssetBar.instance.ContentObj.transform.childCount; i++)
                            {
                                if (AssetBar.instance.ContentObj.transform.GetChild(i).gameObject.GetComponent<Interfaces.Inventory.InventoryObjectCollection>() && items[itemIndex].item.name.Equals(AssetBar.instance.ContentObj.transform.GetChild(i).gameObject.GetComponent<Interfaces.Inventory.InventoryObjectCollection>().interactableName))
                                {
                                    AssetBar.instance.ContentObj.transform.GetChild(i).GetComponent<Interfaces.Inventory.DraggableInventoryObject>().isAcitve = true;
                                    AssetBar.instance.ContentObj.transform.GetChild(i).GetComponent<Interfaces.Inventory.SelectableInventoryObject>().isAcitve = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        itemIndex = -1;
                    }
                }
            yield return null;
        }
    }
}
