/*
 * On enable, fires another object's ClickEventObject click handler as if clicked.
 */
using Interfaces.Interactable;
using UnityEngine;

public class BGSimulateClick : MonoBehaviour
{
    public GameObject fakeClickObject;
    private void OnEnable()
    {
        fakeClickObject.gameObject.GetComponent<ClickEventObject>().InteractableClicked();
    }
}
