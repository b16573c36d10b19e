/*
 * Fetches the result of the daily mission stored under its timeStamp, shows it, then lets the
 * player claim a reward for it. LoadDataResult enables the object and starts a coroutine. The
 * coroutine posts the uid and score path to a remote function to get a rank. It then reads the
 * player's best score from the Firebase database under Score/Daily/Best/timeStamp/uid. Rank,
 * score, reward and the date from timeStamp reach the view through OnSetDataResult, and the
 * caller's callback runs last. The reward is kept in _price for ClickClaimReward.
 */
using Firebase.Database;
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class DailyMissionResultUIPanel : BasePanelUI
{
    public UnityAction WillLoadDataResult;
    public UnityAction<int, int, double, DateTime> OnSetDataResult;

    double _currentResultTimeStamp;
    public DatabaseReference _databaseReference;

    double _price;

    public override void Init()
    {
        _databaseReference = FirebaseDatabase.DefaultInstance.RootReference;
        base.Init();
    }

    public void LoadDataResult(UnityAction callback)
    {
        WillLoadDataResult?.Invoke();

        _currentResultTimeStamp = UserData.Instance.DailyMissionProfile.timeStamp;
        this.gameObject.SetActive(true);

        StartCoroutine(CheckRewardCoroutine(_currentResultTimeStamp, callback));
    }

    IEnumerator CheckRewardCoroutine(double timeStamp, UnityAction callback)
    {
        int rank = 0;
        WWWForm form = new WWWForm();

        form.AddField("uid", NorriLix.Cloud.UserId);

        form.AddField("className", "Score/Daily/Best/" + timeStamp);

        using UnityWebRequest www = UnityWebRequest.Post("https://functions.example/getMyCurrentTopRank", form);

        yield return www.SendWebRequest();

        // On a request error, rank stays 0, so it earns whichever configured band holds 0, or
        // nothing.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            rank = int.Parse(www.downloadHandler.text);
        }

        Task<DataSnapshot> taskBest = _databaseReference.Child("Score").Child("Daily").Child("Best").Child(timeStamp.ToString()).Child(NorriLix.Cloud.UserId).GetValueAsync();
        while (!taskBest.IsCompleted)
        {
            yield return null;

        }

        // A failed read shows nothing: the loading clock closes and the panel stays closed.
        if (taskBest.IsFaulted || taskBest.IsCanceled)
        {
            Debug.LogError("Can't load daily best score");
            LoadingClockPanel.Instance.Close();
            yield break;
        }

        // A missing node means no stored score, so 0 is shown.
        int score = (taskBest.Result.Value != null ? int.Parse(taskBest.Result.Value.ToString()) : 0);

        _price = GetPriceFromRank(rank);
        OnSetDataResult?.Invoke(rank, score, _price, Footpath.Utils.UnixTimeStampToDateTime(timeStamp));

        callback?.Invoke();
    }

    /// <summary>
    /// Bands are tested in order from 1st to 5th, and the first inclusive range that holds rank
    /// wins. For example, if price1st spans 1 to 1 and price2nd spans 2 to 10, rank 4 returns
    /// price2nd.price. A rank in no band earns 0.
    /// </summary>
    double GetPriceFromRank(double rank)
    {
        NorriLix.DailyMissionConfig cf = GameManager.Instance.DailyMissionConfig;

        if (rank >= cf.price1st.minRank && rank <= cf.price1st.maxRank)
        {
            return cf.price1st.price;
        }
        else if (rank >= cf.price2nd.minRank && rank <= cf.price2nd.maxRank)
        {
            return cf.price2nd.price;
        }
        else if (rank >= cf.price3rd.minRank && rank <= cf.price3rd.maxRank)
        {
            return cf.price3rd.price;
        }
        else if (rank >= cf.price4th.minRank && rank <= cf.price4th.maxRank)
        {
            return cf.price4th.price;
        }
        else if (rank >= cf.price5th.minRank && rank <= cf.price5th.maxRank)
        {
            return cf.price5th.price;
        }
        else
        {
            return 0;
        }
    }

    public void ClickClaimReward()
    {
        LoadingClockPanel.Instance.Open();
        // The loading clock stays up, and the panel stays open, until GetRewardDailyMission calls
        // back.
        UserData.Instance.GetRewardDailyMission(_price, () =>
        {
            LoadingClockPanel.Instance.Close();
            SetPanelActive(false);
        });
    }
}
