/*
 * Loads the user's daily-mission state and raises events for the view. A server timestamp is
 * fetched first and turned into the start of the current day, which keys everything else: the
 * Firebase read of the user's best score under Score/Daily/Best/{day}/{user id}, the HTTP request
 * for the user's rank, and the check that resets the play limit when the stored day differs.
 * Loading a score therefore has to follow a time fetch. Starting a game refreshes the day, spends
 * one play and raises WillStartGame and DidStartGame around the scene load. Each event is an
 * optional UnityAction field that is only invoked when something is attached.
 */
using System;
using System.Collections;
using Firebase.Database;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class DailyMissionUIPanel : BasePanelUI {
    public UnityAction WillCheckReward;

    public UnityAction WillLoadData;
    public UnityAction<int,int> OnUpdateMyScore;
    public UnityAction DidLoadData;
    public UnityAction OnUpdateLimitPlay;
    public UnityAction WillStartGame, DidStartGame;
    /// <summary>
    /// Start-of-day timestamp used in the database path and compared with the profile's stored day;
    /// stays 0 until a time fetch succeeds.
    /// </summary>
    private int _timeStampFirstTimeOfDay;
    public DatabaseReference _databaseReference;
    public DateTime dateTimeEndDailyMissionFromLocal;
    public UserData.ScoreData MyScoreData {
        get;
        private set;
    }

    /// <summary>
    /// Initialized is set at once, while the time fetch, score load and hiding of the panel finish
    /// later in coroutines.
    /// </summary>
    public override void Init() {
        _databaseReference = FirebaseDatabase.DefaultInstance.RootReference;
        StartCoroutine(GetTimeStampFirstTimeOfDay(() => {
            StartCoroutine(GetTimeInitCallback());
        }));
        Initialized = true;
    }

    private IEnumerator GetTimeInitCallback() {
        yield return StartCoroutine(LoadDataMyScore());
        SetPanelActive(false);
    }

    public void LoadDataScoreDailyMission(UnityAction<string> callback) {
        if(WillLoadData != null)
            WillLoadData();
        StartCoroutine(LoadDataScoreDailyMissionCoroutine(callback));
    }
    IEnumerator LoadDataScoreDailyMissionCoroutine(UnityAction<string> callback) {
        // The day must be fetched first because the score path and the limit check both read it.
        yield return StartCoroutine(GetTimeStampFirstTimeOfDay()); 
        yield return StartCoroutine(LoadDataMyScore());
        yield return StartCoroutine(CheckLimitPlay());
        if(callback != null)
            callback(string.Empty);
    }

    private IEnumerator CheckLimitPlay() {
        // A stored day that differs from the current one means a new day, so plays are reset
        // before the view is told to refresh.
        if(_timeStampFirstTimeOfDay != UserData.Instance.DailyMissionProfile.timeStamp) {
            UserData.Instance.ResetLimitPlayDailyMission();
        }
        if(OnUpdateLimitPlay != null)
            OnUpdateLimitPlay();
        yield return null;
    }

    private IEnumerator LoadDataMyScore() {
        int bestScore = 0;
        int rankBest = 0;
        var taskBest = _databaseReference.Child("Score").Child("Daily").Child("Best")
        .Child($"{_timeStampFirstTimeOfDay}").Child(NorriLix.Cloud.UserId).GetValueAsync();

        Debug.Log(_timeStampFirstTimeOfDay);
        // The Firebase task is polled once per frame so the coroutine does not block the main
        // thread.
        while(!taskBest.IsCompleted) {
            yield return null;
        }
        // If the read fails, the score stays 0 like a missing entry.
        if(taskBest.IsFaulted || taskBest.IsCanceled) {
            Debug.LogError("Can't load daily best score");
        }else {
            // An absent value gives 0; a present one is parsed from its string form, e.g. "1520"
            // gives 1520.
            bestScore = taskBest.Result.Value != null ? int.Parse(taskBest.Result.Value.ToString()) : 0;
        }

        WWWForm form = new WWWForm();
        form.AddField("uid", NorriLix.Cloud.UserId);
        // className carries the same day path as the database read, so the rank matches the score
        // just fetched.
        form.AddField("className",$"Score/Daily/Best/{_timeStampFirstTimeOfDay}");

        using UnityWebRequest wwwRequestBestScore = UnityWebRequest.Post("https://game-functions.example/getMyCurrentTopRank", form);
        yield return wwwRequestBestScore.SendWebRequest();

        if(wwwRequestBestScore.isNetworkError || wwwRequestBestScore.isHttpError) {
            Debug.Log(wwwRequestBestScore.error);
        }else {
            // The response body is read as a bare integer; on a request error the rank stays 0.
            rankBest = int.Parse(wwwRequestBestScore.downloadHandler.text);
        }
        // Stored before the events fire so handlers can read MyScoreData.
        MyScoreData = new UserData.ScoreData {
            rank =  rankBest,
            score = bestScore
        };
        if(OnUpdateMyScore != null)
            OnUpdateMyScore(bestScore,rankBest);
        if(DidLoadData != null) 
            DidLoadData();
    }

    IEnumerator GetTimeStampFirstTimeOfDay (UnityAction callback = null) {
        using UnityWebRequest www = UnityWebRequest.Get("https://time-functions.example/timestamp");
        yield return www.Send();
        // A failed request keeps the day last fetched and still calls back.
        if(www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            if(callback != null)
                callback();
            yield break;
        }
        // The body is deserialized, turned back into text and parsed as a JObject, whose
        // "timestamp" field gives the current time in seconds.
        JObject timeResult = JObject.Parse(JsonConvert.DeserializeObject(www.downloadHandler.text).ToString());
        int now= (int)timeResult["timestamp"];
        _timeStampFirstTimeOfDay = GameManager.Instance.GetTimeStampFirstTimeOfDay(now);
        // The mission ends one day after the local time of the day start.
        dateTimeEndDailyMissionFromLocal = Footpath.Utils.GetDateTimeByLocal(_timeStampFirstTimeOfDay).AddDays(1);
        if(callback != null) 
           callback();
    }

    public void ClickPlayDailyMission() {
        // With plays left the game starts; at zero the ads panel opens instead.
        if(UserData.Instance.DailyMissionProfile.playLimit > 0) {
            StartGameDailyMission();
        }else {
            MainUIManager.Instance.dailyMissionAdsUI.SetPanelActive(true);
        }
    }

    public void StartGameDailyMission() {
        if(WillStartGame != null)
            WillStartGame();
        StartCoroutine(StartGameDailyMissionCoroutine());
    }

    private IEnumerator StartGameDailyMissionCoroutine() {
        // The day is refreshed before a play is spent, so the decrease is recorded against the
        // current day.
        yield return StartCoroutine(GetTimeStampFirstTimeOfDay());
        UserData.Instance.DecreaseLimitPlay(_timeStampFirstTimeOfDay);
        StartGame();
    }

    private async void StartGame() {
        await MainUIManager.Instance.mainMenu.PlayGame(2);
        // The panel hides and DidStartGame fires only after PlayGame(2) completes.
        SetPanelActive(false);
        if(DidStartGame != null)
            DidStartGame();
    }

    public void ClickInfoDetail() {
        MainUIManager.Instance.infoUI.SetInfo(InformationPopup.TypeInfo.DAILYMISSION);
        MainUIManager.Instance.infoUI.SetPanelActive(true);
    }
}
