/*
 * Persistent singleton that holds the player's profiles, money, name, avatar, monthly scores and
 * daily-mission reward state. Profiles load lazily from Local. SaveProfile writes to Cloud when
 * the player is logged in and to Local otherwise, then re-reads the player and character profiles
 * and rebuilds the character lookup. Init must run before GetUserData, because the Firebase root
 * reference it sets is used by the user-info and score loads. Server time comes from a timestamp
 * service and is cut to local midnight or to the first of the month, which keys daily rewards and
 * monthly score paths.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Firebase;
using Firebase.Database;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using NorriLix;
using System.Security.Cryptography;
using UnityEngine.Events;
using UnityEngine.Networking;

public class UserData : MonoBehaviour
{
    private static UserData instance;
    private PlayerProfile _playerProfile;
    private CharacterProfile _characterProfile;
    private DailyMissionProfile _dailyMissionProfile;

    /// <summary>
    /// Maps each character id to its data. AddDictProfileData rebuilds it, so it stays empty until
    /// Init or SaveProfile runs.
    /// </summary>
    private Dictionary<string, CharacterData> _CharacterDictByID = new Dictionary<string, CharacterData>();

    /// <summary>
    /// Raised with the new balance after each Buy or AddMoney, whether or not the change was saved.
    /// </summary>
    public UnityAction<double> OnMoneyChanged;
    public UnityAction<string> OnNameChanged;
    public UnityAction OnClaimReward;

    public DatabaseReference db;
    public static UserData Instance => instance;
    public TypeUser typeUser;

    public PlayerProfile PlayerProfile
    {
        get
        {
            // The profile is cached after the first read; ResetProfile nulls the cache so the next
            // access reloads it.
            if (_playerProfile == null)
                _playerProfile = Local.GetProfile<PlayerProfile>();
            return _playerProfile;
        }
    }
    public CharacterProfile CharacterProfile
    {
        get
        {
            if (_characterProfile == null)
                _characterProfile = Local.GetProfile<CharacterProfile>();
            return _characterProfile;
        }
    }

    public DailyMissionProfile DailyMissionProfile
    {
        get
        {
            if (_dailyMissionProfile == null)
                _dailyMissionProfile = Local.GetProfile<DailyMissionProfile>();
            return _dailyMissionProfile;
        }
    }

    public Dictionary<string, CharacterData> CharacterDictByID
    {
        get { return _CharacterDictByID; }
    }

    /// <summary>
    /// Only LoadMyScore sets these, so both are null until it finishes.
    /// </summary>
    public ScoreData BestScoreData { get; private set; }
    public ScoreData TotalScoreData { get; private set; }

    /// <summary>
    /// Set by CheckRewardDailyMission and cleared when a reward is claimed.
    /// </summary>
    public bool HaveRewardDailyMission { get; private set; }

    public string UserName { get; private set; }
    public Sprite ProfileSpr { get; private set; }

    public UnityAction<Sprite> OnProfileSprChanged;
    public string IDProfilePicture { get; private set; }

    public Sprite FacebookSpr { get; private set; }

    public class ScoreData
    {
        public int score;
        public int rank;
    }

    public void UpdateName(string userName)
    {
        UserName = userName;
        OnNameChanged?.Invoke(UserName);
    }

    private void Awake()
    {
        // The first instance survives scene loads, and any later copy destroys its own GameObject
        // so that Instance stays unique.
        if (Instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Init()
    {
        // Reads CharacterProfile.characters, which the property loads from Local on first use.
        AddDictProfileData();
        db = FirebaseDatabase.DefaultInstance.RootReference;
    }

    private void AddDictProfileData()
    {
        _CharacterDictByID.Clear();
        foreach (var item in CharacterProfile.characters)
        {
            // Dictionary.Add throws ArgumentException if two characters share an id.
            _CharacterDictByID.Add(item.id, item);
        }
    }
    public void SaveProfile()
    {
        if (NorriLix.Social.Info.loggedIn)
        {
            Cloud.SaveProfile();
        }
        else
        {
            Local.SaveProfile();
        }
        // After saving, only the player and character caches are re-read from Local; the daily
        // mission cache keeps its current object.
        _characterProfile = Local.GetProfile<CharacterProfile>();
        _playerProfile = Local.GetProfile<PlayerProfile>();
        AddDictProfileData();
    }
    public void Buy(double price)
    {
        // No balance check happens here, so the caller decides whether the price is affordable;
        // the new balance is saved at once.
        PlayerProfile.money -= price;
        SaveProfile();
        OnMoneyChanged?.Invoke(PlayerProfile.money);
    }

    public void AddMoney(double price, bool needSave = false)
    {
        PlayerProfile.money += price;
        // Without needSave the new balance stays only in memory until something else calls
        // SaveProfile.
        if (needSave)
        {
            SaveProfile();
        }
        OnMoneyChanged?.Invoke(PlayerProfile.money);
    }

    public void GetRewardDailyMission(double price, UnityAction callback)
    {
        // A zero or negative price pays nothing; the round is closed either way.
        if (price > 0)
        {
            // AddMoney does not save here, but UpdateRoundDailyMission below calls SaveProfile,
            // which also stores the new balance.
            AddMoney(price);
            Debug.Log("Received money from daily mission : " + price);
        }
        // A stored timestamp of 0 makes the next CheckRewardDailyMission report no reward without
        // any network call.
        UpdateRoundDailyMission(0);
        HaveRewardDailyMission = false;
        OnClaimReward?.Invoke();
        callback?.Invoke();
    }

    public async Task GetUserData()
    {
        // Both loads read from db, so Init must have run first.
        await LoadUserInfoData();
        await LoadMyScore();
    }
    public static readonly string KeyTypeLogin = "TypeLogin";

    public void DecreaseLimitPlay(double timeStamp)
    {
        // The limit stops at 0 and never goes negative, and the timestamp is stored in either
        // case.
        if (DailyMissionProfile.playLimit > 0)
        {
            DailyMissionProfile.playLimit--;
        }
        DailyMissionProfile.timeStamp = timeStamp;
        Debug.Log("Decrease Limit play Daily Mission");
        SaveProfile();
    }

    async Task LoadUserInfoData()
    {
        Debug.LogFormat("Load User info data : UserInfo/{0}", Cloud.UserId);
        var snapshot = await db.Child(string.Format("UserInfo/{0}", Cloud.UserId)).GetValueAsync();
        var datas = snapshot.Value as Dictionary<string, object>;
        // Any network value other than "Facebook" counts as a device login. A missing "network" or
        // "uid" key throws KeyNotFoundException.
        typeUser = datas["network"].ToString() == "Facebook" ? TypeUser.FACEBOOK : TypeUser.DEVICE;
        UserName = datas.ContainsKey("userName") ? datas["userName"].ToString() : string.Empty;
        // The default ids follow the prefix rules of GetAvatarSpriteByUserInfoData: "P1" for
        // device users and "FB" for Facebook users.
        IDProfilePicture = datas.ContainsKey("profileImg") ? datas["profileImg"].ToString() : (typeUser == TypeUser.DEVICE ? "P1" : "FB");

        if (typeUser == TypeUser.FACEBOOK)
        {
            // Loaded before UpdateProfileSprite runs, because an id starting with "F" resolves to
            // FacebookSpr.
            FacebookSpr = await FacebookService.GetSpriteProfilePicture(datas["uid"].ToString(), null);
        }
        else
        {
            FacebookSpr = null;
        }
        UpdateProfileSprite(IDProfilePicture);

        Debug.Log(string.Format("uid : {0}, username: {1}", datas["uid"], UserName));
    }

    public void UpdateProfileSprite(string id)
    {
        IDProfilePicture = id;
        ProfileSpr = Footpath.Utils.GetAvatarSpriteByUserInfoData(IDProfilePicture);
        OnProfileSprChanged?.Invoke(ProfileSpr);
    }

    async Task LoadMyScore()
    {
        string url = "https://time-service.example/timestamp";
        using UnityWebRequest www = UnityWebRequest.Get(url);
        UnityWebRequestAsyncOperation uwr = www.SendWebRequest();
        // Checks isDone every 50 ms and yields between checks until the request completes.
        while (!uwr.isDone)
        {
            await Task.Delay(50);
        }
        // The month key is local midnight on the first day of the month that holds the server
        // time, so the score reads and rank requests below all use the same monthly bucket.
        int timestampNow = (int)JsonConvert.DeserializeObject<JObject>(uwr.webRequest.downloadHandler.text)["timestamp"];
        int firstDayOfMonthTimestamp = GetTimeStampFirstDayOfMonth(timestampNow);
        var bestSnapshot = await db.Child(string.Format("Score/Monthly/Best/{0}/{1}", firstDayOfMonthTimestamp, Cloud.UserId)).GetValueAsync();
        // A missing entry means no score yet this month and is read as 0.
        int score = (bestSnapshot.Value != null) ? int.Parse(bestSnapshot.Value.ToString()) : 0;
        var totalSnapshot = await db.Child(string.Format("Score/Monthly/Total/{0}/{1}", firstDayOfMonthTimestamp, Cloud.UserId)).GetValueAsync();
        int totalScore = (totalSnapshot.Value != null) ? int.Parse(totalSnapshot.Value.ToString()) : 0;

        string apiGetMyCurrentTopRank = "https://rank-service.example/getMyCurrentTopRank";
        WWWForm form = new WWWForm();
        form.AddField("uid", Cloud.UserId);
        // The rank service receives the same database path as the score read above, and its
        // plain-text reply is parsed as the rank.
        form.AddField("className", "Score/Monthly/Total/" + firstDayOfMonthTimestamp);
        using UnityWebRequest wwwTotalRank = UnityWebRequest.Post(apiGetMyCurrentTopRank, form);
        UnityWebRequestAsyncOperation uwrTotalRank = wwwTotalRank.SendWebRequest();
        while (!uwrTotalRank.isDone)
        {
            await Task.Delay(50);
        }
        int totalRank = int.Parse(uwrTotalRank.webRequest.downloadHandler.text);

        form = new WWWForm();
        form.AddField("uid", Cloud.UserId);
        form.AddField("className", "Score/Monthly/Best/" + firstDayOfMonthTimestamp);
        using UnityWebRequest wwwBestRank = UnityWebRequest.Post(apiGetMyCurrentTopRank, form);
        UnityWebRequestAsyncOperation uwrBestRank = wwwBestRank.SendWebRequest();
        while (!uwrBestRank.isDone)
        {
            await Task.Delay(50);
        }
        int rank = int.Parse(uwrBestRank.webRequest.downloadHandler.text);

        // Both results are assigned only after every request has finished, so an exception earlier
        // leaves the previous values in place.
        BestScoreData = new ScoreData { score = score, rank = rank };
        TotalScoreData = new ScoreData { score = totalScore, rank = totalRank };
    }

    public int GetTimeStampFirstDayOfMonth(int now)
    {
        var currentDateTime = Footpath.Utils.UnixTimeStampToDateTime(now);
        // The new DateTime has Kind Unspecified, which ConvertTimeToUtc treats as local time.
        // Example: in a UTC time zone, a now that lies 8 days, 1 h 46 min 40 s into its month
        // returns now minus 697600.
        DateTime firstDay = new DateTime(currentDateTime.Year, currentDateTime.Month, 1);
        return (int)Footpath.Utils.DateTimeToUnixTimestamp(firstDay);
    }
    public async Task CheckRewardDailyMission()
    {
        // Zero means no round is pending, for example right after GetRewardDailyMission has reset
        // it.
        if (DailyMissionProfile.timeStamp == 0)
        {
            HaveRewardDailyMission = false;
            return;
        }
        string url = "https://time-service.example/timestamp";
        using UnityWebRequest www = UnityWebRequest.Get(url);
        UnityWebRequestAsyncOperation uwr = www.SendWebRequest();
        while (!uwr.isDone)
        {
            await Task.Delay(50);
        }
        // A failed request leaves HaveRewardDailyMission as it was.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            return;
        }
        int timestampNow = (int)JsonConvert.DeserializeObject<JObject>(uwr.webRequest.downloadHandler.text)["timestamp"];
        int todayTimestamp = GetTimeStampFirstTimeOfDay(timestampNow);
        // A reward is due whenever the stored timestamp differs from the start of the current
        // local day.
        HaveRewardDailyMission = !(DailyMissionProfile.timeStamp == todayTimestamp);
    }
    public int GetTimeStampFirstTimeOfDay(int now)
    {
        var currentDateTime = Footpath.Utils.UnixTimeStampToDateTime(now);
        // Example in a UTC time zone: now = 90000 gives 86400, the midnight before it.
        DateTime startOfDay = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day);
        Debug.Log(string.Format("{0} : {1}", currentDateTime, startOfDay));
        return (int)Footpath.Utils.DateTimeToUnixTimestamp(startOfDay);
    }

    public void UpdateRoundDailyMission(double timeStamp)
    {
        DailyMissionProfile.timeStamp = timeStamp;
        SaveProfile();
        Debug.Log("Update round daily mission");
    }
    public void ResetLimitPlayDailyMission()
    {
        // Refills the limit to the daily maximum configured on GameManager.
        DailyMissionProfile.playLimit = GameManager.Instance.DailyMissionConfig.maxPlayLimitPerDay;
        SaveProfile();
        Debug.Log("Reset limit play daily mission");
    }

    public void ResetProfile()
    {
        // Nulling the caches makes each property reload from Local after Local.ResetProfile. The
        // character dictionary is not rebuilt here.
        _playerProfile = null;
        _characterProfile = null;
        _dailyMissionProfile = null;
        Local.ResetProfile();
    }

    public enum TypeUser
    {
        FACEBOOK, DEVICE
    }
}
