using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorriLix;
using UnityEditor;
using UnityEngine;
using Xunit;
using static JobKit;

/// <summary>The editor menus and the NorriLix services that no screen reaches.</summary>
public class ServiceJobTests
{
    public ServiceJobTests() => JobKit.Reset();

    // J32: each editor menu item runs as the editor would call it; the SKU window opens.
    [Fact]
    public void J32_EditorMenus()
    {
        var items = typeof(Editor).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(m => m.IsDefined(typeof(MenuItem))).ToList();
        Assert.Equal(4, items.Count);
        var logs = Logged(() => items.ForEach(m => m.Invoke(null, null)));
        Assert.Contains("Material created", logs);
        Assert.Contains("Prefab created", logs);
        Assert.Contains("[Stores] SKU list window opened", logs);
    }

    // J33: the top players of a network with no scores are none; out of reach the board, a gift
    // sent and the gifts fetched report failure; a gift sent through Social reaches the server, is
    // fetched and accepted; a Facebook login whose user cannot be submitted fails; a score post and
    // an invite carry their texts from SocialConfig (the score post falls back to the default
    // link), an achievement with no entry there is not posted; notifications, analytics and the
    // Facebook example menus return.
    [Fact]
    public void J33_ServicesNotReachedByAScreen()
    {
        GameHost.LoginAsGuest();
        string me = Social.Info.userId;
        Assert.True(Wait(Social.GetTopPlayers(10)));
        Assert.Empty(Social.Info.topPlayers);
        Offline(() =>
        {
            Assert.False(Wait(Social.GetTopPlayers(10)));
            Assert.False(Wait(Social.SendGift(me, "a coin")).succeeded);
            Assert.False(Wait(Social.GetGift()));
        });
        var sent = Wait(Social.SendGift(me, "a coin"));
        Assert.True(sent.succeeded);
        Assert.True(Wait(Social.GetGift()));
        var gift = Social.Info.gifts.Single();
        Assert.Equal((me, "a coin"), (gift.senderId, gift.payload));
        Assert.True(Wait(Social.AcceptGift(gift.requestId)));
        Assert.Equal("Y", (string)GameHost.Server.Read($"Gift/{Cloud.UserId}").First.First["accept_status"]);

        Environment.SetEnvironmentVariable("FOOTPATH_FACEBOOK_USER", "1001;Ann;Lee;ann@example.com;");
        Social.Init(new FacebookSocial());
        Offline(() => Assert.False(Wait(Social.Login())));
        Assert.True(Wait(Social.Login()));
        Assert.False(Wait(Social.PostAchivement("first_run")));

        var menus = new List<Facebook.Unity.Example.MenuBase>();
        var logs = Logged(() =>
        {
            // The Facebook example menus, each with its button pressed once.
            foreach (var (menu, button) in new[] { ("AppEvents", "Log FB App Event"), ("AccessTokenMenu", "Refresh Access Token"), ("AppLinks", "Get App Link") })
            {
                menus.Add((Facebook.Unity.Example.MenuBase)new GameObject(menu).AddComponent(typeof(TitleManager).Assembly.GetType("Facebook.Unity.Example." + menu)));
                menus.Last().Press(button);
            }
            GameHost.Step(0.1f);
            Wait(Social.Invite());
            Wait(Social.PostScore(120));
            Notification.SetNotification("Come back", 3600);
            Notification.DeleteNotifications();
            new FacebookAnalytic().LogEvent("run_end", new Dictionary<string, string> { ["distance"] = "120" });
        });
        Assert.Contains(logs, l => l.StartsWith("[Notifications] #") && l.EndsWith("Come back"));
        Assert.Contains("[Notifications] all cancelled", logs);
        Assert.Contains(logs, l => l.StartsWith("[Facebook] app event run_end"));
        Assert.Contains(logs, l => l.StartsWith("[Facebook] app event " + Facebook.Unity.AppEventName.UnlockedAchievement));
        Assert.All(menus.Skip(1), m => Assert.NotNull(m.LastResponse));
        Assert.Contains("[Facebook] app request cancelled: " + Local.GetConfig<SocialConfig>().inviteMessage, logs);
        Assert.Contains("[Facebook] feed share cancelled: I ran 120 m on the footpath. Can you beat it? https://example.com/footpath", logs);
    }
}
