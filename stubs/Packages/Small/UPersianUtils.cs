// Stand-in for UPersian.Utils.UPersianUtils: lines holding right-to-left letters are reversed into visual order, as ArabicFixer does; no letter shaping.
namespace UPersian.Utils
{
    public static class UPersianUtils
    {
        public static string RtlFix(string str) => ArabicSupport.ArabicFixer.Fix(str);
    }
}
