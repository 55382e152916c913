/*
 * Fires clickObject's click interaction every time this object is enabled.
 */
using Interfaces.Interactable;
using UnityEngine;

public class BG_Open_ZZ : MonoBehaviour
{
    public ClickEventObject clickObject;

    private void OnEnable()
    {
        clickObject.InteractableClicked();
    }
}
