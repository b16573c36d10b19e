// Stands in for the Firebase Realtime Database SDK: references, queries and snapshots over the server stand-in's REST API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference RootReference => new DatabaseReference("");
    }

    public class Query
    {
        protected readonly string path;
        readonly string orderBy, equalTo;
        readonly int? limitToLast;

        internal Query(string path, string orderBy = null, string equalTo = null, int? limitToLast = null)
        {
            this.path = path;
            this.orderBy = orderBy;
            this.equalTo = equalTo;
            this.limitToLast = limitToLast;
        }

        public Query OrderByValue() => new Query(path, "$value", equalTo, limitToLast);
        public Query OrderByChild(string child) => new Query(path, child, equalTo, limitToLast);
        public Query EqualTo(string value) => new Query(path, orderBy, JsonConvert.ToString(value), limitToLast);
        public Query LimitToLast(int limit) => new Query(path, orderBy, equalTo, limit);

        public async Task<DataSnapshot> GetValueAsync()
        {
            var query = new List<string>();
            if (orderBy != null) query.Add("orderBy=" + Uri.EscapeDataString(JsonConvert.ToString(orderBy)));
            if (equalTo != null) query.Add("equalTo=" + Uri.EscapeDataString(equalTo));
            if (limitToLast != null) query.Add("limitToLast=" + limitToLast);
            var answer = await Send(HttpMethod.Get, string.Join("&", query), null).ConfigureAwait(false);
            return new DataSnapshot(answer);
        }

        /// <summary>One REST call on &lt;FOOTPATH_SERVER&gt;/&lt;path&gt;.json; an error answer faults the task.</summary>
        protected async Task<JToken> Send(HttpMethod method, string query, object body)
        {
            string url = UnityEngine.Networking.UnityWebRequest.Target("https://database.example/" + string.Join("/", path.Split('/').Select(Uri.EscapeDataString)) + ".json"
                + (string.IsNullOrEmpty(query) ? "" : "?" + query));
            var request = new HttpRequestMessage(method, url);
            if (body != null || method == HttpMethod.Put)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await UnityEngine.Networking.UnityWebRequest.client.SendAsync(request).ConfigureAwait(false);
            string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException($"{method} {path}: {(int)response.StatusCode} {text}");
            return JsonConvert.DeserializeObject<JToken>(text);
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(string path) : base(path) { }

        /// <summary>The reference at a slash path under this one.</summary>
        public DatabaseReference Child(string pathString) =>
            new DatabaseReference(string.Join("/", (path + "/" + pathString).Split('/', StringSplitOptions.RemoveEmptyEntries)));

        /// <summary>Replaces the value here; null removes it.</summary>
        public Task SetValueAsync(object value) => Send(HttpMethod.Put, null, value);

        /// <summary>Sets each slash path (relative to here) to its value; a null value removes that path.</summary>
        public Task UpdateChildrenAsync(IDictionary<string, object> update) => Send(HttpMethod.Patch, null, update);
    }

    public class DataSnapshot
    {
        readonly JToken data;

        internal DataSnapshot(JToken data)
        {
            // The database keeps no empty objects, so an empty answer (a query that matched nothing) is no value.
            this.data = data?.Type == JTokenType.Null || data is JObject { HasValues: false } ? null : data;
        }

        public bool Exists => data != null;

        /// <summary>Objects as Dictionary&lt;string, object&gt;, lists as List&lt;object&gt;, whole numbers as long, others as double, bool or string; null when missing.</summary>
        public object Value => Facebook.MiniJSON.Json.Plain(data);

        public DataSnapshot Child(string pathString)
        {
            var keys = pathString.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var node = data;
            foreach (var key in keys)
                node = node is JObject obj ? obj[key]
                    : node is JArray list && int.TryParse(key, out int i) && i >= 0 && i < list.Count ? list[i] : null;
            return new DataSnapshot(node);
        }
    }
}
