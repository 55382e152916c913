// Stand-in for Unity's renderers, sprites, materials, shaders, fonts, cursor, sprite atlases and URP camera data: they keep the values set on them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
    public enum CursorMode { Auto, ForceSoftware }

    public class Renderer : Component
    {
        static readonly List<string> layers = new List<string> { "Default" };
        string layerName = "Default";
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material { get; set; }
        public string sortingLayerName
        {
            get => layerName;
            set { layerName = value ?? ""; if (!layers.Contains(layerName)) layers.Add(layerName); }
        }
        public int sortingLayerID
        {
            // Unlike Unity, where this is the unique id of a layer defined in the project's
            // settings, the ID here is the name's index in a list that all renderers share and
            // that grows with each new name set.
            get => layers.IndexOf(layerName);
            set => layerName = value >= 0 && value < layers.Count ? layers[value] : "";
        }
    }

    public class SpriteRenderer : Renderer
    {
        Sprite spriteValue;
        public Color color { get; set; } = Color.white;
        public SpriteMaskInteraction maskInteraction { get; set; }
        public Vector2 size { get; set; }
        public Sprite sprite
        {
            get => spriteValue;
            set { spriteValue = value; if (value != null) size = value.rect.size / value.pixelsPerUnit; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader under any name, so a lookup never fails here, unlike Unity,
        /// which returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.props) props[p.Key] = p.Value; }

        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : default;
        public void SetTexture(string name, Texture value) => props[name] = value;
    }

    public class Font : Object { }

    public static class Cursor
    {
        /// <summary>
        /// Does nothing in this stub, while Unity replaces the cursor image with the texture at the
        /// given hotspot.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }

    public static class SpriteAtlasManager
    {
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;

        // Host/test: a sprite that uses a late-binding atlas asks for it by tag, as the engine does when the sprite loads.
        public static void RequestAtlas(string tag, Action<SpriteAtlas> callback) => atlasRequested?.Invoke(tag, callback);
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public int rendererIndex { get; private set; } = -1;
        public void SetRenderer(int index) => rendererIndex = index;
    }
}
