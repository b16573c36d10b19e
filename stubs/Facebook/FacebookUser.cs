// Stand-in for the Facebook SDK for Unity (sign-in): the user the sign-in stand-in logs in as, read from FOOTPATH_FACEBOOK_USER.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    /// <summary>
    /// FOOTPATH_FACEBOOK_USER = "id;first;last;email;friends", friends being comma-separated
    /// "id" or "id:first:last" entries, e.g. "1001;Ann;Lee;ann@example.com;1002:Bob:Ray,1003".
    /// Unset or empty: there is no user and a login is cancelled.
    /// </summary>
    internal class FacebookUser
    {
        public const string Setting = "FOOTPATH_FACEBOOK_USER";

        public string Id = string.Empty;
        public string FirstName = string.Empty;
        public string LastName = string.Empty;
        public string Email = string.Empty;
        public List<FacebookUser> Friends = new List<FacebookUser>();

        public static FacebookUser FromSetting()
        {
            var setting = Environment.GetEnvironmentVariable(Setting);
            if (string.IsNullOrWhiteSpace(setting))
            {
                return null;
            }
            var parts = setting.Split(';');
            string At(int i) => i < parts.Length ? parts[i].Trim() : string.Empty;
            var user = new FacebookUser { Id = At(0), FirstName = At(1), LastName = At(2), Email = At(3) };
            foreach (var entry in At(4).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var f = entry.Split(':');
                user.Friends.Add(new FacebookUser { Id = f[0], FirstName = f.ElementAtOrDefault(1) ?? string.Empty, LastName = f.ElementAtOrDefault(2) ?? string.Empty });
            }
            return user;
        }

        /// <summary>The user's Graph fields by name.</summary>
        public Dictionary<string, string> Fields()
        {
            return new Dictionary<string, string>
            {
                { "id", Id },
                { "first_name", FirstName },
                { "last_name", LastName },
                { "name", (FirstName + " " + LastName).Trim() },
                { "email", Email },
            };
        }
    }
}
