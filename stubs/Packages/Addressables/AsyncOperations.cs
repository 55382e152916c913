// Stand-in for UnityEngine.ResourceManagement.AsyncOperations: handles completed on a later frame by a hidden ticker.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // Runs queued package work (Addressables, Localization, Purchasing) from Update, on a frame after it was queued.
    internal class PackageTicker : MonoBehaviour
    {
        static PackageTicker ticker;
        internal static int generation;
        static readonly List<(int frame, Action run)> queue = new List<(int, Action)>();

        internal static void Later(Action run)
        {
            if (ticker == null)
            {
                queue.Clear(); // the world was reset: work queued for it is dropped
                generation++;
                var go = new GameObject("[Addressables]");
                ticker = go.AddComponent<PackageTicker>();
                DontDestroyOnLoad(go);
            }
            queue.Add((Time.frameCount, run));
        }

        void Update()
        {
            int now = Time.frameCount;
            var due = queue.FindAll(q => q.frame < now);
            queue.RemoveAll(q => q.frame < now);
            foreach (var q in due)
            {
                try { q.run(); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }
    }

    internal abstract class Op
    {
        public AsyncOperationStatus Status;
        public Exception Error;
        public int generation;
        public bool Stale => Status == AsyncOperationStatus.None && generation != PackageTicker.generation;
    }

    internal sealed class Op<T> : Op
    {
        public T Result;
        public readonly TaskCompletionSource<T> Tcs = new TaskCompletionSource<T>();
        List<Action<AsyncOperationHandle<T>>> completed = new List<Action<AsyncOperationHandle<T>>>();

        // Queues work for a later frame; a thrown exception (or fail) makes the operation Failed.
        public static AsyncOperationHandle<T> Start(Func<T> work, bool fail = false)
        {
            var op = new Op<T>();
            PackageTicker.Later(() =>
            {
                try
                {
                    if (fail) throw new Exception("Operation failed (Addressables.FailNext).");
                    op.Result = work();
                    op.Status = AsyncOperationStatus.Succeeded;
                }
                catch (Exception e)
                {
                    op.Error = e;
                    op.Status = AsyncOperationStatus.Failed;
                    Debug.LogError(e.Message);
                }
                var handlers = op.completed;
                op.completed = null;
                foreach (var h in handlers) op.Call(h);
                op.Tcs.SetResult(op.Result);
            });
            op.generation = PackageTicker.generation;
            return new AsyncOperationHandle<T> { op = op };
        }

        void Call(Action<AsyncOperationHandle<T>> h)
        {
            try { h(new AsyncOperationHandle<T> { op = this }); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }

        public void AddCompleted(Action<AsyncOperationHandle<T>> h)
        {
            if (completed != null) completed.Add(h);
            else PackageTicker.Later(() => Call(h));
        }

        public void RemoveCompleted(Action<AsyncOperationHandle<T>> h) => completed?.Remove(h);
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal Op op;
        /// <summary>
        /// A default handle with no operation reads here as status None, done, with a null
        /// exception, where Addressables throws on an invalid handle.
        /// </summary>
        public AsyncOperationStatus Status => op?.Status ?? AsyncOperationStatus.None;
        public bool IsDone => op == null || op.Status != AsyncOperationStatus.None;
        public Exception OperationException => op?.Error;
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal Op<TObject> op;
        /// <summary>
        /// A default handle with no operation gives None, a default Result, a finished Task and
        /// ignores Completed subscriptions here, where Addressables throws on an invalid handle.
        /// </summary>
        public AsyncOperationStatus Status => op?.Status ?? AsyncOperationStatus.None;
        public bool IsDone => op == null || op.Status != AsyncOperationStatus.None;
        public TObject Result => op != null ? op.Result : default;
        public Exception OperationException => op?.Error;
        public Task<TObject> Task => op?.Tcs.Task ?? System.Threading.Tasks.Task.FromResult(default(TObject));

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { op?.AddCompleted(value); }
            remove { op?.RemoveCompleted(value); }
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}
