/*
 * Links a Facebook account to the game: it logs in with read permissions, looks up the returned
 * user id under Facebook/ in the Firebase database, and either reloads the title scene as a
 * Facebook login or raises a first-time popup through OnActivePopupFirstTimeLogin. From that popup
 * the player can start fresh or transfer data, which signs into the social account, copies the
 * profile and this month's and today's scores from the device account, writes user info, then
 * removes the device account's records. Init must run first, since it sets the database reference
 * every lookup and write uses. Progress is shown with the shared loading panel, and each flow ends
 * by loading the Title scene.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System;
using NorriLix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Firebase.Database;
using I2.Loc;

public class ConnectFacebook : MonoBehaviour
{
    /// <summary>
    /// Raised with true when the Facebook id has no record yet, and with false from Init and
    /// ClosePopupFirstTimeLogin.
    /// </summary>
    public UnityAction<bool> OnActivePopupFirstTimeLogin;

    /// <summary>
    /// Raised by LoginSocial just before the social sign-in: this one with false, OnActiveFBSocial
    /// with true.
    /// </summary>
    public UnityAction<bool> OnActivePrivateSocial;

    public UnityAction<bool> OnActiveFBSocial;

    /// <summary>
    /// True once Init has run; nothing here sets it back.
    /// </summary>
    public bool Initialized { get; private set; }

    /// <summary>
    /// Root of the Firebase database, null until Init sets it; every lookup, copy and delete goes
    /// through it.
    /// </summary>
    private DatabaseReference db;



    public void Init()
    {
        ActivePopupFirstTimeLogin(false);
        db = FirebaseDatabase.DefaultInstance.RootReference;
        Initialized = true;
    }

    public void Connect()
    {
        LoginFacebook();
    }

    private void LoginFacebook()
    {
        // Opened here and closed at the top of HandleResult, so it covers the whole login round
        // trip.
        LoadingClockPanel.Instance.Open();
        List<string> permissions = new List<string>();
        permissions.Add("public_profile");
        permissions.Add("email");
        permissions.Add("user_friends");
        FB.LogInWithReadPermissions(permissions, HandleResult);
    }

    private void HandleResult(IResult result)
    {
        LoadingClockPanel.Instance.Close();
        // Null, cancelled and error results all end in one localized alert and stop the flow.
        if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("login facebook failed");
            GameManager.Instance.alertPanelUI.OpenAlert(LocalizationManager.GetTranslation("error"), 3);
            return;
        }
        Debug.Log("login facebook : succeeded");

        if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("Success Response:\n" + result.RawResult);
        }
        else
        {
            Debug.Log("Empty Response\n");
        }

        // Parses the raw login reply with MiniJSON and expects a "user_id" entry; that id is the
        // key looked up under Facebook/.
        Dictionary<string, object> dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        CheckUserExistence(dict["user_id"] as string);
    }

    private async void CheckUserExistence(string uid) {
        // Any value at Facebook/{uid} means this Facebook id is already linked, so the player goes
        // straight to the title.
        DataSnapshot snapshot = await db.Child($"Facebook/{uid}").GetValueAsync();
        if(snapshot.Value != null) {
            ReLogin();
        } else {
            ActivePopupFirstTimeLogin(true);
        }
    }

    private void ActivePopupFirstTimeLogin(bool isActive) {
        OnActivePopupFirstTimeLogin?.Invoke(isActive);
    }

    public void ClosePopupFirstTimeLogin() {
        ActivePopupFirstTimeLogin(false);
    }

    private void ReLogin()
    {
        // Saved before the scene load so the stored login type is already "FB" when Title starts.
        PlayerPrefs.SetString(UserData.KeyTypeLogin, "FB");
        SceneManager.LoadScene("Title");
    }

    public void ClickNewGame()
    {
        ReLogin();
    }

    public void ClickTransferData()
    {
        TransferData();
    }

    /// <summary>
    /// Runs the device-to-social move in a fixed order: read the device uid, sign in, fetch server
    /// time, copy data, delete device records, reload. A failed sign-in, time request or copy stops
    /// it before anything is deleted and reloads the title under the login type kept so far.
    /// </summary>
    private async void TransferData()
    {
        LoadingClockPanel.Instance.Open();

        // Read before LoginSocial, so it still holds the device account's id; the score reads and
        // the deletes use this value, while TransferDataUserInfo reads Cloud.UserId again after
        // sign-in.
        string uid = Cloud.UserId;
        bool signedIn = await LoginSocial();
        
        using UnityWebRequest www = UnityWebRequest.Get("https://functions.example/timestamp");
        UnityWebRequestAsyncOperation request = www.SendWebRequest();

        // Polls once per second instead of awaiting the operation, so completion is noticed up to
        // a second late.
        while (!request.isDone) {
            await Task.Delay(1000);
        }

        if (!signedIn || www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            LoadingClockPanel.Instance.Close();
            SceneManager.LoadScene("Title");
            return;
        }

        // Expects a JSON body with an integer "timestamp" field.
        int timeStamp = (int)JsonConvert.DeserializeObject<JObject>(request.webRequest.downloadHandler.text)["timestamp"];

        // Both values become path segments for the score nodes, so the reads here and the deletes
        // later hit the same day and month.
        int dayTime = UserData.Instance.GetTimeStampFirstTimeOfDay(timeStamp);
        int monthTime = UserData.Instance.GetTimeStampFirstDayOfMonth(timeStamp);


        Debug.Log("Transfer Data Profile");
        // Short-circuits in order profile, monthly, daily; the first false skips the rest and
        // nothing is deleted.
        if (!await NorriLix.Cloud.SaveProfile() || !await TransferDataScoreMonthly(uid, monthTime) || !await TransferDataScoreDailyMission(uid, dayTime)) {
            LoadingClockPanel.Instance.Close();
            SceneManager.LoadScene("Title");
            return;
        }
        TransferDataUserInfo();
        // Gets the same uid, month and day used for the copies, so the removed score nodes are the
        // ones just copied, plus the account-wide ones.
        DeleteDeviceUser(uid, monthTime, dayTime);
        LoadingClockPanel.Instance.Close();
        ReLogin();
    }

    private async Task<bool> LoginSocial() {

        if (OnActiveFBSocial != null)
            OnActiveFBSocial(true);

        if (OnActivePrivateSocial != null)
            OnActivePrivateSocial(false);

        // The profile load runs only after a successful social login; either failure returns
        // false.
        var result = await NorriLix.Social.Login();
        if (!result) {
            Debug.LogError("Social login failed");
        } else {
            result = await Cloud.LoadProfile();
            if(!result) {
                Debug.LogError("LoadProfile failed");
            }
        }
        return result;
    }

    /// <summary>
    /// Discards SaveProfile's result; TransferData makes the same call inline and checks it.
    /// </summary>
    private async Task TransferDataProfile() {
        Debug.Log("Transfer Data Profile");
        await NorriLix.Cloud.SaveProfile();
    }


    private async Task<bool> TransferDataScoreDailyMission(string uid, int time) {
        DataSnapshot snapshotDailyBest = await db.Child($"Score/Daily/Best/{time.ToString()}/{uid}").GetValueAsync();
        // A missing node gives null and falls back to "0"; zero skips submission and counts as
        // success. A stored 1200 parses to 1200 and is submitted in DAILY mode.
        int bestScoreDaily = int.Parse(snapshotDailyBest.Value?.ToString() ?? "0");
        bool? submitScore = null;
        if (bestScoreDaily > 0)
            GameManager.Instance.SubmitBestScore(bestScoreDaily, GameManager.Mode.DAILY, (success) => { submitScore = success; });
        else
            submitScore = true;

        // Completes when the callback reports, with its result; if the callback never fires, this
        // loop never exits and the transfer stalls.
        while (submitScore == null) {
            await Task.Delay(1000);
        }
        Debug.Log("Transfer Data Score Daily Mission");
        return submitScore.Value;
    }

    private async Task<bool> TransferDataScoreMonthly(string uid, int time) {
        DataSnapshot snapshotMonthlyBest = await db.Child($"Score/Monthly/Best/{time.ToString()}/{uid}").GetValueAsync();
        // Same null-to-zero rule as the daily read; the best score goes out in QUICKPLAY mode, the
        // total through SubmitScoreTotalMonthly.
        int bestScoreMonthly = int.Parse(snapshotMonthlyBest.Value?.ToString() ?? "0");

        DataSnapshot snapshotMonthlyTotal = await db.Child($"Score/Monthly/Total/{time.ToString()}/{uid}").GetValueAsync();
        int totalScoreMonthly = int.Parse(snapshotMonthlyTotal.Value?.ToString() ?? "0");

        bool? submitScoreBest = null;
        bool? submitScoreTotal = null;
        if (bestScoreMonthly > 0)
            GameManager.Instance.SubmitBestScore(bestScoreMonthly, GameManager.Mode.QUICKPLAY, (success) => { submitScoreBest = success; });
        else
            submitScoreBest = true;

        if (totalScoreMonthly > 0)
            GameManager.Instance.SubmitScoreTotalMonthly(totalScoreMonthly, (success) => { submitScoreTotal = success; });
        else
            submitScoreTotal = true;

        // Waits until both best and total are done, each set by its callback's result or by
        // having nothing to submit.
        while (submitScoreTotal == null || submitScoreBest == null) {
            await Task.Delay(1000);
        }
        Debug.Log("Transfer Data Score Monthly");
        // Both must succeed: a best submit reporting true with a total submit reporting false
        // returns false.
        return submitScoreBest.Value && submitScoreTotal.Value;
    }

    private void TransferDataUserInfo()
    {
        // Writes under Cloud.UserId as it reads after sign-in, carrying over the user name and
        // marking the profile image as "FB".
        string childUserName = $"/UserInfo/{Cloud.UserId}/userName";
        db.Child(childUserName).SetValueAsync(UserData.Instance.UserName);
        Debug.Log("Transfer Data user name");

        string childProfile = $"/UserInfo/{Cloud.UserId}/profileImg";
        db.Child(childProfile).SetValueAsync("FB");
    }
 
    private void DeleteDeviceUser(string uid, int timeMonthly, int timeDaily)
    {
        // Each null value deletes its path, and UpdateChildrenAsync applies all seven in one
        // multi-path update.
        var update = new Dictionary<string, object> {
                    { $"Score/Daily/Best/{timeDaily.ToString()}/{uid}",  null },
                    { $"Score/Monthly/Best/{timeMonthly.ToString()}/{uid}",  null },
                    { $"Score/Monthly/Total/{timeMonthly.ToString()}/{uid}",  null },
                    { $"Score/AllTime/{uid}",  null },
                    { $"UserInfo/{uid}",  null },
                    { $"Private/{uid}",  null },
                    { $"Save/{uid}",  null },
                };

        db.UpdateChildrenAsync(update);
        Debug.Log("Delete Device User");
    }
}
