using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using NorriLix;
using UnityEngine;
using Xunit;
using static JobKit;

/// <summary>The logins through NorriLix.Social, the profile kept locally and in the cloud, and the ad agent picked.</summary>
public class ProfileAndLoginTests
{
    public ProfileAndLoginTests() => GameHost.Reset();

    // The guest login answers only once its UserInfo record is on the server.
    [Fact]
    public void GuestLoginWritesItsUserInfoBeforeAnswering()
    {
        GameHost.LoginAsGuest();
        Assert.True(Social.Info.loggedIn);
        Assert.Equal(Information.System.GetDeviceHash(), Social.Info.userId);
        var record = GameHost.Server.Read("UserInfo/" + Cloud.UserId);
        Assert.Equal(("Device", Social.Info.userId), ((string)record["network"], (string)record["uid"]));
    }

    // Without a Facebook user the login is cancelled; with one it fills Social.Info (friends too)
    // and writes the Facebook record that the friends' rankings find through Facebook/<id>.
    [Fact]
    public void FacebookLoginIsCancelledWithoutAUserAndFillsTheProfileWithOne()
    {
        GameHost.LoadTitle(online: false);
        Social.Init(new FacebookSocial());
        Assert.False(Wait(Social.Login()));

        System.Environment.SetEnvironmentVariable("FOOTPATH_FACEBOOK_USER", "1001;Ann;Lee;ann@example.com;1002:Bob:Ray");
        Social.Init(new FacebookSocial());
        Assert.True(Wait(Social.Login()));
        Assert.Equal(("Facebook", "1001", "Ann", "Lee"), (Social.Info.network, Social.Info.userId, Social.Info.firstName, Social.Info.lastName));
        Assert.Equal(new[] { "1002" }, Social.Info.friends.Select(f => f.socialId));
        Assert.Equal("Facebook", (string)GameHost.Server.Read($"UserInfo/{Cloud.UserId}/network"));
        Assert.Equal(Cloud.UserId, (string)GameHost.Server.Read("Facebook/1001"));
    }

    // Saved locally, a profile comes back from PlayerPrefs; saved to the cloud, it is loaded back
    // into the same live object after a reset.
    [Fact]
    public void TheProfileRoundTripsThroughPlayerPrefsAndTheCloud()
    {
        GameHost.LoginAsGuest();
        var player = Local.GetProfile<PlayerProfile>();
        player.money = 777;
        Local.SaveProfile();
        Local.ResetProfile();
        Assert.Same(player, Local.GetProfile<PlayerProfile>());
        Assert.Equal(0, player.money);
        Assert.False(string.IsNullOrEmpty(player.characterIDCurrent));
        Local.Init();
        Assert.Equal(777, Local.GetProfile<PlayerProfile>().money);

        player = Local.GetProfile<PlayerProfile>();
        player.money = 888;
        player.removeAd = true;
        Assert.True(Wait(Cloud.SaveProfile()));
        Assert.Equal(888, (double)GameHost.Server.Read($"Save/{Cloud.UserId}/PlayerProfile/money"));
        Local.ResetProfile();
        Assert.True(Wait(Cloud.LoadProfile()));
        Assert.Same(player, Local.GetProfile<PlayerProfile>());
        Assert.Equal((888d, true), (player.money, player.removeAd));
    }

    class Agent : IAd
    {
        public bool ready;
        public bool IsReady() => ready;
        public Task<bool> Show() => Task.FromResult(true);
        public IEnumerator ShowCoroutine() { yield break; }
        public RewardStatus ShouldReward() => RewardStatus.YES;
    }

    // Ad hands on to the first agent with a video ready, and to none when none is.
    [Fact]
    public void AdPicksTheFirstReadyAgent()
    {
        Agent idle = new Agent(), ready = new Agent { ready = true }, later = new Agent { ready = true };
        Ad.Init(new IAd[] { idle, ready, later });
        Assert.Same(ready, Ad.ShowCoroutine());
        Assert.True(Ad.Ready() && Ad.Show().Result);

        Ad.Init(new IAd[] { idle });
        Assert.Null(Ad.ShowCoroutine());
        Assert.False(Ad.Ready() || Ad.Show().Result);
    }
}
