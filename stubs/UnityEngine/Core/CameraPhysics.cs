// Stand-in for UnityEngine.Camera (orthographic screen/world mapping) and Physics2D (colliders, point raycasts, trigger and collision messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public partial class Camera : Behaviour
    {
        /// <summary>
        /// Unity returns the first enabled camera tagged MainCamera; this stub does not check
        /// enabled.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        /// <summary>
        /// Unity's Camera.current is the camera now rendering and null otherwise; here it is always
        /// main.
        /// </summary>
        public static Camera current => main;
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        /// <summary>
        /// The setter ignores its value, unlike Unity, where a set aspect overrides the screen
        /// ratio.
        /// </summary>
        public float aspect { get => (float)Screen.width / Screen.height; set { } }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        /// <summary>
        /// Always maps as an orthographic camera, ignoring orthographic, fieldOfView, rect and the
        /// camera's rotation; Unity's perspective cameras use p.z as a distance along the view.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * w, c.y + (p.y / Screen.height - 0.5f) * 2f * h, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(((p.x - c.x) / (2f * w) + 0.5f) * Screen.width, ((p.y - c.y) / (2f * h) + 0.5f) * Screen.height, p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(p), transform.forward);
        public void Render() { }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct Ray2D
    {
        public Vector2 origin, direction;
        public Ray2D(Vector2 origin, Vector2 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector2 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody2D rigidbody => collider ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public float angularVelocity { get; set; }
        public Vector2 velocity { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.eulerAngles = new Vector3(0, 0, value); }
        public void MovePosition(Vector2 p) => position = p;
        public void MoveRotation(float angle) => rotation = angle;
        /// <summary>
        /// Adds force/mass to velocity at once, like Unity's ForceMode2D.Impulse, while Unity's
        /// default Force mode scales by the time step.
        /// </summary>
        public void AddForce(Vector2 force) => velocity += force / mass;
        public void Sleep() { }
        public void WakeUp() { }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public bool usedByEffector { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal abstract bool ContainsLocal(Vector2 local);
        internal abstract Rect LocalRect { get; }
        // A collider scaled to nothing on an axis covers nothing.
        public bool OverlapPoint(Vector2 point) => transform.lossyScale.x != 0 && transform.lossyScale.y != 0 && ContainsLocal((Vector2)transform.InverseTransformPoint(point) - offset);
        public Bounds bounds
        {
            get
            {
                var r = LocalRect;
                var a = transform.TransformPoint(new Vector3(r.xMin + offset.x, r.yMin + offset.y));
                var b = transform.TransformPoint(new Vector3(r.xMax + offset.x, r.yMax + offset.y));
                var c = transform.TransformPoint(new Vector3(r.xMin + offset.x, r.yMax + offset.y));
                var d = transform.TransformPoint(new Vector3(r.xMax + offset.x, r.yMin + offset.y));
                var min = Vector3.Min(Vector3.Min(a, b), Vector3.Min(c, d));
                var max = Vector3.Max(Vector3.Max(a, b), Vector3.Max(c, d));
                var bb = new Bounds((min + max) / 2f, max - min);
                return bb;
            }
        }
        /// <summary>
        /// Unity answers from the contacts of the last physics step; this tests the current shapes
        /// through Physics2D.Overlaps.
        /// </summary>
        public bool IsTouching(Collider2D other) => Physics2D.Overlaps(this, other);
        public Vector2 ClosestPoint(Vector2 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }
        public bool autoTiling { get; set; }
        internal override Rect LocalRect => new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y);
        internal override bool ContainsLocal(Vector2 p) => Mathf.Abs(p.x) <= size.x / 2f && Mathf.Abs(p.y) <= size.y / 2f;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Rect LocalRect => new Rect(-radius, -radius, 2 * radius, 2 * radius);
        internal override bool ContainsLocal(Vector2 p) => p.sqrMagnitude <= radius * radius;
    }

    /// <summary>
    /// A plain box of the given size here; Unity's capsule has rounded ends.
    /// </summary>
    public class CapsuleCollider2D : BoxCollider2D { }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        public int pathCount { get; set; } = 1;
        /// <summary>
        /// The index is ignored and pathCount is not used: every path is the single points array,
        /// unlike Unity's separate paths.
        /// </summary>
        public Vector2[] GetPath(int index) => points;
        public void SetPath(int index, Vector2[] path) => points = path;
        internal override Rect LocalRect
        {
            get
            {
                if (points.Length == 0) return new Rect();
                float x0 = points.Min(p => p.x), y0 = points.Min(p => p.y);
                return new Rect(x0, y0, points.Max(p => p.x) - x0, points.Max(p => p.y) - y0);
            }
        }
        internal override bool ContainsLocal(Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                if ((points[i].y > p.y) != (points[j].y > p.y) &&
                    p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                    inside = !inside;
            return inside;
        }
    }

    /// <summary>
    /// Filled as a closed polygon here, while Unity's edge collider is an open line with no inside.
    /// </summary>
    public class EdgeCollider2D : PolygonCollider2D { }

    public struct ContactFilter2D { public bool useTriggers; public LayerMask layerMask; public bool useLayerMask; }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> Active(int layerMask) =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && HasShape(c) && ((1 << c.gameObject.layer) & layerMask) != 0 && (queriesHitTriggers || !c.isTrigger));

        // A collider scaled to zero has no shape in the physics world: nothing hits or touches it.
        static bool HasShape(Collider2D c) { var s = c.transform.lossyScale; return s.x != 0 && s.y != 0; }

        // Colliders under a point, the nearest to the camera (smallest z) first.
        static IEnumerable<Collider2D> At(Vector2 p, int layerMask) =>
            Active(layerMask).Where(c => c.OverlapPoint(p)).OrderBy(c => c.transform.position.z);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
            => RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction, Mathf.Infinity, DefaultRaycastLayers);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            var seen = new HashSet<Collider2D>();
            // Unity casts exactly; here up to 2001 points are sampled over at most 1000 units, so
            // point is a sample, not the surface, normal stays zero and queriesStartInColliders is
            // ignored, e.g. distance 10 samples every 0.005 units.
            float reach = direction == Vector2.zero ? 0f : Mathf.Min(distance, 1000f);
            int steps = reach == 0f ? 0 : 2000;
            var dir = direction.normalized;
            for (int i = 0; i <= steps; i++)
            {
                float d = steps == 0 ? 0f : reach * i / steps;
                var p = origin + dir * d;
                foreach (var c in At(p, layerMask))
                    if (seen.Add(c)) hits.Add(new RaycastHit2D { collider = c, point = p, distance = d, fraction = reach == 0 ? 0 : d / reach });
            }
            return hits.ToArray();
        }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => At(point, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) => At(point, layerMask).ToArray();
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
            => Active(layerMask).FirstOrDefault(c => c.OverlapPoint(point) || (c.bounds.ClosestPoint(point) - (Vector3)point).magnitude <= radius);

        /// <summary>
        /// Unity compares exact shapes; here two colliders overlap when their bounds meet and
        /// either the middle of the shared box lies in both or one's bounds centre lies in the
        /// other.
        /// </summary>
        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            var ba = a.bounds; var bb = b.bounds;
            if (!(ba.min.x <= bb.max.x && ba.max.x >= bb.min.x && ba.min.y <= bb.max.y && ba.max.y >= bb.min.y)) return false;
            var center = (Vector2)((Vector3.Max(ba.min, bb.min) + Vector3.Min(ba.max, bb.max)) / 2f);
            return a.OverlapPoint(center) && b.OverlapPoint(center) || a.OverlapPoint(b.bounds.center) || b.OverlapPoint(a.bounds.center);
        }

        // Sends OnTrigger*2D / OnCollision*2D where two enabled colliders overlap and one of them has a Rigidbody2D.
        internal static void Step()
        {
            var all = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && HasShape(c)).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    var a = all[i]; var b = all[j];
                    // Unity also ignores pairs of colliders attached to one Rigidbody2D; here only
                    // pairs on one GameObject are skipped.
                    if (a.gameObject == b.gameObject) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (Overlaps(a, b)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var pair in now) Send(pair, contacts.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in contacts.ToArray()) if (!now.Contains(pair)) Send(pair, "Exit");
            contacts.Clear();
            contacts.UnionWith(now);
        }

        // As Unity does by default (callbacksOnDisable): a collider disabled, deactivated or destroyed ends its contacts at once.
        internal static void EndContacts(Collider2D c)
        {
            foreach (var pair in contacts.Where(p => p.Item1 == c || p.Item2 == c).ToArray())
            {
                contacts.Remove(pair);
                Send(pair, "Exit");
            }
        }

        static void Send((Collider2D a, Collider2D b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            {
                if (!self || !self.gameObject.activeInHierarchy) continue;
                if (trigger) self.gameObject.SendMessage("OnTrigger" + phase + "2D", other, SendMessageOptions.DontRequireReceiver);
                else self.gameObject.SendMessage("OnCollision" + phase + "2D", new Collision2D { collider = other, otherCollider = self }, SendMessageOptions.DontRequireReceiver);
            }
        }
        internal static void Reset() => contacts.Clear();
    }
}
