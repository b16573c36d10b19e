// Stands in for the Unity engine's serialization rule: which fields of a type Unity keeps (in scenes, on Instantiate, in JsonUtility).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class SerializedFields
    {
        /// <summary>
        /// The instance fields Unity serializes: public or [SerializeField], not [NonSerialized], not readonly, not of a
        /// delegate type; declared by the type or its bases up to (not including) MonoBehaviour, Behaviour, Component
        /// and object, the base classes' fields first.
        /// </summary>
        public static IEnumerable<FieldInfo> Of(Type type) => All(type).Where(IsSerialized);

        internal static bool IsSerialized(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))
            && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType);

        /// <summary>Every instance field within the same bounds and in the same order.</summary>
        internal static IEnumerable<FieldInfo> All(Type type)
        {
            var levels = new Stack<Type>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                levels.Push(t);
            return levels.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
        }
    }
}
