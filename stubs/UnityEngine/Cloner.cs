// Stands in for the Unity engine's object cloning behind Instantiate: tree copy, serialized fields, references remapped.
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
        internal static GameObject Clone(GameObject original, Dictionary<Object, Object> map, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            GameObject root = Build(original, map, true);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map, 0);

            Transform t = root.transform, o = original.transform;
            if (parent != null) t.SetParent(parent, false);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            else if (parent == null || worldStays) { t.position = o.position; t.rotation = o.rotation; }
            if (original.activeSelf) root.SetActive(true);
            return root;
        }

        // Objects and components, made through their constructors; the root is inactive until placed.
        static GameObject Build(GameObject original, Dictionary<Object, Object> map, bool isRoot)
        {
            Transform o = original.transform;
            var go = new GameObject(original.name + (isRoot ? "(Clone)" : ""), o is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            if (isRoot || !original.activeSelf) go.SetActive(false);
            go.tag = original.tag;
            Transform t = go.transform;
            t.localPosition = o.localPosition; t.localRotation = o.localRotation; t.localScale = o.localScale;
            // Of the transform only localPosition, localRotation, localScale and sizeDelta carry
            // over, since Clone skips Transforms when copying fields; Unity's Instantiate copies
            // the whole RectTransform.
            if (o is RectTransform ro && t is RectTransform rt)
                rt.sizeDelta = ro.sizeDelta;
            map[original] = go;
            map[o] = t;
            foreach (var c in original.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = go.Attach(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
            }
            foreach (var child in o.children.ToArray())
                Build(child.gameObject, map, false).transform.SetParent(t, false);
            return go;
        }

        // The game's fields follow Unity's rule (public or [SerializeField]); the engine stand-ins' own state is copied whole
        // (values, references, lists and serializable values; other objects are left as their constructor made them).
        static IEnumerable<FieldInfo> Fields(Type type) =>
            SerializedFields.All(type).Where(f => f.DeclaringType.Namespace?.StartsWith("UnityEngine") == true || SerializedFields.IsSerialized(f));

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(from.GetType()))
                if (Copyable(f.FieldType)) f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Copyable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            Type e = Element(t);
            if (e != null) return Element(e) == null && Copyable(e);
            return SerializableClass(t) && !t.IsAbstract;
        }

        // [Serializable] classes, and the events (which Unity serializes), are copied as new values.
        static bool SerializableClass(Type t)
        {
            if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
            for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.Events") return true;
            return false;
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                case string _: return value;
            }
            Type t = value.GetType();
            if (t.IsValueType) return value;
            if (t.IsArray)
            {
                var from = (Array)value;
                var arr = Array.CreateInstance(t.GetElementType(), from.Length);
                for (int i = 0; i < from.Length; i++) arr.SetValue(Copy(from.GetValue(i), map, depth), i);
                return arr;
            }
            if (value is IList list && Element(t) != null)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(Copy(item, map, depth));
                return copy;
            }
            if (depth >= 10) return null;
            object result = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }
}
