// Stands in for Firebase Remote Config: a fetch that succeeds with no remote values, so every value is its default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Pending }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
    }

    public struct ConfigValue
    {
        readonly object value;

        internal ConfigValue(object value) { this.value = value; }

        public double DoubleValue => Convert.ToDouble(value ?? 0, CultureInfo.InvariantCulture);
        public long LongValue => Convert.ToInt64(value ?? 0, CultureInfo.InvariantCulture);
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();

        public static ConfigInfo Info { get; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            lock (defaults)
                foreach (var pair in values) defaults[pair.Key] = pair.Value;
        }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            // The cache expiration is ignored and nothing is fetched, so the status turns Success
            // at once, whereas Firebase asks its servers for values and can fail.
            Info.LastFetchStatus = LastFetchStatus.Success;
            return Task.CompletedTask;
        }

        /// <summary>Nothing was fetched, so there is nothing new to activate.</summary>
        public static bool ActivateFetched() => false;

        public static ConfigValue GetValue(string key)
        {
            lock (defaults) return new ConfigValue(defaults.TryGetValue(key, out var value) ? value : null);
        }
    }
}
