/*
 * Builds the result panel for the daily mode. LoadMyDailyRankingCoroutine gets a server timestamp,
 * reads today's best score from the Firebase database and asks a rank service for the rank,
 * storing both in dailyScoreData. Open then compares that score and rank with the values held by
 * dailyMissionUI to set the new-high-score marker and the rank arrow. It also counts money up from
 * the value captured in Start and shows either the remaining plays or the ad-or-buy group. Open
 * and Close show and hide the panel by moving it, not by deactivating it.
 */
using System.Collections;
using Firebase.Database;
using Footpath;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using Task = System.Threading.Tasks.Task;

public class ResultDailyView : MonoBehaviour
{
    [SerializeField]
    private GameObject newHighScore;

    [Header("Current")]
    [SerializeField]
    private Text rankCurrentDistance;
    [SerializeField]
    private Text currentDistance;
    [SerializeField]
    private Text currentUpdateRank;
    [SerializeField]
    private Image currentUpdateRankImg;

    [Space(20)]
    [SerializeField]
    private Text money;
    [SerializeField]
    private GameObject playableGroup;
    [SerializeField]
    private Text playableTime;
    [SerializeField]
    private GameObject adOrBuyGroup;

    [Header("Sprite")]
    [SerializeField]
    private Sprite up;
    [SerializeField]
    private Color upColor;
    [SerializeField]
    private Sprite down;
    [SerializeField]
    private Color downColor;
    [SerializeField]
    private Sprite normal;
    [SerializeField]
    private Color normalColor;

    private RectTransform _rectTrf;
    /// <summary>
    /// Captured once in Start; Open counts up from this value to the current money.
    /// </summary>
    private double lastMoney;
    private UserData.ScoreData dailyScoreData = new UserData.ScoreData();

    private StaminaView staminaView;

    // Use this for initialization
    private void Start()
    {
        staminaView = GetComponentInChildren<StaminaView>();
        // The explicit cast throws if this object's transform is not a RectTransform.
        _rectTrf = (RectTransform)transform;
        lastMoney = UserData.Instance.PlayerProfile.money;
    }

    /// <summary>
    /// Needs LoadMyDailyRankingCoroutine to have filled dailyScoreData first; otherwise it holds
    /// zeros here.
    /// </summary>
    public void Open()
    {
        staminaView.UpdateStaminaCharacter();
        _rectTrf.anchoredPosition = Vector2.zero;

        StartCoroutine(Animate(money, (float) lastMoney, (float) UserData.Instance.PlayerProfile.money));

        // The marker shows only when the loaded best is strictly greater than the score
        // dailyMissionUI still holds.
        newHighScore.SetActive(dailyScoreData.score > MainUIManager.Instance.dailyMissionUI.MyScoreData.score);

        currentDistance.text = string.Format("{0:N0}", GameManager.Instance.player.distance) + " m";
        rankCurrentDistance.text = dailyScoreData.rank.ToString();
        SetUpdateRank(currentUpdateRank, currentUpdateRankImg,
            MainUIManager.Instance.dailyMissionUI.MyScoreData.rank, dailyScoreData.rank);

        if (UserData.Instance.DailyMissionProfile.playLimit > 0)
        {
            playableTime.text = UserData.Instance.DailyMissionProfile.playLimit.ToString();
            playableGroup.SetActive(true);
            adOrBuyGroup.SetActive(false);
        }
        else
        {
            playableGroup.SetActive(false);
            adOrBuyGroup.SetActive(true);
        }
    }

    /// <summary>
    /// A lower rank number is better. Last 5 and new 8 shows the down sprite with 3; last 8 and new
    /// 5 shows the up sprite with 3. An equal rank shows the normal sprite with empty text, and the
    /// text color is left unchanged.
    /// </summary>
    private void SetUpdateRank(Text text, Image img, int lastRank, int newRank)
    {
        if (newRank > lastRank)
        {
            img.sprite = down;
            text.text = (newRank - lastRank) + string.Empty;
            text.color = downColor;
        }
        else if (newRank == lastRank)
        {
            img.sprite = normal;
            text.text = string.Empty;
        }
        else
        {
            img.sprite = up;
            text.text = (lastRank - newRank) + string.Empty;
            text.color = upColor;
        }
    }

    private IEnumerator Animate(Text text, float start, float target)
    {
        var cntTime = 0f;
        // Runs for about one second, with elapsed time used directly as the Lerp fraction; then it
        // writes the exact target.
        while (cntTime < 1f)
        {
            cntTime += Time.deltaTime;
            text.text = string.Format("{0:N0}", Mathf.Lerp(start, target, cntTime));
            yield return null;
        }

        text.text = string.Format("{0:N0}", target);
    }

    /// <summary>
    /// Reads today's best score from the database and the rank from the rank service, then calls
    /// back with true, even when the rank request fails and the rank stays 0. A failed time request
    /// or database read calls back with false and leaves dailyScoreData as it was.
    /// </summary>
    public IEnumerator LoadMyDailyRankingCoroutine(UnityAction<bool> callback)
    {
        var databaseRef = FirebaseDatabase.DefaultInstance.RootReference;
        // The using declaration disposes the request when the coroutine finishes or is stopped.
        using var www = UnityWebRequest.Get("https://timeservice.example/timestamp");
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            callback?.Invoke(false);
            yield break;
        }

        var json = JsonConvert.DeserializeObject<JObject>(www.downloadHandler.text);
        var now = (int) json["timestamp"];
        // Converts the server time to the start of its day; that value becomes the key for today's
        // scores.
        var timeStampFirstTimeOfDay = GameManager.Instance.GetTimeStampFirstTimeOfDay(now);

        // Reads the value at Score/Daily/Best/dayStart/userId, then polls once per frame until the
        // task is done.
        var task = databaseRef.Child("Score").Child("Daily").Child("Best").Child(timeStampFirstTimeOfDay.ToString())
            .Child(Cloud.UserId)
            .GetValueAsync();
        while (!task.IsCompleted) yield return null;
        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.LogError("Can't load daily best score");
            callback?.Invoke(false);
            yield break;
        }

        dailyScoreData = new UserData.ScoreData
        {
            rank = 0,
            score = task.Result.Value == null ? 0 : int.Parse(task.Result.Value.ToString())
        };
        var form = new WWWForm();
        form.AddField("uid", Cloud.UserId);
        // Passes the same database path used for the score read, together with the user id.
        form.AddField("className", "Score/Daily/Best/" + timeStampFirstTimeOfDay);

        using var wwwRank = UnityWebRequest.Post(
            "https://rankservice.example/getMyCurrentTopRank", form);
        yield return wwwRank.SendWebRequest();

        if (wwwRank.isNetworkError || wwwRank.isHttpError)
        {
            Debug.Log(wwwRank.error);
        }
        else
        {
            Debug.Log(int.Parse(wwwRank.downloadHandler.text));
            // Set only on success; otherwise the rank stays at 0.
            dailyScoreData.rank = int.Parse(wwwRank.downloadHandler.text);
        }

        callback?.Invoke(true);
    }

    /// <summary>
    /// Converts a Unix timestamp to the Unix timestamp of midnight on the first day of that month,
    /// using the Utils conversions both ways.
    /// </summary>
    public int GetTimeStampFirstDayOfMonth(int now)
    {
        var date = Utils.UnixTimeStampToDateTime(now);
        var firstDateTime = new System.DateTime(date.Year, date.Month, 1);
        return (int) Utils.DateTimeToUnixTimestamp(firstDateTime);
    }

    public void Close()
    {
        // Moves the panel 10000 units up to take it off screen; Open brings it back by resetting
        // the position to zero.
        _rectTrf.anchoredPosition = Vector2.up * 10000;
    }
}
