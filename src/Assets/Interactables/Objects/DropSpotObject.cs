/*
 * Makes this object a trigger-area drop target. Clicking it while an asset bar item is selected
 * raises the shared dropped-on event, and it can fire named enter and exit callbacks for matching
 * interactables. The conflict flag is raised only when the level controller accepts the drop.
 */
using System.Collections.Generic;
using UnityEngine;
using Interfaces;
using UnityEngine.Events;
using Interfaces.Interactable;

[RequireComponent(typeof(BoxCollider2D))]
public class DropSpotObject : ClickableObject
{
    public bool dropspotAndClickableConflict { get; set; }

    public List<TriggerEvents> triggerEvents = new List<TriggerEvents>();

    public bool useEnterExitEvents;

    /// <summary>
    /// Fires the enter or exit event of every entry whose name matches exactly, so duplicate
    /// entries each fire. Nothing happens while useEnterExitEvents is false.
    /// </summary>
    public void CheckTrigger(string interactableName, bool enter = true)
    {
        if (useEnterExitEvents)
        {
            for (int i = 0; i < triggerEvents.Count; i++)
            {
                if (triggerEvents[i].interactableName.Equals(interactableName))
                {
                    if (enter)
                    {
                        triggerEvents[i].onTriggerEnter.Invoke();
                    }
                    else
                    {
                        triggerEvents[i].onTriggerExit.Invoke();
                    }
                }

            }
        }
    }

    /// <summary>
    /// Both collider kinds are made triggers, so overlaps are reported without physically blocking
    /// other objects.
    /// </summary>
    void Start()
    {
        if (GetComponent<BoxCollider2D>())
        {
            GetComponent<BoxCollider2D>().isTrigger = true;
        }
        if (GetComponent<PolygonCollider2D>())
        {
            GetComponent<PolygonCollider2D>().isTrigger = true;
        }
    }

    public override void InteractableClicked()
    {

        //ako je selektovan 
        if ( AssetBar.instance && AssetBar.instance.selected && AssetBar.instance.GetAssetInInteractables(AssetBar.instance.selected))
        {

            // This method only sets the flag to true and never resets it, so it stays true after
            // one accepted drop.
            if(SingleLevelController.instance.IsDropGood(AssetBar.instance.selected.GetComponent<InteractableObject>(), this))
            {
                dropspotAndClickableConflict = true;
            }


            // The event fires whether or not the drop was judged good. It passes the asset found
            // by the interactables lookup, not the selected bar item itself.
            InteractableObjectEvents.instance.interactableDroppedOn.Invoke(AssetBar.instance.GetAssetInInteractables(AssetBar.instance.selected).GetComponent<InteractableObject>(), this);
        }
       
    }
}

[System.Serializable]
public class TriggerEvents
{
    public string interactableName;
    public UnityEvent onTriggerEnter;
    public UnityEvent onTriggerExit;
}
