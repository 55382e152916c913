/*
 * Opens a named zoom zone at that zone's own position through ZoomZoneController, doing nothing
 * unless the controller exists and the zone is found.
 */
using UnityEngine;

public class BG_ZZCloseButton : MonoBehaviour
{
    public static BG_ZZCloseButton instance;

    private void Awake()
    {
        instance = this;
    } //BG_ZZCloseButton.Awake()

    public void OpenZoomZone(string zzName)
    {
        if(ZoomZoneController.instance && ZoomZoneController.instance.GetZoomZone(zzName) != null)
        {
            ZoomZoneController.instance.FindZoomZoneAndOpen(zzName, ZoomZoneController.instance.GetZoomZone(zzName).transform.position, false);
        }
    }
}
