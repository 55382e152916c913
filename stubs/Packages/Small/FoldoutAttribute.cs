// Stand-in for EditorAttributes.FoldoutAttribute: a marker attribute keeping its group name.
namespace EditorAttributes
{
    public class FoldoutAttribute : UnityEngine.PropertyAttribute
    {
        public readonly string name;
        public FoldoutAttribute(string name) { this.name = name; }
    }
}
