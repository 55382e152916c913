// Stand-in for UnityEngine.UI selectables: Button and Toggle react to pointer clicks, ToggleGroup keeps one toggle on, Scrollbar drives ScrollRect content.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            // Walks every parent CanvasGroup, whereas Unity stops the walk at a group with
            // ignoreParentGroups set; that flag is not checked here.
            foreach (var g in GetComponentsInParent<CanvasGroup>())
                if (g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;
        ToggleGroup m_Group;

        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group = value; if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this); }
        }

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive()
                && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        void OnEnable()
        {
            if (m_Group != null && m_IsOn) m_Group.NotifyToggleOn(this);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }

        /// <summary>
        /// Members come from a scan of Toggle objects found in the scene. Unity keeps a registered
        /// list, and its NotifyToggleOn throws an ArgumentException for a toggle outside the group,
        /// a check this stub lacks.
        /// </summary>
        Toggle[] Members() => Array.FindAll(FindObjectsOfType<Toggle>(), t => t.group == this && t.IsActive());

        public bool AnyTogglesOn() => Array.Exists(Members(), t => t.isOn);

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in Members())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        public ScrollEvent onValueChanged = new ScrollEvent();
        float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                value = Math.Clamp(value, 0f, 1f);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>
    /// Content moves only when a linked scrollbar changes here. Unity's ScrollRect also writes
    /// content position back to the scrollbars and handles dragging, inertia and elasticity.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        Scrollbar m_HorizontalScrollbar, m_VerticalScrollbar;

        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set { Link(m_HorizontalScrollbar, false, false); m_HorizontalScrollbar = value; Link(value, false, isActiveAndEnabled); }
        }

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set { Link(m_VerticalScrollbar, true, false); m_VerticalScrollbar = value; Link(value, true, isActiveAndEnabled); }
        }

        void OnEnable() { Link(m_HorizontalScrollbar, false, true); Link(m_VerticalScrollbar, true, true); }
        void OnDisable() { Link(m_HorizontalScrollbar, false, false); Link(m_VerticalScrollbar, true, false); }

        void Link(Scrollbar bar, bool vert, bool on)
        {
            if (bar == null) return;
            UnityAction<float> set = vert ? SetVerticalNormalizedPosition : SetHorizontalNormalizedPosition;
            bar.onValueChanged.RemoveListener(set);
            if (on) bar.onValueChanged.AddListener(set);
        }

        void SetHorizontalNormalizedPosition(float value) => SetNormalizedPosition(value, false);
        void SetVerticalNormalizedPosition(float value) => SetNormalizedPosition(value, true);

        // As Unity: the content's min edge goes to viewMin - value * (contentSize - viewSize) along the axis.
        void SetNormalizedPosition(float value, bool vert)
        {
            var view = viewport != null ? viewport : transform as RectTransform;
            if (content == null || view == null) return;
            Rect v = view.rect, c = content.rect;
            Vector3 min = view.InverseTransformPoint(content.TransformPoint(new Vector3(c.xMin, c.yMin, 0f)));
            Vector3 max = view.InverseTransformPoint(content.TransformPoint(new Vector3(c.xMax, c.yMax, 0f)));
            float delta = vert
                ? v.yMin - value * ((max.y - min.y) - v.height) - min.y
                : v.xMin - value * ((max.x - min.x) - v.width) - min.x;
            if (Math.Abs(delta) <= 0.01f) return;
            Vector2 p = content.anchoredPosition;
            if (vert) p.y += delta; else p.x += delta;
            content.anchoredPosition = p;
        }
    }
}
