/*
 * Abstract base for asset-bar item behaviours that receive EventSystem pointer events. Each of the
 * three handlers ignores any non-left button, and any event that arrives while isAcitve is false.
 * Otherwise it calls the matching virtual Click, Press or Release for subclasses to override. An
 * InventoryObjectCollection is required on the same object, and subclasses read it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Interfaces.Inventory
{
    [RequireComponent(typeof(InventoryObjectCollection))]
    public abstract class InventoryObject : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Changed from outside: InventoryObjectCollection.CheckParent clears it on child items,
        /// and SetAssetComplete sets it on top-level items.
        /// </summary>
        public bool isAcitve = true; //can only enable when requirement is done

        public virtual void Click()
        {

        }

        public virtual void Press()
        {

        }

        public virtual void Release()
        {

        }


        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (!isAcitve)
                return;
            Click();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (!isAcitve)
                return;
            Press();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (!isAcitve)
                return;
            Release();
        }
    }
}
