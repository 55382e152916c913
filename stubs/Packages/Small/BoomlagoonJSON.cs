// Stand-in for Boomlagoon.JSON: the game only imports the namespace, so it holds nothing but a marker type.
namespace Boomlagoon.JSON
{
    internal static class NamespaceMarker { }
}
