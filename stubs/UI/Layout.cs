// Stand-in for UnityEngine.UI layout groups and UnityEngine.RectOffset: they keep their settings; the vertical group
// stacks its active children from the top at the end of each frame, as the canvas rebuild does. Sizes are not driven.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        void LateUpdate()
        {
            float y = ((RectTransform)transform).rect.yMax - padding.top;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (!(transform.GetChild(i) is RectTransform child) || !child.gameObject.activeSelf) continue;
                float height = child.rect.height;
                child.anchoredPosition = new Vector2(child.anchoredPosition.x, y - height * (1f - child.pivot.y));
                y -= height + spacing;
            }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }
}
