/*
 * Runs one play session from start to result screen. Start sets up ad chances from Remote Config,
 * then on the next frame calls Init(false) with input off. StartGame turns on input and the
 * countdown, and Update calls GameOver(false) when time runs out. GameOver updates the profile and
 * starts one or two score submissions to Firebase Realtime Database, each bucketed by a server
 * timestamp. Each submission reports to CallbackSaveScore, and once all have reported the ranking
 * loads, a lose ad may play, and then the continue panel or the result view opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using NorriLix;
using Firebase.Analytics;
using Firebase.Database;
using Firebase;
using Firebase.RemoteConfig;
using I2.Loc;
using Footpath;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Threading.Tasks;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Awake sets this with no guard, so the GameManager that woke last replaces any earlier one.
    /// </summary>
    public static GameManager Instance { get; private set; }
    /// <summary>
    /// playAgain and mode are static, so they outlive the "Loading" scene load started by PlayAgain
    /// and StartGameDailyMissionCoroutine.
    /// </summary>
    public static bool playAgain = false;
    public Dictionary<string, Character> CharacterDataDictByID
    {
        get
        {
            // Built on first read from CharacterConfig. If the config has no characters, the
            // dictionary stays empty and the loop runs again on every read. Two characters with
            // the same id make Dictionary.Add throw.
            if (_characterDataDictByID.Count <= 0)
            {
                foreach (var character in CharacterConfig.characters)
                {
                    _characterDataDictByID.Add(character.id, character);
                }
            }

            return _characterDataDictByID;
        }
    }
    public CharacterConfig CharacterConfig
    {
        get
        {
            // Loaded once and cached. A null result is not cached, so the next read calls
            // Local.GetConfig again; the other three config properties behave the same way.
            if (_characterConfig == null)
            {
                _characterConfig = Local.GetConfig<CharacterConfig>();
            }

            return _characterConfig;
        }
    }

    public ShopConfig ShopConfig
    {
        get
        {
            if(_shopConfig == null)
            {
                _shopConfig = Local.GetConfig<ShopConfig>();
            }

            return _shopConfig;
        }
    }

    public DailyMissionConfig DailyMissionConfig
    {
        get
        {
            if (_dailyMissionConfig == null)
            {
                _dailyMissionConfig = Local.GetConfig<DailyMissionConfig>();
            }

            return _dailyMissionConfig;
        }
    }

    public InformationConfig InformationConfig
    {
        get
        {
            if (_informationConfig == null)
            {
                _informationConfig = Local.GetConfig<InformationConfig>();
            }

            return _informationConfig;
        }
    }

    public bool isPlaying
    {
        get
        {
            // Read only; Update decrements the timer only while this is true.
            return _isPlaying;
        }
    }

    [Header("Setting")]
    [SerializeField]
    private int _maxTime = 30;    
    [SerializeField, Range(0, 1)]
    private float chanceAdLose = 0.25f;
    [SerializeField, Range(0, 1)]
    private float chanceAdContinue = 0.25f;
    [SerializeField, Range(0, 1)]
    private float chanceAdRetry = 0.25f;
    public UnityAction OnActiveGameplayPanel;
    public UnityAction<float, float> OnTimeUpdate;
    public UnityAction OnTimeOut;
    public UnityAction OnShowResult;
    public enum Mode
    {
        QUICKPLAY,
        DAILY
    }
    public static Mode mode;

    public Mode gameMode = Mode.QUICKPLAY;

    public InputController inputCtrl;
    public Player player;
    public StarterBlock blockStarter;
    public BlockGenerator blockGenerator;
    public ObstacleListManager obstacleListManager;
    public ObstacleGenerator obstacleGenerator;
    public StaminaCharacter staminaCharacter;
    public CameraShaker cameraShaker;
    public Optimizer optimizer;
    
    [Header("UI")]
    public ResultView resultView;
    public ResultDailyView resultDailyView;
    public AlertPanelUI alertPanelUI;
    [SerializeField]
    private ContinuePanelUI continuePanel;
    [SerializeField]
    private GamePlayDailyMissionAdUIPanel dailyMissionAdPanel;
    [Header("Ad Setting")]
    const string ADLOSE = "ad_lose";
    const string ADCONTINUE = "ad_continue";
    const string ADRETRY = "ad_retry";
    const string TermTimeout = "timeout";
    [Header("Debug")]
    [SerializeField]
    private float _cntTime;

    public List<Transform> trackList;

    private Dictionary<string, Character> _characterDataDictByID = new Dictionary<string, Character>();

    private CharacterConfig _characterConfig;
    private ShopConfig _shopConfig;
    private DailyMissionConfig _dailyMissionConfig;
    private InformationConfig _informationConfig;
    private bool _isPlaying;

    /// <summary>
    /// How many score submissions must call back before the result loads: two for quick play
    /// (monthly total and monthly best), one for daily (daily best).
    /// </summary>
    private readonly int _countSaveDataQuickPlay = 2;
    private readonly int _countSaveDataDaily = 1;
    private DatabaseReference _databaseReference;

    private int _countSaveData;
    private int _currentCountSaveData;
    /// <summary>
    /// Distance already added to the totals in this session. Continue keeps it, so a second
    /// GameOver adds only the new part.
    /// </summary>
    private float _countedDistance;
    private bool gameOverByDead;

    /// <summary>
    /// Start of the current day as a Unix timestamp, fetched from the server. It stays 0 until a
    /// fetch succeeds.
    /// </summary>
    private int timeStampFirstTimeOfDay;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Remote Config defaults are set before anything else, and one frame passes before Init runs
    /// with input off.
    /// </summary>
    IEnumerator Start()
    {
        SetupRemoteConfig();

        yield return null;
        
        Init(false);
    }

    /// <summary>
    /// Refills the timer and runs each component's Init in a fixed order. startGame decides whether
    /// input and the countdown start at once.
    /// </summary>
    public void Init(bool startGame)
    {
        // The submission coroutines read this reference, so they need Init to have run first.
        _databaseReference = FirebaseDatabase.DefaultInstance.RootReference;

        _cntTime = _maxTime;

        blockGenerator.Init();
        obstacleListManager.Init();
        player.Init();
        inputCtrl.Init();
        staminaCharacter.Init();
        dailyMissionAdPanel.Init();
        blockStarter.Init();
        
        if (startGame)
        {
            inputCtrl.Enable();
            _isPlaying = true;
        }
        else
        {
            inputCtrl.Disable();
            _isPlaying = false;
        }
    }

	public void StartGame()
	{
        inputCtrl.Enable();
        obstacleGenerator.Init();

        _isPlaying = true;

        string characterIDCurrent = UserData.Instance.PlayerProfile.characterIDCurrent;
        // The out-of-stamina flag comes from stamina before the decrease on the next line. Stamina
        // 1 lets the run start normally, and only then drops to 0. A missing character id makes
        // the dictionary indexer throw.
        player.SetOutOfStamina(UserData.Instance.CharacterDictByID[characterIDCurrent].currentStamina <= 0);
        staminaCharacter.DecreaseStamina(characterIDCurrent);

        SoundManager.Instance.ChangeBGM(BGMType.GAMEPLAY);
        MainUIManager.Instance.compareRanking.SetPanelActive(true);
        optimizer.CheckQuaility();
        
    }

    public void ActivePanelGameplay()
    {
        if (OnActiveGameplayPanel != null)
        {
            OnActiveGameplayPanel();
        }
    }

    public async void GameOver(bool isDead = true)
    {
        gameOverByDead = isDead;

        _isPlaying = false;

        SoundManager.Instance.StopBGM();
        inputCtrl.Disable();
       
        // A continued game ends again: only the distance not counted yet goes to the total.
        float counted = _countedDistance;
        // Remember the old counted distance first, so the quick-play total adds only the
        // difference. Example: the first end at 120, then a continue and an end at 200: counted is
        // 120 and the total grows by 80.
        _countedDistance = player.distance;

        if(gameMode == Mode.QUICKPLAY)
        {
            if (UserData.Instance.PlayerProfile.bestDistance < player.distance)
            {
                UserData.Instance.PlayerProfile.bestDistance = player.distance;
            }

            UserData.Instance.PlayerProfile.totalDistance += player.distance - counted;
        }
        
        // Reset before the submissions start, because each of their callbacks increments it.
        _currentCountSaveData = 0;

        _countSaveData = gameMode == Mode.QUICKPLAY ? _countSaveDataQuickPlay : _countSaveDataDaily;

        switch (gameMode)
        {
            case Mode.QUICKPLAY:
                // Each distance is truncated to int on its own: 200.7 and 120.4 give 200 - 120 =
                // 80.
                SubmitScoreTotalMonthly((int)player.distance - (int)counted);
                SubmitBestScoreMonthly((int)player.distance);
                break;
            case Mode.DAILY:
                SubmitBestScoreDaily((int)player.distance);
                break;
            default:
                break;
        }

        // The profile goes to the cloud when logged in, otherwise to local storage. The loading
        // panel opened here closes in LoadScoreDataForResultCallback.
        if (NorriLix.Social.Info.loggedIn)
        {
            Cloud.SaveProfile();
        }
        else
        {
            Local.SaveProfile();
        }

        LoadingClockPanel.Instance.Open();
    }

    /// <summary>
    /// The submission lambdas call this on success and on failure alike, so a failed save still
    /// counts toward _countSaveData. The ranking load starts only after the last expected callback
    /// arrives.
    /// </summary>
    void CallbackSaveScore()
    {
        _currentCountSaveData++;
        if (_currentCountSaveData >= _countSaveData)
        {
            Debug.Log("Save data score done");
            switch (gameMode)
            {
                case Mode.QUICKPLAY:
                    StartCoroutine(resultView.LoadMyScoreData(LoadScoreDataForResultCallback));
                    break;
                case Mode.DAILY:
                    StartCoroutine(resultDailyView.LoadMyDailyRankingCoroutine(LoadScoreDataForResultCallback));
                    break;
                default:
                    break;
            }
        }
    }

    private void LoadScoreDataForResultCallback(bool success)
    {
        LoadingClockPanel.Instance.Close();
        // The success flag is ignored: the panel closes and the ad step runs either way.
        StartCoroutine(ShowLoseAd());
    }

    IEnumerator ShowLoseAd()
    {
        // The ad is skipped if ads were removed, no ad is ready, or the roll is above
        // chanceAdLose; the result check then runs at once.
        if (UserData.Instance.PlayerProfile.removeAd || !Ad.Ready() || UnityEngine.Random.value > chanceAdLose)
        {
            CheckToShowResult();
            yield break;
        }
        
        // Game time is paused while the ad plays and set back to 1 afterwards, whether or not an
        // agent was returned.
        Time.timeScale = 0;
        var agent = Ad.ShowCoroutine();
        if (agent != null)
        {
            yield return StartCoroutine(agent.ShowCoroutine());
            yield return null;
        }
        Time.timeScale = 1;

        CheckToShowResult();
    }

    /// <summary>
    /// Task.Delay counts real time and ignores timeScale. A death waits 2 seconds. A timeout waits
    /// 0.5 seconds and then shows an alert first. In both paths the continue panel appears only if
    /// it has not been used yet; otherwise the result opens.
    /// </summary>
    private async void CheckToShowResult()
    {
        if (gameOverByDead)
        {
            await Task.Delay(2000);
            if(continuePanel.used)
            {
                OpenResult();
            }
            else
            {
                continuePanel.SetPanelActive(true);
            }
        }
        else
        {
            await Task.Delay(500);

            OpenAlertPanelForTimeOut();
        }

    }

    private async void OpenAlertPanelForTimeOut()
    {
        SoundManager.Instance.PlaySFX(SFXType.LOSE);
        alertPanelUI.OpenAlert(LocalizationManager.GetTranslation(TermTimeout), sec: 2f);
        // Waits slightly longer than the alert's 2 seconds, so the panel opens after the alert.
        await Task.Delay(2020);
        if (continuePanel.used)
        {
            OpenResult();
        }
        else
        {
            continuePanel.SetPanelActive(true);
        }
    }

    public void SubmitScoreTotalMonthly(int scoreTotal)
    {
        StartCoroutine(SubmitScoreTotalMonthlyCoroutine(scoreTotal, (success) => 
        {
            CallbackSaveScore();
            return;
        }));
    }

    public void SubmitScoreTotalMonthly(int score, UnityAction<bool> callback)
    {
        StartCoroutine(SubmitScoreTotalMonthlyCoroutine(score, callback));
    }

    /// <summary>
    /// Fetches the server time, picks the month bucket, reads the stored total, adds scoreTotal to
    /// it, and writes the sum back. Every path ends in a callback with true or false.
    /// </summary>
    private IEnumerator SubmitScoreTotalMonthlyCoroutine(int scoreTotal, UnityAction<bool> callBack)
    {
        using UnityWebRequest www = UnityWebRequest.Get("https://functions.example/timestamp");
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            callBack?.Invoke(false);
            yield break;
        }
        // Expects a JSON body with an integer "timestamp" field in Unix seconds.
        int now = JsonConvert.DeserializeObject<JObject>(www.downloadHandler.text)["timestamp"].ToObject<int>();

        int timeStampFirstDayOfMonth = GetTimeStampFirstDayOfMonth(now);

        int currentScore = 0;
        var task = _databaseReference.Child("Score").Child("Monthly").Child("Total").Child(timeStampFirstDayOfMonth.ToString()).Child(Cloud.UserId).GetValueAsync();

        // Polls the Firebase task once per frame, so the coroutine waits without blocking the main
        // thread.
        while (!task.IsCompleted)
        {
            if(task.IsFaulted)
            {
                Debug.Log("task faulted");
            }
            yield return null;
        }

        if(task.IsFaulted)
        {
            Debug.LogError("Can't save data total score monthly");
            callBack?.Invoke(false);
            yield break;
        }

        if (task.IsCompleted)
        {
            DataSnapshot snapshot = task.Result;
            if (snapshot.Value != null)
            {
                Debug.Log(string.Format("Current Score : {0}", snapshot.Value));
                // A missing node leaves currentScore at 0, so the first run of the month writes
                // its own score as the total.
                currentScore = int.Parse(snapshot.Value.ToString());
            }

        }

        scoreTotal += currentScore;

        var childUpdate = new Dictionary<string, object>();
        // The key is Score/Monthly/Total/{month start timestamp}/{user id}, the same node that was
        // read above.
        childUpdate[string.Format("Score/Monthly/Total/{0}/{1}", timeStampFirstDayOfMonth, Cloud.UserId)] = scoreTotal;
        var updateTask = _databaseReference.UpdateChildrenAsync(childUpdate);

        while (!updateTask.IsCompleted)
        {
            yield return null;
        }

        if (updateTask.IsFaulted)
        {
            Debug.LogError("Can't save data total score monthly");
            callBack?.Invoke(false);
            yield break;
        }

        callBack?.Invoke(true);
    }

    /// <summary>
    /// Truncates to midnight on the first of the month. A timestamp on the 17th at 14:30 maps to
    /// the 1st at 00:00 of that month, so all runs in a month share one key.
    /// </summary>
    public int GetTimeStampFirstDayOfMonth(int now)
    {
        DateTime dateTimeNow = Utils.UnixTimeStampToDateTime(now);
        DateTime dateTime = new DateTime(dateTimeNow.Year, dateTimeNow.Month, 1);
        return (int)Footpath.Utils.DateTimeToUnixTimestamp(dateTime);
    }

    public void SubmitBestScoreMonthly(int scoreBest)
    {
        StartCoroutine(SubmitBestScoreCoroutine(scoreBest, Mode.QUICKPLAY, (success) =>
        {
            CallbackSaveScore();
            return;
        }));
    }

    public void SubmitBestScoreDaily(int scoreBest)
    {
        StartCoroutine(SubmitBestScoreCoroutine(scoreBest, Mode.DAILY, (success) =>
        {
            CallbackSaveScore();
            return;
        }));
    }

    public void SubmitBestScore(int score, Mode mode, UnityAction<bool> callback)
    {
        StartCoroutine(SubmitBestScoreCoroutine(score, mode, callback));
    }

    private IEnumerator SubmitBestScoreCoroutine(int scoreBest, Mode mode, UnityAction<bool> callBack)
    {
        // Quick play stores best scores under "Monthly", daily mode under "Daily".
        string pathMode = mode == Mode.QUICKPLAY ? "Monthly" : "Daily";

        using UnityWebRequest www = UnityWebRequest.Get("https://functions.example/timestamp");
        yield return www.Send();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            callBack?.Invoke(false);
            yield break;
        }
        int now = JsonConvert.DeserializeObject<JObject>(www.downloadHandler.text)["timestamp"].ToObject<int>();

        // Quick-play bests are bucketed per month, daily bests per day.
        int timeStamp = mode == Mode.QUICKPLAY ? GetTimeStampFirstDayOfMonth(now) : GetTimeStampFirstTimeOfDay(now) ;


        int currentScore = 0;
        var task = _databaseReference.Child("Score").Child(pathMode).Child("Best").Child(timeStamp.ToString()).Child(Cloud.UserId).GetValueAsync();

        while (!task.IsCompleted)
        {
            if(task.IsFaulted)
            {
                Debug.Log("task faulted");
            }
            yield return null;
        }

        Debug.Log($"Load Current Score {pathMode} IsFault:{task.IsFaulted}");

        if (task.IsFaulted)
        {
            callBack?.Invoke(false);
            yield break;
        }

        if (task.IsCompleted)
        {
            DataSnapshot snapshot = task.Result;
            if (snapshot.Value != null)
            {
                Debug.Log(string.Format("Current Score : {0}", snapshot.Value));
                currentScore = int.Parse(snapshot.Value.ToString());
            }

        }

        // Writes only when the new score is higher. With 150 stored and 120 submitted, it reports
        // success and writes nothing.
        if (currentScore >= scoreBest)
        {
            callBack?.Invoke(true);
            yield break;
        }

        var childUpdate = new Dictionary<string, object>();
        childUpdate[string.Format("Score/{0}/Best/{1}/{2}", pathMode, timeStamp, Cloud.UserId)] = scoreBest;
        var updateTask = _databaseReference.UpdateChildrenAsync(childUpdate);

        while (!updateTask.IsCompleted)
        {
            yield return null;
        }

        if (updateTask.IsFaulted)
        {
            Debug.LogError($"Can't save data best score {pathMode}");
            callBack?.Invoke(false);
            yield break;
        }

        callBack?.Invoke(true);
    }

    /// <summary>
    /// timeScale goes back to 1 first. The result opens after the ad or right away, and the ad's
    /// return value is ignored.
    /// </summary>
    public async void CheckShowAdsAfterCloseContinue()
    {
        Time.timeScale = 1;
        
        if (UserData.Instance.PlayerProfile.removeAd || !Ad.Ready() || UnityEngine.Random.value > chanceAdContinue)
        {
            OpenResult();
        }
        else
        {
            var ok = await Ad.Show();
            OpenResult();
        }
        
    }

    /// <summary>
    /// Always restores normal time, switches to title music, opens the view for the current mode,
    /// then fires OnShowResult.
    /// </summary>
    private void OpenResult()
    {
        Time.timeScale = 1;

        SoundManager.Instance.ChangeBGM(BGMType.TITLE);

        switch (gameMode)
        {
            case Mode.QUICKPLAY:
                resultView.Open();
                break;
            case Mode.DAILY:
                resultDailyView.Open();
                break;
        }

        OnShowResult?.Invoke();

        MainUIManager.Instance.compareRanking.SetPanelActive(false);
    }

    public void BackToMenu()
    {
        SceneManager.LoadSceneAsync("Loading");
    }

    /// <summary>
    /// Resets the player and refills the timer through AddTime, which caps it at _maxTime.
    /// _countedDistance is kept, so the next GameOver does not count the earlier distance twice.
    /// </summary>
    public void Continue()
    {
        SoundManager.Instance.ChangeBGM(BGMType.GAMEPLAY);

        inputCtrl.Enable();
        player.ResetPlayer();

        _isPlaying = true;

        AddTime(_maxTime);
    }

    /// <summary>
    /// An ad may play first, using chanceAdRetry. The restart is always quick play, carried across
    /// the scene load by the static fields.
    /// </summary>
    public async void PlayAgain()
    {
        if (UserData.Instance.PlayerProfile.removeAd || !Ad.Ready() || UnityEngine.Random.value > chanceAdRetry)
        {
            
        }
        else
        {
            var ok = await Ad.Show();
        }
        playAgain = true;
        mode = Mode.QUICKPLAY;
        SceneManager.LoadSceneAsync("Loading");
    }

    public void GoToCharacter()
    {
        MainUIManager.bypassToCharacter = true;
        SceneManager.LoadSceneAsync("Loading");
    }

    /// <summary>
    /// Clamped only from above: 25 plus 10 with a max of 30 gives 30. A negative time is not
    /// clamped below zero.
    /// </summary>
    public void AddTime(float time)
    {
        _cntTime += time;

        if (_cntTime > _maxTime)
        {
            _cntTime = _maxTime;
        }

        if (OnTimeUpdate != null)
        {
            OnTimeUpdate(_cntTime, _maxTime);
        }
    }

    /// <summary>
    /// GameOver sets _isPlaying to false, so OnTimeOut and GameOver(false) fire once per run, on
    /// the frame the timer reaches zero or below.
    /// </summary>
    private void Update()
    {
        if (isPlaying && _cntTime > 0)
        {
            _cntTime -= Time.deltaTime;

            if (OnTimeUpdate != null)
            {
                OnTimeUpdate(_cntTime, _maxTime);
            }
            if (_cntTime <= 0)
            {
                if (OnTimeOut != null)
                {
                    OnTimeOut();
                }
                GameOver(false);
            }
        }
    }

    /// <summary>
    /// With plays left, it shows the loading panel and starts a daily run; otherwise it offers the
    /// ad panel.
    /// </summary>
    public void PlayDailyAgain()
    {
        if(UserData.Instance.DailyMissionProfile.playLimit > 0)
        {
            LoadingClockPanel.Instance.Open();
            StartCoroutine(StartGameDailyMissionCoroutine());
        }
        else
        {
            dailyMissionAdPanel.SetPanelActive(true);
        }
    }

    public void StartGameDailyMission()
    {
        StartCoroutine(StartGameDailyMissionCoroutine());
    }

    private IEnumerator StartGameDailyMissionCoroutine()
    {
        // Waits for the server-day fetch, which sets timeStampFirstTimeOfDay.
        yield return StartCoroutine(GetTimeStampFirstTimeOfDay());
        // Without the server's day no play is spent and the run does not start.
        if (timeStampFirstTimeOfDay == 0)
        {
            LoadingClockPanel.Instance.Close();
            yield break;
        }
        // The play count is charged against the server's day timestamp, and only after that
        // timestamp is known.
        UserData.Instance.DecreaseLimitPlay(timeStampFirstTimeOfDay);
        mode = Mode.DAILY;
        playAgain = true;
        SceneManager.LoadSceneAsync("Loading");
    }

    /// <summary>
    /// This coroutine overload stores its result in a field. On a failed request the field keeps
    /// its previous value, which is 0 only if no earlier fetch succeeded.
    /// </summary>
    private IEnumerator GetTimeStampFirstTimeOfDay()
    {
        using UnityWebRequest www = UnityWebRequest.Get("https://functions.example/timestamp");
        yield return www.Send();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            yield break;
        }
        int now = JsonConvert.DeserializeObject<JObject>(www.downloadHandler.text)["timestamp"].ToObject<int>();

        timeStampFirstTimeOfDay = GameManager.Instance.GetTimeStampFirstTimeOfDay(now);
    }

    /// <summary>
    /// Truncates the timestamp to midnight of its day, so every run that day shares one daily key.
    /// </summary>
    public int GetTimeStampFirstTimeOfDay(int now)
    {
        DateTime dateTimeNow = Utils.UnixTimeStampToDateTime(now);
        DateTime dateTime = new DateTime(dateTimeNow.Year, dateTimeNow.Month, dateTimeNow.Day);
        Debug.Log($"{dateTimeNow} : {dateTime}");

        return (int)Footpath.Utils.DateTimeToUnixTimestamp(dateTime);
    }

    /// <summary>
    /// The defaults come from the serialized chances, so GetValue has a value for each key even if
    /// no fetch has succeeded.
    /// </summary>
    private void SetupRemoteConfig()
    {
        Dictionary<string, object> defaults = new Dictionary<string, object>();
        defaults.Add(ADLOSE, chanceAdLose);
        defaults.Add(ADCONTINUE, chanceAdContinue);
        defaults.Add(ADRETRY, chanceAdRetry);
        FirebaseRemoteConfig.SetDefaults(defaults);

        FetchData();
    }

    public void FetchData()
    {
        // A zero cache expiration asks for fresh values on every fetch.
        var fetchTask = FirebaseRemoteConfig.FetchAsync(new System.TimeSpan(0));
        fetchTask.ContinueWith(FetchComplete);
    }

    /// <summary>
    /// Runs after the fetch task finishes. Only a successful fetch is activated and copied into the
    /// three chance fields; otherwise the current values stay.
    /// </summary>
    private void FetchComplete(Task fetchTask)
    {
        var info = FirebaseRemoteConfig.Info;
        if (info.LastFetchStatus == LastFetchStatus.Success)
        {
            FirebaseRemoteConfig.ActivateFetched();
            chanceAdContinue = (float)FirebaseRemoteConfig.GetValue(ADCONTINUE).DoubleValue;
            chanceAdLose = (float)FirebaseRemoteConfig.GetValue(ADLOSE).DoubleValue;
            chanceAdRetry = (float)FirebaseRemoteConfig.GetValue(ADRETRY).DoubleValue;
        }
    }
}
