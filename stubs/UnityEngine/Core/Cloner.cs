// Stand-in for Unity's Instantiate: clones a hierarchy with its components' serialized fields, references inside it remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly stubs = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original is null || !original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) { Engine.Message(copy, "Awake"); Engine.Message(copy, "OnEnable"); } // as Unity does for a copied asset
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var added = new List<Component>();
            Engine.suspend++;
            GameObject root;
            try
            {
                root = CopyObjects(srcGo, map, added);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
                root.name = srcGo.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldStays && pos == null);
                if (pos.HasValue) root.transform.position = pos.Value;
                if (rot.HasValue) root.transform.rotation = rot.Value;
            }
            finally { Engine.suspend--; }
            Engine.ActivateNew(added);
            return map[original];
        }

        static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map, List<Component> added)
        {
            var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.selfActive = src.selfActive; go.tag = src.tag; go.layer = src.layer;
            map[src] = go; map[src.transform] = go.transform;
            CopyFields(src.transform, go.transform, map, typeof(Transform));
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                added.Add(copy);
                Engine.ComponentAdded(copy);
            }
            foreach (var child in src.transform.children.ToArray())
            {
                var cc = CopyObjects(child.gameObject, map, added);
                cc.transform.parentTransform = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        // As Unity's serializer does for a new component or asset: null strings, lists, arrays and [Serializable] classes in
        // serialized fields become empty values (to the serializer's depth limit).
        internal static void InitSerializedFields(object target, int depth = 0)
        {
            // Recursion stops once depth passes 7, so nested classes are filled to eight levels
            // here, while Unity's serializer goes to ten.
            if (depth > 7) return;
            for (var t = target.GetType(); t != null && t.Assembly != stubs && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (!Serialized(f, false) || f.GetValue(target) != null) continue;
                    var ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.IsInterface && ft.IsDefined(typeof(SerializableAttribute), false)
                             && ft.GetConstructor(Fields, null, Type.EmptyTypes, null) != null && ft != target.GetType())
                    {
                        value = Activator.CreateInstance(ft, true);
                        InitSerializedFields(value, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
        }

        static bool Serialized(FieldInfo f, bool stubType)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (stubType) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, Type stopAt = null)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Transform) && stopAt == null) break;
                bool stubType = t.Assembly == stubs;
                foreach (var f in t.GetFields(Fields))
                {
                    if (t == typeof(Transform) && (f.Name == "parentTransform" || f.Name == "children")) continue;
                    if (!Serialized(f, stubType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, Dictionary<object, object> seen)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return o is not null && map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                // Delegates are handed to the clone as the same reference here; Unity does not
                // serialize delegate fields, so its clone gets only what the new instance's
                // initializers set.
                case Delegate _: return v;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum) return v;
            if (seen.TryGetValue(v, out var done)) return done;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                seen[v] = copy;
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, seen), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                seen[v] = list;
                foreach (var item in (IList)v) list.Add(CopyValue(item, map, seen));
                return list;
            }
            // A value whose class lacks [Serializable], such as a Dictionary, is shared by
            // reference between original and clone here; Unity does not serialize such a field, so
            // its clone keeps only what the new instance's initializers give it.
            if (!type.IsDefined(typeof(SerializableAttribute), false)) return v;
            var clone = type.IsValueType || type.GetConstructor(Fields, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(type) : Activator.CreateInstance(type, true);
            if (!type.IsValueType) seen[v] = clone;
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (!f.IsStatic && !f.IsLiteral && !f.IsNotSerialized)
                        f.SetValue(clone, CopyValue(f.GetValue(v), map, seen));
            return clone;
        }
    }
}
