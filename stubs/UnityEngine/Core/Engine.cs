// Stand-in for Unity's player loop: lifecycle messages by name, Start, Update, coroutines, Invoke, destruction at frame end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<Component> sceneLoading = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loadingScene;
        internal static int suspend;
        static float fixedAccumulator;

        class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; }

        internal static IEnumerable<GameObject> AllGameObjects() => gameObjects.Where(g => !g.destroyed && !g.IsAsset).ToArray();
        internal static int RootIndex(Transform t) => gameObjects.Where(g => g.transform.parent == null).Select(g => g.transform).ToList().IndexOf(t);
        internal static void Register(GameObject go) => gameObjects.Add(go);

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }

        internal static bool Message(Object target, string name, object arg = null)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                var result = m.Invoke(target, args);
                if (result is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return true;
        }

        static bool IsEnabled(Component c) => !(c is Behaviour b) || b.enabled;

        internal static void ComponentAdded(Component c)
        {
            components.Add(c);
            if (loadingScene || suspend > 0) { sceneLoading.Add(c); return; }
            if (c.gameObject.activeInHierarchy && !c.gameObject.IsAsset) Activate(c);
        }

        static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Message(c, "Awake"); }
            if (!c.destroyed && IsEnabled(c) && !c.enabledCalled && c.gameObject.activeInHierarchy) Enable(c);
        }

        static void Enable(Component c)
        {
            c.enabledCalled = true;
            if (!c.started && !pendingStart.Contains(c)) pendingStart.Add(c);
            Message(c, "OnEnable");
        }

        static void Disable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Message(c, "OnDisable");
            if (c is Collider2D collider) Physics2D.EndContacts(collider);
        }

        internal static void EndSceneLoad()
        {
            UseMainThreadContext();
            loadingScene = false;
            var list = sceneLoading.ToList();
            sceneLoading.Clear();
            list.RemoveAll(c => c.destroyed || c.gameObject.IsAsset);
            // Here every Awake in the batch runs before any OnEnable; Unity calls each component's
            // OnEnable right after its own Awake, so one object's OnEnable can come before
            // another's Awake.
            foreach (var c in list) if (!c.destroyed && c.gameObject.activeInHierarchy && !c.awoken) { c.awoken = true; Message(c, "Awake"); }
            foreach (var c in list) if (!c.destroyed && c.gameObject.activeInHierarchy && IsEnabled(c) && !c.enabledCalled) Enable(c);
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Subtree(child.gameObject)) yield return g;
        }

        internal static void ActivateNew(List<Component> list)
        {
            if (loadingScene) return;
            foreach (var c in list) sceneLoading.Remove(c);
            foreach (var c in list) if (!c.destroyed && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset) Activate(c);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (loadingScene || suspend > 0 || go.IsAsset) return;
            foreach (var g in Subtree(go).ToArray())
            {
                if (nowActive && !g.activeInHierarchy) continue;
                foreach (var c in g.components.ToArray())
                {
                    if (nowActive) Activate(c);
                    else
                    {
                        Disable(c);
                        if (c is MonoBehaviour mb) StopCoroutine(mb, x => true);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (loadingScene || suspend > 0 || !b.gameObject.activeInHierarchy || b.gameObject.IsAsset) return;
            if (b.enabled) Activate(b); else Disable(b);
        }

        internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
                gameObjects.Remove(go);
            }
            else if (obj is Component comp)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it as well but
                // logs an error.
                if (comp is Transform) return;
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
            }
            else
            {
                Message(obj, "OnDisable");
                Message(obj, "OnDestroy");
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.gameObject.activeInHierarchy) Disable(c);
            if (c is MonoBehaviour mb) { StopCoroutine(mb, x => true); CancelInvoke(mb, null); }
            if (c.awoken) Message(c, "OnDestroy");
            c.destroyed = true;
            components.Remove(c);
            pendingStart.Remove(c);
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            if (co.Step(false)) coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner == (object)owner && match(co)) { co.done = true; coroutines.Remove(co); }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
            => invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour target, string method)
            => invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour target, string method)
            => invokes.Any(i => i.target == (object)target && (method == null || i.method == method));

        // ---- the frame ----
        // Like Unity's main-thread context: awaits resume inside the frame loop, on this thread.
        class MainThreadContext : System.Threading.SynchronizationContext
        {
            internal readonly System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)> queue = new System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)>();
            public override void Post(System.Threading.SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(System.Threading.SendOrPostCallback d, object state) => d(state);
            internal void Drain()
            {
                int n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
            }
        }
        static readonly MainThreadContext context = new MainThreadContext();
        internal static void UseMainThreadContext() => System.Threading.SynchronizationContext.SetSynchronizationContext(context);

        internal static void Frame(float dt)
        {
            UseMainThreadContext();
            Time.Advance(dt);
            fixedAccumulator += Time.deltaTime;
            // The fixed steps have no cap here, so a long dt runs as many FixedUpdate steps as
            // fit; Unity limits this catch-up by Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Step();
            }
            // Start runs after this frame's fixed steps, and Broadcast skips components that have
            // not started, so a new component misses FixedUpdate in its first frame; in Unity,
            // Start comes before the fixed steps.
            RunStarts();
            Host.MouseMessages();
            Broadcast("Update");
            RunInvokes();
            RunCoroutines(false);
            context.Drain();
            Broadcast("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            Input.EndFrame();
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var c in list)
                {
                    if (c.destroyed || c.started) continue;
                    if (!c.gameObject.activeInHierarchy || !IsEnabled(c)) continue;
                    c.started = true;
                    Message(c, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var c in components.ToArray())
            {
                if (c.destroyed || !c.started || !c.enabledCalled || c.gameObject.IsAsset) continue;
                if (!c.gameObject.activeInHierarchy || !IsEnabled(c)) continue;
                if (FindMethod(c.GetType(), message) == null) continue;
                Message(c, message);
            }
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || inv.time > Time.time) continue;
                if (!inv.target) { invokes.Remove(inv); continue; }
                if (inv.repeat > 0) inv.time += inv.repeat; else invokes.Remove(inv);
                if (!Message(inv.target, inv.method))
                    Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) { coroutines.Remove(co); continue; }
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
                if (!co.Step(endOfFrame)) coroutines.Remove(co);
            }
        }

        static void RunDestroys()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
            foreach (var d in due) destroyQueue.Remove(d);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void Reset()
        {
            foreach (var go in gameObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            gameObjects.Clear(); components.Clear(); pendingStart.Clear(); sceneLoading.Clear();
            coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            fixedAccumulator = 0; loadingScene = false; suspend = 0;
            while (context.queue.TryDequeue(out _)) { }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waiting;
        bool suspended;
        int resumeFrame;
        float until;

        bool Ready(bool endOfFrame)
        {
            if (waiting is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (waiting)
            {
                case WaitForSeconds _: return Time.time >= until;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                // WaitForFixedUpdate, null and any other yielded value land here and resume in the
                // next frame's Update-phase coroutine pass; Unity resumes WaitForFixedUpdate right
                // after the next FixedUpdate step instead.
                default: return Time.frameCount >= resumeFrame;
            }
        }

        // Runs the routine until its next wait; false when it has ended.
        internal bool Step(bool endOfFrame)
        {
            if (done) return false;
            if (suspended)
            {
                if (!Ready(endOfFrame)) return true;
                suspended = false; waiting = null;
            }
            while (true)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); done = true; return false; }
                if (done) return false;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return false; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                suspended = true; waiting = y;
                if (y is WaitForSeconds w) until = Time.time + w.seconds;
                resumeFrame = Time.frameCount + 1;
                return true;
            }
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool finished;
        Action<AsyncOperation> onCompleted;
        public bool isDone => finished;
        public float progress { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (finished) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
        public void Complete() { if (finished) return; finished = true; progress = 1f; onCompleted?.Invoke(this); }
    }
}
