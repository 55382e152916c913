// Stand-in for UPersian.Utils.UPersianUtils: lines holding right-to-left letters are reversed into visual order; no letter shaping.
namespace UPersian.Utils
{
    public static class UPersianUtils
    {
        public static string RtlFix(string str)
        {
            if (string.IsNullOrEmpty(str)) return str;
            var lines = str.Split('\n');
            for (int l = 0; l < lines.Length; l++)
            {
                bool rtl = false;
                foreach (char c in lines[l]) rtl |= (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFEFC');
                if (!rtl) continue;
                var a = lines[l].ToCharArray();
                System.Array.Reverse(a);
                lines[l] = new string(a);
            }
            return string.Join("\n", lines);
        }
    }
}
