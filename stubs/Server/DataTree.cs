// Stands in for the Firebase Realtime Database's data: one JSON tree with its write rules and queries.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs.Server
{
    public class DataTree
    {
        public JObject Root { get; private set; } = new JObject();

        public DataTree(JObject root = null)
        {
            if (root != null) Root = (JObject)Stored(root, 0) ?? new JObject();
        }

        public static string[] Split(string path) =>
            (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);

        /// <summary>The stored node at path, or null.</summary>
        public JToken Get(string path)
        {
            JToken node = Root;
            foreach (var key in Split(path))
            {
                node = (node as JObject)?[key];
                if (node == null) return null;
            }
            return node;
        }

        /// <summary>Replaces the node at path; null or an empty object deletes it and empty parents.</summary>
        public void Set(string path, JToken value, long nowMs)
        {
            var keys = Split(path);
            value = Stored(value, nowMs);
            if (keys.Length == 0) { Root = value as JObject ?? new JObject(); return; }
            var parents = new List<JObject> { Root };
            for (int i = 0; i < keys.Length - 1; i++)
            {
                var parent = parents[i];
                if (parent[keys[i]] is not JObject child)
                {
                    if (value == null) return;
                    parent[keys[i]] = child = new JObject();
                }
                parents.Add(child);
            }
            if (value != null) { parents[^1][keys[^1]] = value; return; }
            parents[^1].Remove(keys[^1]);
            for (int i = parents.Count - 1; i > 0 && !parents[i].HasValues; i--)
                parents[i - 1].Remove(keys[i - 1]);
        }

        /// <summary>How a value is kept: server values resolved, lists as objects keyed by index, nulls and empty objects dropped.</summary>
        static JToken Stored(JToken value, long nowMs)
        {
            if (value is JArray array)
                value = new JObject(array.Select((item, i) => new JProperty(i.ToString(), item)));
            if (value is JObject obj)
            {
                if (obj.Count == 1 && (string)(obj[".sv"] as JValue) == "timestamp") return new JValue(nowMs);
                var kept = new JObject();
                foreach (var p in obj.Properties())
                {
                    var child = Stored(p.Value, nowMs);
                    if (child != null) kept[p.Name] = child;
                }
                return kept.HasValues ? kept : null;
            }
            return value == null || value.Type == JTokenType.Null ? null : value.DeepClone();
        }

        /// <summary>A copy of a stored node as the REST API answers it: objects keyed 0..n mostly filled come back as lists.</summary>
        public static JToken Answer(JToken node)
        {
            if (node is not JObject obj) return node?.DeepClone();
            if (!obj.HasValues) return null;
            var indexes = obj.Properties().Select(p => int.TryParse(p.Name, out int i) && i >= 0 && i.ToString() == p.Name ? i : -1).ToList();
            if (indexes.Count > 0 && indexes.All(i => i >= 0) && indexes.Count * 2 > indexes.Max() + 1)
            {
                var list = new JArray();
                for (int i = 0; i <= indexes.Max(); i++) list.Add(Answer(obj[i.ToString()]) ?? JValue.CreateNull());
                return list;
            }
            return new JObject(obj.Properties().Select(p => new JProperty(p.Name, Answer(p.Value))));
        }

        /// <summary>The children of path ordered by "$key", "$value" or a child path, filtered by equalTo, cut by limitToLast.</summary>
        public JObject Query(string path, string orderBy, JToken equalTo, int? limitToLast)
        {
            var children = (Get(path) as JObject)?.Properties() ?? Enumerable.Empty<JProperty>();
            Func<JProperty, JToken> sortValue = orderBy == "$key" ? p => new JValue(p.Name)
                : orderBy == "$value" ? p => p.Value
                : p => Split(orderBy).Aggregate(p.Value, (n, k) => (n as JObject)?[k]);
            var byKey = Comparer<string>.Create(CompareKeys);
            var ordered = (orderBy == "$key" ? children.OrderBy(p => p.Name, byKey)
                : children.OrderBy(sortValue, Comparer<JToken>.Create(Compare)).ThenBy(p => p.Name, byKey)).ToList();
            if (equalTo != null) ordered = ordered.Where(p => Compare(sortValue(p), equalTo) == 0).ToList();
            if (limitToLast != null) ordered = ordered.Skip(Math.Max(0, ordered.Count - limitToLast.Value)).ToList();
            return new JObject(ordered.Select(p => new JProperty(p.Name, Answer(p.Value))));
        }

        /// <summary>The database's order: missing, false, true, numbers, strings, then objects.</summary>
        public static int Compare(JToken a, JToken b)
        {
            int kind = Kind(a).CompareTo(Kind(b));
            if (kind != 0) return kind;
            return Kind(a) switch
            {
                1 => ((bool)a).CompareTo((bool)b),
                2 => ((double)a).CompareTo((double)b),
                3 => string.CompareOrdinal((string)a, (string)b),
                _ => 0
            };
        }

        static int Kind(JToken t) => t == null || t.Type == JTokenType.Null ? 0
            : t.Type == JTokenType.Boolean ? 1
            : t.Type == JTokenType.Integer || t.Type == JTokenType.Float ? 2
            : t.Type == JTokenType.String ? 3 : 4;

        /// <summary>Keys that are integers come first, in number order, then the others as text.</summary>
        static int CompareKeys(string a, string b)
        {
            bool na = long.TryParse(a, out long la), nb = long.TryParse(b, out long lb);
            if (na && nb) return la.CompareTo(lb);
            return na != nb ? (na ? -1 : 1) : string.CompareOrdinal(a, b);
        }
    }
}
