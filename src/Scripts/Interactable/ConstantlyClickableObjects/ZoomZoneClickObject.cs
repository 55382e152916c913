using Interfaces.Interactable;
using Interfaces.Inventory;

// A clickable object (in the room, in a zoom zone or in the asset bar) that opens the zoom zone zoomZoneId;
// as a ClickEventObject it can also be clicked by a script (BG_Open_ZZ).
public class ZoomZoneClickObject : ClickEventObject
{
    public string zoomZoneId;

    public override void InteractableClicked()
    {
        ZoomZoneController.instance.FindZoomZoneAndOpen(zoomZoneId, transform.position, GetComponent<InventoryObject>() != null);
        base.InteractableClicked();
    }
}
