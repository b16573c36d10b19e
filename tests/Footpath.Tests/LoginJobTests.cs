using System;
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static JobKit;

/// <summary>Launch, login, retry, Facebook connect and logout, the in-game connection watchdog.</summary>
public class LoginJobTests
{
    public LoginJobTests() => JobKit.Reset();

    static string Scene => SceneManager.GetActiveScene().name;

    // J1: the title sets up the services, logs in as a guest, fills its bar and loads the menu.
    [Fact]
    public void J01_LaunchAndLogIn()
    {
        GameHost.LoadTitle();
        var slider = Field<Slider>(Live<TitleView>(), "_sliderLoading");
        Assert.True(GameHost.Until(() => slider.value >= 1f && Scene == "Title"), "the bar did not fill");
        Assert.True(GameHost.Until(InMenu), "the menu did not come up");
        Assert.True(Social.Info.loggedIn);
        Assert.Equal("Device", (string)GameHost.Server.Read($"UserInfo/{Cloud.UserId}/network"));
    }

    // J2: with the server out of reach the device has no network: the panel offers the guest
    // choices, and retry offers them again; a failed Facebook login offers the Facebook ones;
    // retry reloads the title, logout goes on as a guest.
    [Fact]
    public void J02_ConnectionFailRetryAndLogout()
    {
        string server = Environment.GetEnvironmentVariable("FOOTPATH_SERVER");
        Environment.SetEnvironmentVariable("FOOTPATH_SERVER", "http://127.0.0.1:9");
        ConnectionFailView view;
        try
        {
            GameHost.LoadTitle();
            GameHost.Step(1);
            Assert.Contains("choiceForGuest: active", GameHost.Run("show ConnectionFail/choiceForGuest"));
            Assert.Contains("choiceForFB: inactive", GameHost.Run("show ConnectionFail/choiceForFB"));
            view = Live<ConnectionFailView>();
            Do("call ConnectionFail.ClickRetry", () => Live<ConnectionFailView>() != view && Shown(Live<ConnectionFailView>()));
            view = Live<ConnectionFailView>();
            Assert.True(Field<GameObject>(view, "choiceForGuest").activeSelf);
        }
        finally
        {
            Environment.SetEnvironmentVariable("FOOTPATH_SERVER", server);
        }

        PlayerPrefs.SetString(UserData.KeyTypeLogin, "FB"); // no Facebook user: the login fails
        Do("call ConnectionFail.ClickRetry", () => Live<ConnectionFailView>() != view && !Field<GameObject>(Live<ConnectionFailView>(), "choiceForGuest").activeSelf);
        Assert.True(Shown(Live<ConnectionFailView>()));
        Assert.True(Field<GameObject>(Live<ConnectionFailView>(), "choiceForFB").activeSelf);

        Do("call ConnectionFail.ClickLogout", InMenu, 20);
        Assert.Equal("Device", PlayerPrefs.GetString(UserData.KeyTypeLogin));
        Assert.Equal(Information.System.GetDeviceHash(), Social.Info.userId);
    }

    const string FacebookUser = "1001;Ann;Lee;ann@example.com;1002:Bob:Ray";

    // J20: a guest links Facebook for the first time, is offered the popup and transfers its
    // scores and profile to the Facebook account; the guest's records go and the title reloads.
    [Fact]
    public void J20_ConnectFacebookTransfersGuestData()
    {
        GameHost.BootToMenu();
        string guest = Cloud.UserId;
        int month = Wait(RankingService.GetDayOneTimestamp());
        GameHost.Server.Write($"Score/Monthly/Best/{month}/{guest}", 420);
        GameHost.Server.Write($"Score/Monthly/Total/{month}/{guest}", 900);
        GameHost.Server.Write($"UserInfo/{guest}/userName", "Walker");
        UserData.Instance.UpdateName("Walker");
        UserData.Instance.AddMoney(321);
        Environment.SetEnvironmentVariable("FOOTPATH_FACEBOOK_USER", FacebookUser);

        var popup = Field<RectTransform>(Live<ConnectFacebookView>(), "_rTrfPopupFirstTimeLogin");
        Do("call OptionPanelUI.ConnectFacebook", () => popup.anchoredPosition.y == 0);
        Do("call ConnectFacebook.ClickTransferData", () => PlayerPrefs.GetString(UserData.KeyTypeLogin) == "FB" && InMenu(), 30);

        string fb = (string)GameHost.Server.Read("Facebook/1001");
        Assert.Equal(fb, Cloud.UserId);
        Assert.Equal("Facebook", Social.Info.network);
        Assert.Equal((420, 900), ((int)GameHost.Server.Read($"Score/Monthly/Best/{month}/{fb}"), (int)GameHost.Server.Read($"Score/Monthly/Total/{month}/{fb}")));
        Assert.Equal(("Walker", "FB"), ((string)GameHost.Server.Read($"UserInfo/{fb}/userName"), (string)GameHost.Server.Read($"UserInfo/{fb}/profileImg")));
        Assert.Equal(321d + 0, (double)GameHost.Server.Read($"Save/{fb}/PlayerProfile/money"));
        Assert.True(GameHost.Until(() => GameHost.Server.Read($"UserInfo/{guest}") == null && GameHost.Server.Read($"Score/Monthly/Best/{month}/{guest}") == null, 5));
    }

    // J20 when the transfer cannot finish: a Facebook sign-in cancelled during the transfer keeps
    // the guest's records, and the guest's menu comes back.
    [Fact]
    public void J20_FailedTransferKeepsGuestData()
    {
        GameHost.BootToMenu();
        string guest = Cloud.UserId;
        int month = Wait(RankingService.GetDayOneTimestamp());
        GameHost.Server.Write($"Score/Monthly/Best/{month}/{guest}", 420);
        Environment.SetEnvironmentVariable("FOOTPATH_FACEBOOK_USER", FacebookUser);
        var popup = Field<RectTransform>(Live<ConnectFacebookView>(), "_rTrfPopupFirstTimeLogin");
        Do("call OptionPanelUI.ConnectFacebook", () => popup.anchoredPosition.y == 0);

        Environment.SetEnvironmentVariable("FOOTPATH_FACEBOOK_USER", null);
        Facebook.Unity.FB.LogOut();
        var menu = Live<MainMenu>();
        Do("call ConnectFacebook.ClickTransferData", () => Live<MainMenu>() != menu && InMenu(), 30);
        Assert.Equal((guest, "Device"), (Cloud.UserId, PlayerPrefs.GetString(UserData.KeyTypeLogin, "Device")));
        Assert.Equal(420, (int)GameHost.Server.Read($"Score/Monthly/Best/{month}/{guest}"));
        Assert.NotNull(GameHost.Server.Read($"UserInfo/{guest}"));
    }

    // J1 with Facebook (my picture loaded), then J25: logging out sets the guest type and the title reloads as a guest.
    [Fact]
    public void J25_LogOutFacebookToGuest()
    {
        Environment.SetEnvironmentVariable("FOOTPATH_FACEBOOK_USER", FacebookUser);
        PlayerPrefs.SetString(UserData.KeyTypeLogin, "FB");
        GameHost.BootToMenu();
        Assert.Equal(("Facebook", "1001"), (Social.Info.network, Social.Info.userId));
        Assert.True(GameHost.Until(() => Social.Info.picture.width == 100, 5), "my picture did not load");

        Do("call OptionPanelUI.ClickLogoutFacebook", () => Scene == "Title");
        Assert.Equal("Device", PlayerPrefs.GetString(UserData.KeyTypeLogin));
        Assert.True(GameHost.Until(InMenu), "the guest menu did not come up");
        Assert.Equal(Information.System.GetDeviceHash(), Social.Info.userId);
        Assert.Equal("Device", (string)GameHost.Server.Read($"UserInfo/{Cloud.UserId}/network"));
    }

    // J29: a name change whose request fails leaves the 30 s watchdog running; its panel comes up
    // and Okay goes back to the title.
    [Fact]
    public void J29_ConnectionWatchdogBackToTitle()
    {
        GameHost.BootToMenu();
        var watchdog = Live<Footpath.Gameplay.ConnectionFail>();
        Do("call MainMenu.ClickEditUserInfo");
        Do("call EditUserInfoPanelUI.OnEndEditName Nomad");
        Offline(() =>
        {
            Do("call EditUserInfoPanelUI.ClickConfirmChangeName");
            GameHost.Step(20);
            Assert.False(Shown(watchdog));
        });
        GameHost.Step(11);
        Assert.True(Shown(watchdog));
        Do("call Footpath.Gameplay.ConnectionFail.ClickOkay", () => Scene == "Title");
    }
}
