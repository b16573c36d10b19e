// Stand-in for the Facebook SDK for Unity (sign-in): FB logs in as the user of FOOTPATH_FACEBOOK_USER and answers the Graph calls the game makes from that user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        private static FacebookUser user;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// AppId stays empty here, where the SDK takes it from the app's Facebook settings.
        /// </summary>
        public static string AppId { get; private set; } = string.Empty;

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            // Only logs; the SDK reports the activation to Facebook.
            Debug.Log("[Facebook] app activated");
        }

        /// <summary>Logs in as the user of FOOTPATH_FACEBOOK_USER; without that setting the login is cancelled.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // No login dialog appears: the user comes from the environment setting, and a missing
            // setting acts as a cancelled login.
            var who = FacebookUser.FromSetting();
            if (who == null)
            {
                Debug.Log("[Facebook] login cancelled: no " + FacebookUser.Setting);
                Answer(callback, Result.Cancel());
                return;
            }
            user = who;
            AccessToken.CurrentAccessToken = new AccessToken { UserId = user.Id, TokenString = Guid.NewGuid().ToString("N") };
            Debug.Log("[Facebook] logged in as " + user.Id);
            // The permissions passed in are echoed back as granted, where the SDK lists only those
            // the user accepted.
            Answer(callback, Result.Success(TokenJson(permissions)));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            user = null;
        }

        /// <summary>Answers "/me?fields=..." for the logged-in user and "&lt;id&gt;/picture?...redirect=false" (the server's picture at the asked size) for anyone.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // Nothing is sent to the Graph API and method and formData are ignored; only the me
            // and picture queries below are answered, and any other query fails.
            var parts = query.TrimStart('/').Split('?', 2);
            var path = parts[0];
            var parameters = (parts.Length > 1 ? parts[1] : string.Empty).Split('&')
                .Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : string.Empty);

            if ((path == "me" || path == "me/picture") && !IsLoggedIn)
            {
                Answer(callback, Result.Failure("not logged in"));
            }
            else if (path == "me")
            {
                var fields = parameters.TryGetValue("fields", out var f) ? f : "id,name";
                Answer(callback, Result.Success(Me(fields).ToString(Formatting.None)));
            }
            else if (path.EndsWith("/picture") && parameters.TryGetValue("redirect", out var redirect) && redirect == "false")
            {
                var id = path.Substring(0, path.Length - "/picture".Length);
                id = id == "me" ? user.Id : id;
                var size = "?width=" + parameters.GetValueOrDefault("width", "50") + "&height=" + parameters.GetValueOrDefault("height", "50");
                var url = UnityEngine.Networking.UnityWebRequest.Target("https://graph.facebook.com/picture/" + id + size);
                var data = new JObject { ["data"] = new JObject { ["url"] = url, ["is_silhouette"] = false } };
                Answer(callback, Result.Success(data.ToString(Formatting.None)));
            }
            else
            {
                Answer(callback, Result.Failure("unsupported query: " + query));
            }
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            // The event is only logged, not sent to Facebook as the SDK does.
            var text = parameters == null ? string.Empty : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[Facebook] app event " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : string.Empty) + text);
        }

        /// <summary>The share dialog is closed without sharing.</summary>
        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback = null)
        {
            // No share dialog opens; every call ends as a cancel.
            Debug.Log("[Facebook] feed share cancelled: " + linkDescription + " " + link);
            Answer(callback, Result.Cancel());
        }

        /// <summary>The request dialog is closed without sending.</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // No request dialog opens; every call ends as a cancel.
            Debug.Log("[Facebook] app request cancelled: " + message);
            Answer(callback, Result.Cancel());
        }

        /// <summary>The app was not opened from a link.</summary>
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Answer(callback, Result.Success("{}"));
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                Answer(callback, IsLoggedIn ? Result.Success(TokenJson(null)) : Result.Failure("not logged in"));
            }

            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                Answer(callback, Result.Success("{}"));
            }
        }

        private static string TokenJson(IEnumerable<string> permissions)
        {
            var token = AccessToken.CurrentAccessToken;
            return new JObject
            {
                ["user_id"] = token.UserId,
                ["access_token"] = token.TokenString,
                ["granted_permissions"] = new JArray((permissions ?? new[] { "public_profile" }).ToArray()),
            }.ToString(Formatting.None);
        }

        /// <summary>The requested fields of the user; "friends" (with its own field list in (...) or {...}) lists the friends.</summary>
        private static JObject Me(string fields)
        {
            var me = Pick(user, fields);
            foreach (var field in SplitFields(fields).Where(f => f.StartsWith("friends")))
            {
                var open = field.IndexOfAny(new[] { '(', '{' });
                var sub = open < 0 ? "id,name" : field.Substring(open + 1, field.Length - open - 2);
                me["friends"] = new JObject
                {
                    ["data"] = new JArray(user.Friends.Select(friend => Pick(friend, sub))),
                    ["summary"] = new JObject { ["total_count"] = user.Friends.Count },
                };
            }
            return me;
        }

        private static JObject Pick(FacebookUser who, string fields)
        {
            var all = who.Fields();
            var result = new JObject { ["id"] = who.Id };
            foreach (var name in SplitFields(fields).Where(all.ContainsKey))
            {
                result[name] = all[name];
            }
            return result;
        }

        /// <summary>Splits a field list at the commas outside brackets.</summary>
        private static List<string> SplitFields(string fields)
        {
            var list = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= fields.Length; i++)
            {
                var c = i < fields.Length ? fields[i] : ',';
                if (c == '(' || c == '{') depth++;
                else if (c == ')' || c == '}') depth--;
                else if (c == ',' && depth == 0)
                {
                    if (i > start) list.Add(fields.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            return list;
        }

        /// <summary>Calls back after the caller has returned, as the SDK does: on the main thread's next pump, if there is one.</summary>
        private static void Answer<T>(FacebookDelegate<T> callback, Result result) where T : IResult
        {
            if (callback == null)
            {
                return;
            }
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => callback((T)(IResult)result), null);
            }
            else
            {
                Task.Delay(1).ContinueWith(_ => callback((T)(IResult)result));
            }
        }
    }
}
