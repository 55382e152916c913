// Stand-in for UnityEngine.TextGenerator (used by UI Text): no font metrics, so a line is what lies between newlines.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public Vector2 generationExtents;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public class TextGenerator
    {
        readonly List<UILineInfo> m_Lines = new List<UILineInfo>();
        public IList<UILineInfo> lines => m_Lines;

        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_Lines.Clear();
            m_Lines.Add(new UILineInfo());
            str ??= "";
            for (int i = 0; i < str.Length; i++)
                if (str[i] == '\n') m_Lines.Add(new UILineInfo { startCharIdx = i + 1 });
            return true;
        }
    }
}
