using UnityEngine;

public class BG_ZZTutorialHelper : MonoBehaviour
{
    //helper script for finding and setting up target objects in ZoomZone
    public static BG_ZZTutorialHelper instance;

    public ZoomZoneClickObject zoomZoneClickObject;
    public GameObject zzInteractableForTutorial;

    private void Awake()
    {
        instance = this;
    } //BG_ZZTutorialHelper.Awake()

    /// <summary>
    /// Forwards to zoomZoneClickObject.InteractableClicked(); that field must be assigned in the
    /// inspector.
    /// </summary>
    public void OpenZoomZone()
    {
        zoomZoneClickObject.InteractableClicked();
    }

}
