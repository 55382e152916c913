// Stand-in for Unity Addressables (UnityEngine.AddressableAssets, ResourceLocations): an in-memory catalog of registered assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }
        string PrimaryKey { get; }
        Type ResourceType { get; }
    }
}

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetLabelReference
    {
        public string labelString;
    }

    public static class Addressables
    {
        public enum MergeMode { UseFirst, Union, Intersection }

        class Entry : IResourceLocation
        {
            public string InternalId => PrimaryKey;
            public string PrimaryKey { get; set; }
            public Type ResourceType => Asset.GetType();
            public Object Asset;
            public string[] Labels;
            public bool Matches(object key) => key is string k && (k == PrimaryKey || Labels.Contains(k));
            public override string ToString() => InternalId;
        }

        static readonly List<Entry> catalog = new List<Entry>();
        static readonly HashSet<GameObject> instances = new HashSet<GameObject>();

        // Host/test: the next N asset loads, instantiations, download-size queries and downloads fail.
        public static int FailNext;

        // Host/test: registers an asset (prefab, AudioClip, SpriteAtlas, ...) under a key and labels.
        public static void Register(string key, Object asset, params string[] labels)
        {
            if (asset is GameObject go) Host.MakePrefab(go);
            catalog.Add(new Entry { PrimaryKey = key, Asset = asset, Labels = labels ?? new string[0] });
        }

        public static void Clear()
        {
            catalog.Clear();
            instances.Clear();
            FailNext = 0;
        }

        static bool Fail()
        {
            if (FailNext <= 0) return false;
            FailNext--;
            return true;
        }

        static Entry Find(object key, Type type)
        {
            var e = key is Entry loc ? (catalog.Contains(loc) ? loc : null)
                : catalog.FirstOrDefault(x => x.Matches(key) && type.IsInstanceOfType(x.Asset));
            if (e == null || !type.IsInstanceOfType(e.Asset)) throw new Exception("InvalidKeyException: no asset of type " + type.Name + " for key '" + key + "'");
            return e;
        }

        public static AsyncOperationHandle InitializeAsync() =>
            new AsyncOperationHandle { op = Op<bool>.Start(() => true).op };

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null) =>
            LoadResourceLocationsAsync(new[] { key }, MergeMode.UseFirst, type);

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(IEnumerable keys, MergeMode mode, Type type = null)
        {
            var list = keys.Cast<object>().ToList();
            return Op<IList<IResourceLocation>>.Start(() =>
            {
                var ok = catalog.Where(e => type == null || type.IsInstanceOfType(e.Asset)).ToList();
                IEnumerable<Entry> found;
                if (mode == MergeMode.Intersection)
                    found = list.Count == 0 ? new List<Entry>() : ok.Where(e => list.All(e.Matches));
                else if (mode == MergeMode.Union)
                    found = ok.Where(e => list.Any(e.Matches));
                else
                    found = list.Select(k => ok.Where(e => e.Matches(k)).ToList()).FirstOrDefault(r => r.Count > 0) ?? new List<Entry>();
                return found.Cast<IResourceLocation>().ToList();
            });
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            Op<TObject>.Start(() => (TObject)(object)Find(key, typeof(TObject)).Asset, Fail());

        /// <summary>
        /// trackHandle is ignored, so every instance is recorded for ReleaseInstance; in real
        /// Addressables an instance made with trackHandle false has to be released through its
        /// handle instead.
        /// </summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true) =>
            Op<GameObject>.Start(() =>
            {
                var prefab = (GameObject)Find(key, typeof(GameObject)).Asset;
                var go = parent == null ? Object.Instantiate(prefab) : Object.Instantiate(prefab, parent, instantiateInWorldSpace);
                instances.Add(go);
                return go;
            }, Fail());

        /// <summary>
        /// Always reports 0 bytes unless FailNext makes it fail; real Addressables reports the size
        /// of the bundles still to be downloaded for the key.
        /// </summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key) => Op<long>.Start(() => 0L, Fail());

        /// <summary>
        /// The locations and autoReleaseHandle are ignored and nothing is downloaded; real
        /// Addressables fetches the bundles for those locations and can release the handle itself.
        /// </summary>
        public static AsyncOperationHandle DownloadDependenciesAsync(IList<IResourceLocation> locations, bool autoReleaseHandle = false) =>
            new AsyncOperationHandle { op = Op<bool>.Start(() => true, Fail()).op };

        /// <summary>
        /// The body is empty, so nothing is freed; real Addressables lowers the asset's reference
        /// count and unloads it once that count reaches zero.
        /// </summary>
        public static void Release<TObject>(TObject obj) { }

        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null || !instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }
    }
}
