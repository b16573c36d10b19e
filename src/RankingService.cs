/*
 * Builds leaderboards from Firebase Realtime Database scores stored under a caller-given path,
 * keyed by cloud user id. GetMyRank reads the current player's score and gets their rank from an
 * HTTP endpoint. GetFriendsRank and GetPlayersRank gather friends' or top players' scores and
 * profile data concurrently, add a copy of the player, sort by score descending and number the
 * entries with SetRank. The timestamp helpers turn server time from a second endpoint into
 * local-midnight Unix seconds. Every method shares the static root reference db.
 */
using Firebase.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorriLix;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public class UserInfo : NorriLix.UserInfo
{
    public string userName;
    public int rank;
    public Sprite spritePic;

    public UserInfo()
    {

    }

    /// <summary>
    /// Copies every listed field. The Sprite reference is shared, not duplicated. The lists use
    /// this copy, so SetRank writes ranks into it and not into the caller's object.
    /// </summary>
    public UserInfo(UserInfo userInfo)
    {
        userName = userInfo.userName;
        rank = userInfo.rank;
        spritePic = userInfo.spritePic;
        score = userInfo.score;
        socialId = userInfo.socialId;
        cloudId = userInfo.cloudId;
        firstName = userInfo.firstName;
        lastName = userInfo.lastName;
        picture = userInfo.picture;
    }
}

public class RankingService
{
    /// <summary>
    /// Resolved once during static initialisation and reused by every query.
    /// </summary>
    static DatabaseReference db = FirebaseDatabase.DefaultInstance.RootReference;

    #region DayOneTimestamp
    /// <summary>
    /// Returns the start of the month that contains server time. For example, a server time falling
    /// on local 15 March yields local midnight of 1 March.
    /// </summary>
    public static async Task<int> GetDayOneTimestamp()
    {
        int timestamp = await GetTimestamp();
        // The local calendar date of the server time, as GameManager keys the scores it writes.
        var dateTime = System.DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
        var firstDay = new System.DateTime(dateTime.Year, dateTime.Month, 1);
        // firstDay has Unspecified kind, so this DateTimeOffset constructor applies the device's
        // local offset; the result is local midnight of that date.
        return (int)(new System.DateTimeOffset(firstDay).ToUnixTimeSeconds());
    }
    #endregion

    #region TodayTimestamp
    public static async Task<int> GetTodayTimestamp()
    {
        int timestamp = await GetTimestamp();
        var dateTime = System.DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
        var today = new System.DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
        // Same local-offset conversion as for the month start, so this is local midnight of the
        // server time's local day.
        return (int)(new System.DateTimeOffset(today).ToUnixTimeSeconds());
    }
    #endregion


    #region GetMyRank
    /// <summary>
    /// The score is read from path/userId and defaults to 0 when absent. int.Parse requires the
    /// stored value to be integer text.
    /// </summary>
    public static async Task<UserInfo> GetMyRank(
        string path)
    {
        DataSnapshot snapshot = await
            db.Child(string.Format("{0}/{1}", path, NorriLix.Cloud.UserId)).GetValueAsync();


        UserInfo me = new UserInfo
        {
            cloudId =  NorriLix.Cloud.UserId,
            socialId = NorriLix.Social.Info.userId,
            firstName = NorriLix.Social.Info.firstName,
            lastName = NorriLix.Social.Info.lastName,
            userName = UserData.Instance.UserName,
            picture = NorriLix.Social.Info.picture,
            spritePic = UserData.Instance.ProfileSpr,
            score = snapshot.Value == null ? 0 :
                 int.Parse(snapshot.Value.ToString()) 
        };
        // The endpoint receives the user id and the leaderboard path under the field name
        // className.
        WWWForm form = new WWWForm();
        form.AddField("uid", Cloud.UserId);
        form.AddField("className", path);
        using var request = UnityWebRequest.Post("https://ranking-functions.example/getMyCurrentTopRank", form);
        var webRequest = request.SendWebRequest();
        // Polls every 50 ms so the caller yields instead of blocking while the request runs.
        while (!webRequest.isDone)
        {
            await Task.Delay(50);
        }
        // The response body must be plain integer text for this parse.
        me.rank = int.Parse(webRequest.webRequest.downloadHandler.text);
        return me;
    }
    #endregion

    #region GetFriendsRank
    public static async Task<List<UserInfo>> GetFriendsRank(string path, UserInfo me)
    {
        List<UserInfo> users = new List<UserInfo>();

        IEnumerable<Task> queries =
            NorriLix.Social.Info.friends.Select(async friend =>
            {
                    // A friend without a cloud id is looked up through the Facebook/{socialId}
                    // mapping. The id found is stored on the friend object, so later calls skip
                    // this lookup. Without a mapping the friend is left out.
                    if (friend.cloudId == null)
                    {
                        DataSnapshot friendSnapshot = await
                            db.Child(string.Format("Facebook/{0}", friend.socialId)).GetValueAsync();

                        if (friendSnapshot.Value != null)
                        {
                            friend.cloudId = friendSnapshot.Value.ToString();
                        }
                        else return;
                    }

                DataSnapshot snapshot = await
                    db.Child(string.Format("{0}/{1}", path, friend.cloudId)).GetValueAsync();

                DataSnapshot infoSnapshot = await
                    db.Child(string.Format("UserInfo/{0}", friend.cloudId)).GetValueAsync();

                // Friend entries get only a sprite, score and optional userName. cloudId and
                // socialId stay unset on them.
                UserInfo info = new UserInfo();

                info.spritePic =
                       await FacebookService.GetSpriteProfilePicture(friend.socialId);

                // A friend with no score under path counts as 0.
                info.score = int.Parse(snapshot.Value?.ToString() ?? "0");

                if (infoSnapshot.Child("userName").Exists)
                {
                    info.userName = infoSnapshot.Child("userName").Value.ToString();
                }

                users.Add(info);
            });

        await Task.WhenAll(queries);
        // The player is added after all lookups finish. Completion order does not matter because
        // the list is sorted next.
        users.Add(new UserInfo(me));
        // OrderByDescending is stable, so tied scores keep their insertion order.
        users = users.OrderByDescending(item => item.score).ToList();
        SetRank(users);
        return users;
    }
    #endregion

    #region GetPlayersRank
    public static async Task<List<UserInfo>> GetPlayersRank(string path, UserInfo me)
    {
        int limit = 100;

        List<UserInfo> users = new List<UserInfo>();

        // OrderByValue sorts ascending, so LimitToLast(100) keeps the 100 highest scores. Reading
        // them as a Dictionary drops that order, and the final sort restores it.
        DataSnapshot playersSnapshot = await db.Child(path).OrderByValue().LimitToLast(limit).GetValueAsync();
        Dictionary<string, object> players = playersSnapshot.Value as Dictionary<string, object>;

        if (players != null)
        {
            IEnumerable<Task> queries =
                players.Select(async player =>
                {
                    DataSnapshot snapshot = await
                        db.Child("UserInfo").Child(player.Key).GetValueAsync();

                    UserInfo info = new UserInfo
                    {
                        score = int.Parse(player.Value + string.Empty),
                        cloudId = player.Key,
                        socialId = snapshot.Child("uid").Value.ToString(),
                    };

                    if (snapshot.Child("userName").Value != null)
                    {
                        info.userName = snapshot.Child("userName").Value.ToString();
                    }
                    else if (snapshot.Child("first_name").Value != null && snapshot.Child("last_name").Value != null)
                    {
                        info.firstName = snapshot.Child("first_name").Value.ToString();
                        info.lastName = snapshot.Child("last_name").Value.ToString();
                        info.userName = string.Format("{0} {1}", info.firstName, info.lastName);
                    }

                    // Facebook accounts fetch their picture by social id. Others map the stored
                    // avatar key to a sprite, using P1 when no key is stored.
                    if (snapshot.Child("network").Value.ToString() == "Facebook")
                    {
                        info.spritePic =
                            await FacebookService.GetSpriteProfilePicture(info.socialId);
                    }
                    else
                    {
                        string profileImg = snapshot.Child("profileImg").Value != null ? 
                            snapshot.Child("profileImg").Value.ToString() : "P1";

                        info.spritePic = Footpath.Utils.GetAvatarSpriteByUserInfoData(profileImg);
                    }

                    users.Add(info);
                });

            await Task.WhenAll(queries);

            // When the player is already among the fetched entries, their database entry is kept
            // instead of me. If 100 entries came back without the player, the player is absent
            // from the result.
            bool contain = users.Exists(user => user.cloudId == NorriLix.Cloud.UserId);

            if (users.Count < limit && !contain)
            {
                users.Add(new UserInfo(me));
            }
        }
        else
        {
            // When nothing is stored under path, the list holds only the player.
            users.Add(new UserInfo(me));
        }

        users = users.OrderByDescending(item => item.score).ToList();
        SetRank(users);

        return users;
    }
    #endregion



    #region GetTimestamp
    /// <summary>
    /// Expects a JSON object whose timestamp field holds Unix seconds.
    /// </summary>
    private static async Task<int> GetTimestamp()
    {
        using var request = UnityWebRequest.Get("https://ranking-functions.example/timestamp");
        var webRequest = request.SendWebRequest();
        while (!webRequest.isDone)
        {
            await Task.Delay(50);
        }
        return (int)(JsonConvert.DeserializeObject<JObject>(webRequest.webRequest.downloadHandler.text))["timestamp"];
    }
    #endregion

    #region SetRank
    /// <summary>
    /// Assigns dense ranks to a list already sorted by descending score. Rank increases only when
    /// the score drops, so scores 50, 50, 30 and 10 get ranks 1, 1, 2 and 3. min starts at
    /// int.MaxValue so that the first user receives rank 1.
    /// </summary>
    private static void SetRank(List<UserInfo> users)
    {
        int min = int.MaxValue;
        int rank = 0;
        foreach (var user in users)
        {
            if (min > user.score)
            {
                rank++;
                min = user.score;
            }
            user.rank = rank;
        }
    }
    #endregion
}
