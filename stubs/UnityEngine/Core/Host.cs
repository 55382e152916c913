// The host API of the stand-in engine (not a Unity type): the start and the tests run frames and give input through it.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        public static float frameTime = 1f / 60f;
        public static bool PointerOverUI { get; internal set; }
        static GameObject mouseTarget, hoverTarget, uiHoverTarget;

        public static void BeginScene() => Engine.loadingScene = true;
        public static void EndScene() => Engine.EndSceneLoad();

        public static void Frame() => Engine.Frame(frameTime);
        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - frameTime / 2f;
            do Frame(); while (Time.unscaledTime < end);
        }
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition()) { if (Time.unscaledTime >= end) return false; Frame(); }
            return true;
        }

        public static void SetMouse(float x, float y) => Input.mouse = new Vector3(x, y, 0f);
        public static void MouseDown(float x, float y, int button = 0)
        {
            SetMouse(x, y);
            Input.buttons[button] = true; Input.down[button] = true;
            Frame();
        }
        public static void MouseUp(float x, float y, int button = 0)
        {
            SetMouse(x, y);
            Input.buttons[button] = false; Input.up[button] = true;
            Frame();
        }
        public static void Click(float x, float y) { MouseDown(x, y); MouseUp(x, y); }
        public static void Drag(float x1, float y1, float x2, float y2, int steps = 12)
        {
            MouseDown(x1, y1);
            for (int i = 1; i <= steps; i++) { SetMouse(Mathf.Lerp(x1, x2, (float)i / steps), Mathf.Lerp(y1, y2, (float)i / steps)); Frame(); }
            MouseUp(x2, y2);
        }
        public static void Scroll(float delta) { Input.mouseScrollDelta = new Vector2(0f, delta); Frame(); }
        public static void Key(KeyCode key)
        {
            Input.keys.Add(key); Input.keysDown.Add(key);
            Frame();
            Input.keys.Remove(key); Input.keysUp.Add(key);
            Frame();
        }

        // The screen point of a world object's collider (or transform), through the main camera.
        public static Vector3 ScreenPointOf(GameObject go)
        {
            var col = go.GetComponentInChildren<Collider2D>();
            var world = col ? col.bounds.center : go.transform.position;
            return Camera.main.WorldToScreenPoint(world);
        }

        // Taps the active world object of that name at its collider's centre.
        public static bool Tap(string name)
        {
            var go = Engine.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy && g.GetComponentInChildren<Collider2D>());
            if (go == null) return false;
            var p = ScreenPointOf(go);
            Click(p.x, p.y);
            return true;
        }

        // Clicks the active UI element of that name: pointer down, up and click go to the nearest handler up its hierarchy.
        public static bool PressUI(string name)
        {
            var go = Engine.AllGameObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy);
            if (go == null) return false;
            PointerOverUI = true;
            try
            {
                foreach (var handler in new[] { "PointerDown", "PointerUp", "PointerClick" })
                    SendPointer(go, handler, Input.mousePosition);
            }
            finally { PointerOverUI = false; }
            Frame();
            return true;
        }

        // Taps the UI element of that name where it is on screen: the mouse is pressed and released there, as a finger does.
        public static bool TapUI(string name) => PointUI(name, null, null, 0);

        // Presses the UI element of that name where it is on screen, drags the held mouse to X2 Y2 and releases it there.
        public static bool DragUI(string name, float x2, float y2, int steps = 12) => PointUI(name, x2, y2, steps);

        static bool PointUI(string name, float? x2, float? y2, int steps)
        {
            var go = Engine.AllGameObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy);
            if (go == null) return false;
            var p = ScreenPointOf(go);
            Vector3 end = new Vector3(x2 ?? p.x, y2 ?? p.y, 0f);
            SetMouse(p.x, p.y);
            PointerOverUI = true;
            try { SendPointer(go, "PointerDown", p); MouseDown(p.x, p.y); }
            finally { PointerOverUI = false; }
            for (int i = 1; i <= steps; i++) { SetMouse(Mathf.Lerp(p.x, end.x, (float)i / steps), Mathf.Lerp(p.y, end.y, (float)i / steps)); Frame(); }
            PointerOverUI = x2 == null;
            try
            {
                SendPointer(go, "PointerUp", end);
                if (x2 == null) SendPointer(go, "PointerClick", end);
                MouseUp(end.x, end.y);
            }
            finally { PointerOverUI = false; }
            return true;
        }

        // Moves the pointer onto the active UI element of that name: pointer exit to the element it leaves, pointer enter to it.
        public static bool HoverUI(string name)
        {
            var go = name == null ? null : Engine.AllGameObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy);
            if (uiHoverTarget) SendPointer(uiHoverTarget, "PointerExit", Input.mousePosition);
            uiHoverTarget = go;
            if (go) SendPointer(go, "PointerEnter", Input.mousePosition);
            Frame();
            return go != null;
        }

        static void SendPointer(GameObject go, string handler, Vector3 position)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                bool handled = false;
                foreach (var c in t.gameObject.GetComponents<Component>())
                {
                    var iface = c.GetType().GetInterfaces().FirstOrDefault(i => i.Name == "I" + handler + "Handler");
                    if (iface == null || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                    var method = iface.GetMethod("On" + handler);
                    var data = Activator.CreateInstance(method.GetParameters()[0].ParameterType, new object[] { null });
                    data.GetType().GetProperty("position")?.SetValue(data, (Vector2)position);
                    method.Invoke(c, new[] { data });
                    handled = true;
                }
                if (handled) return;
            }
        }

        internal static void MouseMessages()
        {
            var cam = Camera.main;
            if (cam == null) return;
            var hit = Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            var over = hit ? hit.collider.gameObject : null;
            if (over != hoverTarget)
            {
                if (hoverTarget) hoverTarget.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
                hoverTarget = over;
                if (over) over.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
            }
            if (Input.GetMouseButtonDown(0) && over)
            {
                mouseTarget = over;
                over.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            }
            else if (Input.GetMouseButton(0) && mouseTarget) mouseTarget.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
            if (Input.GetMouseButtonUp(0) && mouseTarget)
            {
                mouseTarget.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                if (over == mouseTarget) over.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
                mouseTarget = null;
            }
        }

        // Turns an object built in code into a prefab asset: out of the scene (no messages, not found by Find), active, ready
        // for Instantiate or the Addressables catalog. Build it inactive so that none of its components wakes first.
        public static GameObject MakePrefab(GameObject go)
        {
            go.isAsset = true;
            go.selfActive = true;
            return go;
        }

        // Empties the world and resets time and input (tests start each case from here).
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            mouseTarget = hoverTarget = uiHoverTarget = null;
            PointerOverUI = false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => "Main";
        public int buildIndex => 0;
        public bool isLoaded => true;
        public bool IsValid() => true;
        public GameObject[] GetRootGameObjects() => Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null).Select(t => t.gameObject).ToArray();
    }
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager
    {
        public static int sceneCount => 1;
        public static Scene GetActiveScene() => new Scene();
        public static event Action<Scene, LoadSceneMode> sceneLoaded { add { } remove { } }
    }
}
