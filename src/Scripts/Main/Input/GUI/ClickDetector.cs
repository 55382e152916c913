/*
 * Implements pointer and drag handler interfaces with empty bodies. The EventSystem sends each
 * such event to the nearest object in the hierarchy that handles it, so this object becomes the
 * receiver and parent handlers of those events get nothing.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class ClickDetector : UnityEngine.MonoBehaviour , IPointerDownHandler, IPointerClickHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler, IBeginDragHandler, IDragHandler, IEndDragHandler 
{
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        
    }

    public void OnDrag(PointerEventData eventData)
    {
        
    }

    public void OnEndDrag(PointerEventData eventData)
    {
       
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        
    }

    public void OnPointerExit(PointerEventData eventData)
    {
       
    }

    public void OnPointerUp(PointerEventData eventData)
    {
       
    }
}
