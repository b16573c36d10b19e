/*
 * Runs the title-screen startup once: it initializes the NorriLix services, checks the internet
 * connection and logs in with the login type stored in PlayerPrefs. It then loads the cloud
 * profile and user data in order before raising OnLoadSceneGameplay. With no connection or a
 * failed login, it shows the ConnectionFail panel for that login type and stops. Listeners follow
 * the login result, the profile load and each data step through the public UnityActions.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public class TitleManager : MonoBehaviour {
    public UnityAction<bool> OnLogInCallback;
    public UnityAction DidLoadProfile;
    public UnityAction OnLoadSceneGameplay;
    public UnityAction OnUpdateProgressLoadUserData;

    [SerializeField] private ConnectionFail connectionFail;

    private async void Start() {
        NorriLix.Local.Init();
        NorriLix.Ad.Init(new NorriLix.IAd[] { new NorriLix.AdMobAd() });
        NorriLix.Analytic.Init(new NorriLix.IAnalytic[] { new NorriLix.FirebaseAnalytic() });
        NorriLix.Cloud.Init(new NorriLix.FireRestCloud());
        NorriLix.Push.Init(new NorriLix.FirebasePush());
        NorriLix.Social.Init(new NorriLix.FacebookSocial());

        UserData.Instance.ResetProfile();

        Application.targetFrameRate = 60;

        connectionFail.Init();

        // With no connection, the panel always shows the "Device" options, whatever login type was
        // stored.
        if (!Footpath.Utils.CheckInternetConnection())
        {
            connectionFail.SetPanelActive(true);
            connectionFail.SetPanelFromTypeUser("Device");
            return;
        }

        // Falls back to "Device" when no login type is stored.
        var typeLogin = PlayerPrefs.GetString(UserData.KeyTypeLogin, "Device");

        bool loginResult = await Login(typeLogin);


        if (!loginResult)
        {
            connectionFail.SetPanelActive(true);
            connectionFail.SetPanelFromTypeUser(typeLogin);
            return;
        }

        await LoadProfile();
        await LoadData();

        if (OnLoadSceneGameplay != null)
            OnLoadSceneGameplay();
    }

    private async Task<bool> Login(string typeLogin)
    {
        // For "FB", the social service is set to FacebookSocial again and login waits one second.
        // Any other value logs in through PrivateSocial.
        if (typeLogin == "FB")
        {
            NorriLix.Social.Init(new NorriLix.FacebookSocial());
            await Task.Delay(1000);
        }
        else
        {
            NorriLix.Social.Init(new NorriLix.PrivateSocial());
        }

        var result = await NorriLix.Social.Login(null, null);

        if (OnLogInCallback != null)
            OnLogInCallback(result);

        return result;
    }

    private async Task LoadProfile()
    {
        // The result is only logged: DidLoadProfile fires and loading continues even when it is
        // false.
        var success = await NorriLix.Cloud.LoadProfile();

        if (DidLoadProfile != null)
            DidLoadProfile();
        Debug.Log("Load profile succeeded: " + success);
    }

    private async Task LoadData()
    {
        // The progress event fires twice, once after user data loads and once after the daily
        // mission reward check.
        UserData.Instance.Init();

        await UserData.Instance.GetUserData();
        UpdateProgressLoadUserData();

        await UserData.Instance.CheckRewardDailyMission();
        UpdateProgressLoadUserData();
    }

    private void UpdateProgressLoadUserData()
    {
        if (OnUpdateProgressLoadUserData != null)
            OnUpdateProgressLoadUserData();
    }
}
