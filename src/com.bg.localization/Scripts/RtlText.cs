/*
 * UI Text whose getter returns the stored text split into the lines Unity would lay out at the
 * current rect size, then passed through UPersianUtils.RtlFix. The setter and BaseText store and
 * return the raw text unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UPersian.Utils;

namespace UPersian.Components
{
    [AddComponentMenu("UI/RtlText")]
    public class RtlText : Text
    {
        protected char LineEnding = '\n';
        public string BaseText
        {
            get { return base.text; }
        }

        override public string text
        {
            get
            {
                var baseText = base.text; // string to RTL fix
                // FINDING LINES
                // https://forum.unity.com/threads/unity-ui-text-how-to-get-a-number-of-rows-and-to-split-this-text-into-rows.490241/
                cachedTextGenerator.Populate(baseText, GetGenerationSettings(rectTransform.rect.size));
                // The getter returns null if the generator's lines are not a List<UILineInfo>.
                var lines = cachedTextGenerator.lines as List<UILineInfo>;
                if (lines == null)
                    return null;
                
                var res = "";
                for (var i = 0; i < lines.Count; i++)
                {
                    if (i < lines.Count - 1)
                    {
                        var start = lines[i].startCharIdx;
                        var count = lines[i + 1].startCharIdx - lines[i].startCharIdx;
                        res += baseText.Substring(start, count);
                        // Each line is cut from the start of one laid-out line to the start of the
                        // next, and a newline is added where a wrap left none. Example: "abc def"
                        // wrapped as "abc " and "def" becomes "abc \ndef" before RtlFix.
                        if (res.Length > 0 && res[res.Length-1]!='\n' && res[res.Length-1]!='\r')
                            res += LineEnding; // Write back line ending eaten by Unity Text component on line break
                    }
                    else
                        res += baseText.Substring(lines[i].startCharIdx);
                }

                return UPersianUtils.RtlFix(res);
            }
            set { base.text = value; }
        }
    }
}
