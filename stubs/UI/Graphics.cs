// Stand-in for UnityEngine.UI graphics (Graphic, Image, Text, Mask, Outline): they keep the values set on them and draw nothing.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        [NonSerialized] TextGenerator m_Generator;
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public TextGenerator cachedTextGenerator => m_Generator ??= new TextGenerator();
        /// <summary>
        /// Only generationExtents is set here, whereas Unity also fills font, size, colour and
        /// alignment from the Text.
        /// </summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings { generationExtents = extents };
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class Outline : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }
}
