// Stand-in for Camera.targetTexture (kept apart from Core/ because RenderTexture is in Modules/).
namespace UnityEngine
{
    public partial class Camera { public RenderTexture targetTexture { get; set; } }
}
