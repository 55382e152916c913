/*
 * While the pointer hovers over this toggle, shows a linked dialog object, but only if the toggle
 * is not interactable, and hides it whenever the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToggleSkin : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    [SerializeField] private GameObject dialog;

    private Toggle toggle;

    private void Start()
    {
        toggle = GetComponent<Toggle>();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        dialog.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!toggle.interactable)
        {
            dialog.SetActive(true);
        }
    }

    
}
