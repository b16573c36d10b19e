// Stand-in for the Facebook SDK's Facebook.MiniJSON: hands on to Newtonsoft.Json, giving MiniJSON's plain object shapes.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, numbers long or double; null for bad JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                return Plain(JToken.Parse(json));
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        /// <summary>The same shapes for a parsed token (also the database snapshots' values); null stays null.</summary>
        internal static object Plain(JToken token)
        {
            switch (token?.Type ?? JTokenType.Null)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JTokenType.Array:
                    return token.Select(Plain).ToList();
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }
}
