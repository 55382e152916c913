/*
 * Lets the background collider act as a pan surface and miss-click target. On start the camera is
 * fitted to the collider's bounds. A drag hands movement to the input manager. A release stops
 * camera movement and counts a miss click. A press starts an inventory drag when the selected
 * asset bar item is draggable.
 */
using UnityEngine;
using Interfaces.Interactable;
using SELDELOR.Achievements;

[RequireComponent(typeof(BoxCollider2D))]
public class Background : InteractableObject
{
    private void Start()
    {
        CameraMoveController.instance.SetupCameraForBackground(GetComponent<BoxCollider2D>());
    }

    public override void MouseDrag(Vector3 mousePosition)
    {
        InputManager.instance.MoveWithInput();
    }

    /// <summary>
    /// isClick is not read, so a release that ends a drag also adds a miss click and progress on
    /// both achievements.
    /// </summary>
    public override void MouseUp(Vector3 mousePosition, bool isClick)
    {
        Debug.Log("Background - MouseUp");
        CameraMoveController.instance.StopMove();
        Bg_FinishLevelEvents.instance.missClick++;
        AchievementsManager.Instance.CompleteActions(AchievementsManager.AchievementType.TriggerMissclickAnimation, 1);
        AchievementsManager.Instance.CompleteActions(AchievementsManager.AchievementType.ClickAnywhere, 1);
    }

    public override void MouseDown(Vector3 mousePosition)
    {
        // The drag event is passed the selected object's InventoryObjectCollection component.
        if (AssetBar.instance.selected != null && AssetBar.instance.selected.GetComponent<Interfaces.Inventory.DraggableInventoryObject>() != null)
        {
            InteractableObjectEvents.instance.inventoryDragStarted.Invoke(AssetBar.instance.selected.GetComponent<Interfaces.Inventory.InventoryObjectCollection>());
        }
    }

}
