/*
 * Reads and writes player records, scores, saved profiles and gifts through the Firebase Realtime
 * Database REST interface, with every call built by GetWebRequest. Each public method starts a
 * UnityWebRequest, checks once per second until it finishes, then parses the JSON body with
 * Newtonsoft. SubmitUser must run first, because it sets userKey ("network_uid"), which the score,
 * save and gift paths use. Friend rankings fan out one callback request per friend and collect the
 * results in shared fields until a counter reaches the friend count. Gifts move from status "N" to
 * "Y" or "I", and GetGift lists only those still at "N".
 */
using System.Linq;
using System.Text;
using UnityEngine;
using System.Threading.Tasks;
using UnityEngine.Networking;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NorriLix
{
    public class FireRestCloud : ICloud
    {
        /// <summary>
        /// Record key in the form "network_uid", for example "fb_42". It stays null until
        /// SubmitUser has run.
        /// </summary>
        private string userKey;
        /// <summary>
        /// Number of friend requests that have finished in the current GetTopFriends run, whether
        /// or not they returned data. Each GetFriendInfo callback adds one to it.
        /// </summary>
        private int friendRetrieved;
        private JObject me;
        /// <summary>
        /// Friend score records keyed by social id, filled by GetFriendInfo callbacks and cleared
        /// at the start of each GetTopFriends call.
        /// </summary>
        private JObject friendData = new JObject();

        public string UserId => userKey;

        /// <summary>
        /// The record is built from the caller's fields plus extra keys. JObject.Add throws if data
        /// already contains createdAt, updatedAt, network_uid or the on&lt;platform&gt; key.
        /// </summary>
        public async Task<AgentResponse> SubmitUser(Dictionary<string, string> data)
        {
            me = JObject.FromObject(data);
            userKey = string.Format("{0}_{1}", data["network"], data["uid"]);

            var request = GetWebRequest(string.Format("/UserInfo/{0}", userKey), "GET").SendWebRequest();
            using var get = request.webRequest;

            while (!request.isDone)
                await Task.Delay(1000);

            // A missing path returns the JSON literal null, which deserializes to null, so
            // createdAt is written only on the first submit for this key.
            dynamic response = JsonConvert.DeserializeObject<dynamic>(request.webRequest.downloadHandler.text);

            if (response == null)
                me.Add("createdAt", "sv.timestamp");

            // Produces a flag such as onAndroid or onIPhonePlayer from the running platform, so
            // one record collects every platform the user has played on.
            me.Add(string.Format("on{0}", Application.platform.ToString()), true);
            me.Add("network_uid", data["network"] + "_" + data["uid"]);
            me.Add("updatedAt", "sv.timestamp");

            // PATCH merges into the stored record, so fields not in me keep their values.
            // GetWebRequest turns each "sv.timestamp" string into a server timestamp.
            request = GetWebRequest(string.Format("/UserInfo/{0}", userKey), "PATCH", null, me.ToString()).SendWebRequest();
            using var patch = request.webRequest;

            while (!request.isDone)
                await Task.Delay(1000);

            if (request.webRequest.isNetworkError || request.webRequest.isHttpError)
            {
                Debug.Log(request.webRequest.error);
                return new AgentResponse() { succeeded = false };
            }

            Debug.Log(string.Format("submit user response: {0}",
                                    JsonConvert.DeserializeObject<dynamic>(request.webRequest.downloadHandler.text)));

            return new AgentResponse() { succeeded = true, payload = userKey };
        }

        public async Task<AgentResponse> SubmitScore(Dictionary<string, string> data)
        {
            // Scores are stored per network, one node per user key, which lets GetTopPlayers query
            // a single network node.
            var path = string.Format("/Score/{0}/{1}", data["network"], userKey);

            var request = GetWebRequest(path, "GET").SendWebRequest();
            using var get = request.webRequest;

            while (!request.isDone)
                await Task.Delay(1000);

            var response = JsonConvert.DeserializeObject<JObject>(request.webRequest.downloadHandler.text);

            // A missing record counts as 0, so the first submission is always written.
            int oldScore = response != null ? response.Value<int>("score") : 0;

            // Only a strictly lower new score is skipped. For example, stored 120 and submitted
            // 100 returns success without writing, while an equal 120 is written again. int.Parse
            // throws on a non-numeric score.
            if (oldScore > int.Parse(data["score"]))
                return new AgentResponse() { succeeded = true, payload = userKey };

            var score = JObject.FromObject(data);
            // The score is stored as a number rather than the dictionary's string, so that
            // orderBy="score" sorts it numerically.
            score["score"] = int.Parse(data["score"]);
            score["updatedAt"] = "sv.timestamp";

            request = GetWebRequest(path, "PATCH", null, score.ToString()).SendWebRequest();
            using var patch = request.webRequest;

            while (!request.isDone)
                await Task.Delay(1000);

            if (request.webRequest.isNetworkError || request.webRequest.isHttpError)
            {
                Debug.Log(request.webRequest.error);
                return new AgentResponse() { succeeded = false };
            }

            Debug.Log(string.Format("submit score response: {0}",
                                    JsonConvert.DeserializeObject<dynamic>(request.webRequest.downloadHandler.text)));

            return new AgentResponse() { succeeded = true, payload = userKey };
        }

        public async Task<bool> SaveProfile()
        {
            var save = new JObject();
            // Each profile object is stored under its runtime type name. Two objects of the same
            // type would share one key, and the later one overwrites the earlier.
            Local.ProfileKatsu.Objects.ForEach(p => save[p.GetType().Name] = JObject.FromObject(p));

            var request = GetWebRequest(string.Format("/Save/{0}", userKey), "PATCH", null, save.ToString()).SendWebRequest();
            using var www = request.webRequest;

            while (!request.isDone)
                await Task.Delay(1000);

            if (request.webRequest.isNetworkError || request.webRequest.isHttpError)
            {
                Debug.Log(request.webRequest.error);
                return false;
            }

            var response = JsonConvert.DeserializeObject<JObject>(request.webRequest.downloadHandler.text);

            Debug.Log("save profile response: " + response);

            // The HTTP status was already checked, so this also rejects a body that carries an
            // error field.
            return response["error"] == null;
        }

        public async Task<bool> LoadProfile()
        {
            var request = GetWebRequest(string.Format("/Save/{0}", userKey), "GET").SendWebRequest();
            using var www = request.webRequest;

            while (!request.isDone)
                await Task.Delay(1000);

            if (request.webRequest.isNetworkError || request.webRequest.isHttpError)
            {
                Debug.Log(request.webRequest.error);
                return false;
            }

            var response = JsonConvert.DeserializeObject<JObject>(request.webRequest.downloadHandler.text);

            if (response != null)
                Local.ProfileKatsu.Objects.ForEach(p => p.Init(response[p.GetType().Name]?.ToString()));
            else
                Debug.Log("no profile found in the cloud");

            Debug.Log("load profile response: " + response);

            return true;
        }

        public async Task<AgentResponse> GetTopPlayers(string network, int limit)
        {
            // The database returns the top `limit` scores, but in key order. For limit 10 it
            // returns the ten highest, and the sort on the next lines puts them highest first. The
            // trailing "&" is needed because GetWebRequest appends auth directly after the query.
            var request = GetWebRequest(string.Format("/Score/{0}", network), "GET",
                                        string.Format("orderBy=\"score\"&limitToLast={0}&", limit)).SendWebRequest();
            using var www = request.webRequest;

            while (!request.isDone)
                await Task.Delay(1000);

            if (request.webRequest.isNetworkError || request.webRequest.isHttpError)
            {
                Debug.Log(request.webRequest.error);
                return new AgentResponse() { succeeded = false, payload = new List<UserInfo>() };
            }

            var response = JsonConvert.DeserializeObject<JObject>(request.webRequest.downloadHandler.text);
            // Each item is a JProperty (user key to record), so item.First is the record object.
            var worlds = response.AsJEnumerable().OrderByDescending(item => item.First["score"]);
            var list = GetUserInfoList(worlds);

            Debug.Log("top world: " + (list.FirstOrDefault()?.firstName + " " + list.FirstOrDefault()?.lastName));

            return new AgentResponse() { succeeded = true, payload = list };
        }

        public async Task<AgentResponse> GetTopFriends(string network, int limit)
        {
            friendData.RemoveAll();
            friendRetrieved = 0;

            // Requests are started without awaiting. Each callback adds to friendRetrieved,
            // including when a friend has no record.
            foreach (var f in Social.Info.friends)
                GetFriendInfo(network, f.socialId);

            // The method waits until every friend callback has counted itself. With zero friends
            // it passes at once and returns an empty list.
            while (friendRetrieved != Social.Info.friends.Count)
                await Task.Delay(1000);

            var friends = friendData.AsJEnumerable().OrderByDescending(item => item.First["score"]);
            // The limit is applied on the client after sorting, because every friend was fetched
            // individually.
            var list = GetUserInfoList(friends, limit);

            Debug.Log("top friend: " + (list.FirstOrDefault()?.firstName + " " + list.FirstOrDefault()?.lastName));

            return new AgentResponse() { succeeded = true, payload = list };
        }

        private void GetFriendInfo(string network, string id)
        {
            // Builds the same "/Score/network/network_id" path that SubmitScore writes for that
            // friend's user key.
            var request = GetWebRequest(string.Format("/Score/{0}/{1}_{2}", network, network, id), "GET").SendWebRequest();

            request.completed += f =>
            {
                // This callback owns disposal of the request, since no using block covers it.
                var response = JsonConvert.DeserializeObject<JObject>(request.webRequest.downloadHandler.text);
                request.webRequest.Dispose();
                if (response != null)
                    friendData.Add(id, response);
                friendRetrieved++;
            };
        }

        /// <summary>
        /// Turns sorted JProperty items into UserInfo entries in the same order. A limit of 0 means
        /// no cap. With limit 3, the loop stops right after the third entry is added.
        /// </summary>
        private List<UserInfo> GetUserInfoList(IOrderedEnumerable<JToken> list, int limit = 0)
        {
            var result = new List<UserInfo>();
            foreach (var item in list)
            {
                var i = (JObject)item.First;
                var user = new UserInfo
                {
                    socialId = i["uid"].ToString(),
                    score = (int)i["score"],
                    firstName = i["first_name"].ToString(),
                    lastName = i["last_name"].ToString(),
                    picture = new Texture2D(0, 0)
                };

                // The picture starts as an empty texture, which the profile picture loader is
                // given to fill.
                Social.GetProfilePicture(user.socialId, user.picture);
                result.Add(user);

                if (limit != 0 && result.Count == limit)
                    break;
            }

            return result;
        }

        public async Task<AgentResponse> SendGift(string receiverId, string network, string payload)
        {
            // Server time is fetched so that the cooldown comparison does not depend on the device
            // clock.
            var time = UnityWebRequest.Get("https://functions.example/timestamp").SendWebRequest();
            using var timeRequest = time.webRequest;

            while (!time.isDone)
                await Task.Delay(1000);

            if (time.webRequest.isNetworkError || time.webRequest.isHttpError)
            {
                Debug.Log(time.webRequest.error);
                return new AgentResponse() { succeeded = false };
            }

            var timestamp = (int)JsonConvert.DeserializeObject<JObject>(time.webRequest.downloadHandler.text)["timestamp"];

            // Reads the receiver's gifts from this sender only, filtered on the server by the
            // sender field.
            var getLastGift = GetWebRequest(string.Format("/Gift/{0}_{1}", network, receiverId), "GET",
                                            string.Format("orderBy=\"sender\"&equalTo=\"{0}\"&", Social.Info.userId)).SendWebRequest();
            using var lastGiftRequest = getLastGift.webRequest;

            while (!getLastGift.isDone)
                await Task.Delay(1000);

            var lastGift = JsonConvert.DeserializeObject<JObject>(getLastGift.webRequest.downloadHandler.text);

            // An empty result (no child properties) skips the cooldown check.
            if (lastGift != null && lastGift.Last != null)
            {
                // Sorting by nextTimestamp ascending makes the last entry the most recent
                // cooldown. For example, if that value is 1000 and the server time is 940, the
                // method fails with payload 60.
                var history = lastGift.AsJEnumerable().OrderBy(i => i.First["nextTimestamp"]).ToList();
                var lastGiftSent = (JObject)history[history.Count - 1].First;
                var remainingTime = int.Parse(lastGiftSent["nextTimestamp"].ToString()) - timestamp;
                if (remainingTime > 0)
                {
                    Debug.Log("send gift need to wait: " + remainingTime);
                    return new AgentResponse() { succeeded = false, payload = remainingTime };
                }
            }

            var gift = new JObject();
            gift["network"] = network;
            gift["receiver"] = receiverId;
            gift["sender"] = Social.Info.userId;
            gift["first_name"] = Social.Info.firstName;
            gift["last_name"] = Social.Info.lastName;
            gift["payload"] = payload;
            // Stores when this sender may gift this receiver again: server time plus the
            // configured delay.
            gift["nextTimestamp"] = timestamp + Local.GetConfig<SocialConfig>().giftDelay;
            gift["accept_status"] = "N";

            // POST makes the database generate a child key for the gift. GetGift later exposes
            // that key as requestId.
            var sendGift = GetWebRequest("/Gift/" + network + "_" + receiverId, "POST", null, gift.ToString()).SendWebRequest();
            using var giftRequest = sendGift.webRequest;

            while (!sendGift.isDone)
                await Task.Delay(1000);

            if (sendGift.webRequest.isNetworkError || sendGift.webRequest.isHttpError)
            {
                Debug.Log(sendGift.webRequest.error);
                return new AgentResponse() { succeeded = false };
            }

            var giftResponse = JsonConvert.DeserializeObject<JObject>(sendGift.webRequest.downloadHandler.text);

            Debug.Log("send gift response: " + giftResponse);

            // A payload of 0 tells the caller there is no remaining wait, matching the
            // remainingTime payload on the cooldown path.
            return new AgentResponse() { succeeded = true, payload = 0 };
        }

        public async Task<bool> GetGift()
        {
            // The list is cleared before the request, so it stays empty if the call fails.
            Social.Info.gifts.Clear();

            // Only gifts still marked "N" are returned. Gifts that UpdateGift has marked "Y" or
            // "I" no longer appear.
            var request = GetWebRequest("/Gift/" + userKey, "GET", "orderBy=\"accept_status\"&equalTo=\"N\"&").SendWebRequest();
            using var www = request.webRequest;

            while (!request.isDone)
                await Task.Delay(1000);

            if (request.webRequest.isNetworkError || request.webRequest.isHttpError)
            {
                Debug.Log(request.webRequest.error);
                return false;
            }

            var response = JsonConvert.DeserializeObject<JObject>(request.webRequest.downloadHandler.text);

            if (response != null)
            {
                var gifts = response.AsJEnumerable();

                foreach (var item in gifts)
                {
                    var i = (JObject)item.First;
                    var gift = new RequestInfo
                    {
                        requestId = i.Path,
                        senderId = i["sender"].ToString(),
                        payload = i["payload"].ToString(),
                        firstName = i["first_name"].ToString(),
                        lastName = i["last_name"].ToString(),
                        picture = new Texture2D(0, 0)
                    };

                    Social.GetProfilePicture(gift.senderId, gift.picture);
                    Social.Info.gifts.Add(gift);
                }
            }

            Debug.Log("get gift response: " + response);

            return true;
        }

        public async Task<bool> UpdateGift(bool accept, string requestId)
        {
            var apply = new JObject();
            // "Y" marks acceptance and "I" marks a declined gift. Either value removes the gift
            // from the "N" query in GetGift.
            apply["accept_status"] = accept ? "Y" : "I";

            var request = GetWebRequest("/Gift/" + userKey + "/" + requestId, "PATCH", null, apply.ToString()).SendWebRequest();
            using var www = request.webRequest;

            while (!request.isDone)
                await Task.Delay(1000);

            if (request.webRequest.isNetworkError || request.webRequest.isHttpError)
            {
                Debug.Log(request.webRequest.error);
                return false;
            }

            var response = JsonConvert.DeserializeObject<JObject>(request.webRequest.downloadHandler.text);

            Debug.Log("update gift response: " + response);

            return true;
        }

        /// <summary>
        /// Builds, but does not send, a request for the database (function false) or a cloud
        /// function (function true). Callers must call SendWebRequest and dispose the result.
        /// </summary>
        public static UnityWebRequest GetWebRequest(string path, string method, string query = null, string data = null, bool function = false)
        {
            string url = string.Empty;
            string logUrl = string.Empty;
            string db = Local.GetConfig<CloudConfig>().firebase.projectId;

            if (!function)
            {
                string secret = Local.GetConfig<CloudConfig>().firebase.secret;
                // The query is inserted before auth with nothing in between, so a non-null query
                // must end with "&". With a null query the URL ends in "?auth=...".
                url = string.Format("https://{0}.firebaseio.com{1}.json?{2}auth={3}", db, path, query, secret);
                // Same URL with the auth value masked, used only for logging.
                logUrl = string.Format("https://{0}.firebaseio.com{1}.json?{2}auth={3}", db, path, query, "***");
            }
            else
            {
                url = string.Format("https://us-central1-{0}.cloudfunctions.net{1}", db, path) +
                      (query != null ? string.Format("?{0}", query) : null);
                logUrl = url;
            }

            Debug.Log("create request: " + logUrl);

            UnityWebRequest request = new UnityWebRequest(url);

            request.method = method;

            if (method == "POST" || method == "PUT" || method == "PATCH")
            {
                // Replaces each quoted "sv.timestamp" value with Firebase's server-timestamp
                // placeholder. Data must not be null for these methods.
                data = data.Replace("\"sv.timestamp\"", "{\".sv\": \"timestamp\"}");
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
                request.SetRequestHeader("Content-Type", "application/json");
                if (method == "PATCH")
                {
                    // PATCH is sent as POST with an override header, which the REST interface
                    // treats as PATCH.
                    request.method = "POST";
                    request.SetRequestHeader("X-HTTP-Method-Override", "PATCH");
                }
            }
            else
                request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");

            // Buffers the response so callers can read downloadHandler.text after completion.
            request.downloadHandler = new DownloadHandlerBuffer();

            return request;
        }
    }
}
