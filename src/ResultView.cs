/*
 * Shows the end-of-run results panel. LoadMyScoreData takes the time from a time service, reads
 * this month's best and total scores from Firebase and asks a rank service for their ranks. Open
 * then fills the panel: money and total distance count up from earlier cached values, and each
 * rank change gets an up, down or neutral sprite. Start must run before Open, since it caches the
 * stamina view, the RectTransform and the starting money. The panel is shown and hidden by moving
 * it, not by deactivating it.
 */
using System;
using System.Collections;
using Footpath;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ResultView : MonoBehaviour
{
    [SerializeField] GameObject newHighScore;

    [Header("Current")]
    [SerializeField] Text rankCurrentDistance;
    [SerializeField] Text currentDistance;
    [SerializeField] Text currentUpdateRank;
    [SerializeField] Image currentUpdateRankImg;

    [Header("Total")]
    [SerializeField] Text rankTotalDistance;
    [SerializeField] Text totalDistance;
    [SerializeField] Text totalUpdateRank;
    [SerializeField] Image totalUpdateRankImg;

    [Space(20f)]
    [SerializeField] Text money;

    [Header("Sprite")]
    [SerializeField] Sprite up;
    [SerializeField] Color upColor;
    [SerializeField] Sprite down;
    [SerializeField] Color downColor;
    [SerializeField] Sprite normal;
    [SerializeField] Color normalColor;

    RectTransform _rectTrf;
    /// <summary>
    /// Profile money cached at Start; it is the starting value of the money count-up in Open.
    /// </summary>
    double lastMoney;
    UserData.ScoreData bestScoreData = new UserData.ScoreData();
    /// <summary>
    /// Like bestScoreData, this is replaced only at the very end of a successful LoadMyScoreData,
    /// so one is never updated without the other.
    /// </summary>
    UserData.ScoreData totalScoreData = new UserData.ScoreData();
    UserData.ScoreData dailyScoreData;
    StaminaView staminaView;

    private void Start()
    {
        staminaView = GetComponentInChildren<StaminaView>();
        _rectTrf = (RectTransform)transform;
        lastMoney = UserData.Instance.PlayerProfile.money;
    }

    public void Open()
    {
        staminaView.UpdateStaminaCharacter();
        _rectTrf.anchoredPosition = Vector2.zero;
        // Money counts from the value cached at Start up to the current profile money.
        StartCoroutine(Animate(money, (float)lastMoney, (float)UserData.Instance.PlayerProfile.money, false));
        // bestScoreData is only filled by LoadMyScoreData, so that coroutine has to finish before
        // Open is called; until a load succeeds it holds zeros.
        newHighScore.SetActive(bestScoreData.score > UserData.Instance.BestScoreData.score);

        //Current
        currentDistance.text = string.Format("{0:N0}", GameManager.Instance.player.distance) + " m";
        rankCurrentDistance.text = bestScoreData.rank.ToString();
        // Compares the stored best rank with the fetched one; SetUpdateRank decides the direction.
        SetUpdateRank(currentUpdateRank , currentUpdateRankImg , UserData.Instance.BestScoreData.rank, bestScoreData.rank);

        //Total
        StartCoroutine(Animate(totalDistance, UserData.Instance.TotalScoreData.score, totalScoreData.score, true));
        rankTotalDistance.text = totalScoreData.rank.ToString();
        SetUpdateRank(totalUpdateRank, totalUpdateRankImg, UserData.Instance.TotalScoreData.rank, totalScoreData.rank);
    }

    /// <summary>
    /// A smaller rank number is better, so a larger new number shows the down sprite with the size
    /// of the drop: last 5, new 8 shows 3 down; last 8, new 5 shows 3 up. Equal ranks show the
    /// neutral sprite and empty text, and leave the text colour as it was.
    /// </summary>
    private void SetUpdateRank(Text text ,Image img , int lastRank, int newRank)
    {
        if (newRank > lastRank)
        {
            img.sprite = down;
            text.text = (newRank - lastRank) + string.Empty;
            text.color = downColor;
            return;
        }

        if (newRank == lastRank)
        {
            img.sprite = normal;
            text.text = string.Empty;
            return;
        }

        img.sprite = up;
        text.text = (lastRank - newRank) + string.Empty;
        text.color = upColor;
    }

    /// <summary>
    /// Mathf.Lerp clamps its fraction at 1, so the count lasts about one second of frame time.
    /// {0:N0} prints no decimals and adds group separators by the current culture, e.g. 12345.6
    /// shows as 12,346 in English.
    /// </summary>
    IEnumerator Animate(Text text, float start, float target, bool isDistance = false)
    {
        float cntTime = 0;
        while (cntTime < 1)
        {
            cntTime += Time.deltaTime;
            text.text = string.Format("{0:N0}", Mathf.Lerp(start, target, cntTime)) + (isDistance ? " m" : string.Empty);
            yield return null;
        }

        text.text = string.Format("{0:N0}", target) + (isDistance ? " m" : string.Empty);
    }

    /// <summary>
    /// Fetches this month's best and total scores and ranks. Scores missing in the database count
    /// as 0, and a failed rank request leaves that rank at 0. A failed time request or database
    /// read calls back with false and leaves the data as it was; otherwise the callback gets true.
    /// </summary>
    public IEnumerator LoadMyScoreData(UnityAction<bool> callback)
    {
        var databaseRef = Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference;
        // The current time comes from this service rather than from the device clock.
        using var www = UnityWebRequest.Get("https://time-service.example/timestamp");
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            callback?.Invoke(false);
            yield break;
        }

        JObject jObject = JsonConvert.DeserializeObject<JObject>(www.downloadHandler.text);
        // The reply must be a JSON object whose timestamp field converts to an int.
        int now = (int)jObject["timestamp"];

        // Both database paths and both rank class names below are keyed by this month-start value,
        // so all scores in one calendar month share one key.
        int timeStampFirstDayOfMonth = GetTimeStampFirstDayOfMonth(now);

        int totalScore = 0;
        int bestScore = 0;
        int rankTotal = 0;
        int rankBest = 0;
        var taskBest = databaseRef.Child("Score").Child("Monthly").Child("Best").Child(timeStampFirstDayOfMonth.ToString()).Child(NorriLix.Cloud.UserId).GetValueAsync();
        // Polls the Firebase task once per frame so the wait stays inside the coroutine.
        while(!taskBest.IsCompleted)
        {
            yield return null;
        }

        if (taskBest.IsFaulted || taskBest.IsCanceled)
        {
            Debug.LogError("Can't load monthly best score");
            callback?.Invoke(false);
            yield break;
        }
        // The stored value goes through its string form, so anything that is not an integer makes
        // int.Parse throw.
        bestScore = taskBest.Result.Value != null ? int.Parse(taskBest.Result.Value.ToString()) : 0;
        var taskTotal = databaseRef.Child("Score").Child("Monthly").Child("Total").Child(timeStampFirstDayOfMonth.ToString()).Child(NorriLix.Cloud.UserId).GetValueAsync();
        while (!taskTotal.IsCompleted)
        {
            yield return null;
        }

        if (taskTotal.IsFaulted || taskTotal.IsCanceled)
        {
            Debug.LogError("Can't load monthly total score");
            callback?.Invoke(false);
            yield break;
        }
        totalScore = taskTotal.Result.Value != null ? int.Parse(taskTotal.Result.Value.ToString()) : 0;

        WWWForm form = new WWWForm();
        form.AddField("uid", NorriLix.Cloud.UserId);
        // The class name repeats the database path read above: Score/Monthly/Total/ followed by
        // the month-start value.
        form.AddField("className", "Score/Monthly/Total/" + timeStampFirstDayOfMonth);
        using var wwwRequestTotalScore = UnityWebRequest.Post("https://rank-service.example/getMyCurrentTopRank", form);
        yield return wwwRequestTotalScore.SendWebRequest();
        if (wwwRequestTotalScore.isNetworkError || wwwRequestTotalScore.isHttpError)
        {
            Debug.Log(wwwRequestTotalScore.error);
        }
        else
        {
            // The reply body is parsed as a bare integer rank.
            rankTotal = int.Parse(wwwRequestTotalScore.downloadHandler.text);
        }

        form = new WWWForm();
        form.AddField("uid", NorriLix.Cloud.UserId);
        form.AddField("className", "Score/Monthly/Best/" + timeStampFirstDayOfMonth);
        using var wwwRequestBestScore = UnityWebRequest.Post("https://rank-service.example/getMyCurrentTopRank", form);
        yield return wwwRequestBestScore.SendWebRequest();
        if (wwwRequestBestScore.isNetworkError || wwwRequestBestScore.isHttpError)
        {
            Debug.Log(wwwRequestBestScore.error);
        }
        else
        {
            rankBest = int.Parse(wwwRequestBestScore.downloadHandler.text);
        }

        // The results are stored only here, after every request has run.
        bestScoreData = new UserData.ScoreData
        {
            score = bestScore,
            rank = rankBest
        };

        totalScoreData = new UserData.ScoreData
        {
            score = totalScore,
            rank = rankTotal
        };

        callback?.Invoke(true);
    }

    /// <summary>
    /// Drops the day and the time of day: any moment in a month maps to midnight on the 1st of that
    /// month, as the Utils conversions see it.
    /// </summary>
    public int GetTimeStampFirstDayOfMonth(int now)
    {
        var dateTime = Utils.UnixTimeStampToDateTime(now);
        DateTime firstDay = new DateTime(dateTime.Year, dateTime.Month, 1);
        return (int)Utils.DateTimeToUnixTimestamp(firstDay);
    }

    public void Close()
    {
        // Moves the panel 10000 units up, out of view; Open moves it back to the origin.
        _rectTrf.anchoredPosition = Vector2.up * 10000;
    }
}
