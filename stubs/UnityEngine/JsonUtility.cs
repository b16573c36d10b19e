// Stands in for the Unity engine's JsonUtility: Newtonsoft.Json with Unity's rule (public and [SerializeField] fields only).
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType) =>
                SerializedFields.Of(objectType).ToList<MemberInfo>();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        /// <summary>
        /// Any object reaches Newtonsoft here, so arrays and bare values are written as JSON too,
        /// while Unity's ToJson takes only a class or struct.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static object FromJson(string json, Type type) =>
            string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, settings);
    }
}
