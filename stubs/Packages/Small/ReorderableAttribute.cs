// Stand-in for SubjectNerd.Utilities.ReorderableAttribute (Reorderable Inspector): a marker attribute.
namespace SubjectNerd.Utilities
{
    public class ReorderableAttribute : UnityEngine.PropertyAttribute { }
}
