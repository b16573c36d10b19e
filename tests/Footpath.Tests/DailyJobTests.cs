using System;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static JobKit;

/// <summary>The daily mission: plays left, extra plays, the reward for yesterday's rank, the reward table and the day's board.</summary>
public class DailyJobTests
{
    public DailyJobTests() => JobKit.Reset();

    static long Today() => Wait(RankingService.GetTodayTimestamp());

    static bool DailyRun() => GameManager.Instance != null && GameManager.Instance.isPlaying && GameManager.Instance.gameMode == GameManager.Mode.DAILY;

    // J13: the panel shows the plays left and the day's best and rank; closing goes home; a play
    // spends one and starts a daily run.
    [Fact]
    public void J13_DailyMissionOpenAndPlay()
    {
        GameHost.BootToMenu();
        UserData.Instance.PlayerProfile.tutorial = true;
        long today = Today();
        GameHost.Server.Write($"Score/Daily/Best/{today}/{Cloud.UserId}", 250);
        var daily = Live<DailyMissionUIPanelView>();
        Do("call MainButtonMenu.OpenPanelDailyMission", () => Shown(daily) && Text(daily, "_limitPlayText") == "3");
        Assert.Equal(("250", "1", true), (Text(daily, "_bestDistanceText"), Text(daily, "_rankBestText"), Field<GameObject>(daily, "freeplay").activeSelf));
        Do("call MainButtonMenu.ClosePanelDailyMission", () => !Shown(daily) && Shown(Live<MainMenuView>()));

        Do("call MainButtonMenu.OpenPanelDailyMission", () => Shown(daily));
        Do("call DailyMissionUIPanel.ClickPlayDailyMission", DailyRun, 15);
        Assert.Equal((2, (double)today), (UserData.Instance.DailyMissionProfile.playLimit, UserData.Instance.DailyMissionProfile.timeStamp));
    }

    // J14: with no plays left the extra-play panel opens (cancel closes it), its ad button on only
    // while an ad is ready; paying takes the gold and starts a daily run; back in the menu, an ad
    // does the same.
    [Fact]
    public void J14_DailyExtraPlayForGoldOrAd()
    {
        GameHost.BootToMenu();
        UserData.Instance.PlayerProfile.tutorial = true;
        UserData.Instance.DailyMissionProfile.playLimit = 0;
        UserData.Instance.DailyMissionProfile.timeStamp = Today();
        UserData.Instance.AddMoney(150);
        void OpenExtra()
        {
            var daily = Live<DailyMissionUIPanelView>();
            Do("call MainButtonMenu.OpenPanelDailyMission", () => Shown(daily) && Text(daily, "_limitPlayText") == "0");
            Do("call DailyMissionUIPanel.ClickPlayDailyMission", () => Shown(Live<DailyMissionAdUIPanelView>()));
        }
        OpenExtra();
        Do("call DailyMissionAdUIPanel.ClickCancel", () => !Shown(Live<DailyMissionAdUIPanelView>()));

        // Each opening shows whether an ad is ready: none without an ad network, then one.
        var watchAd = Field<Button>(Live<DailyMissionAdUIPanelView>(), "_btnWatchAd");
        Ad.Init(new IAd[0]);
        Do("call DailyMissionUIPanel.ClickPlayDailyMission", () => Shown(Live<DailyMissionAdUIPanelView>()));
        Assert.False(watchAd.interactable);
        Do("call DailyMissionAdUIPanel.ClickCancel", () => !Shown(Live<DailyMissionAdUIPanelView>()));
        Ad.Init(new IAd[] { new AdMobAd() });
        Do("call DailyMissionUIPanel.ClickPlayDailyMission", () => Shown(Live<DailyMissionAdUIPanelView>()));
        Assert.True(watchAd.interactable);
        Do("call DailyMissionAdUIPanel.ClickPayForPlay", DailyRun, 15);
        Assert.Equal(50, UserData.Instance.PlayerProfile.money);

        var menu = Live<MainMenu>();
        Do("call GameManager.BackToMenu", () => Live<MainMenu>() != menu && InMenu(), 20);
        Assert.False(GameManager.Instance.isPlaying);
        OpenExtra();
        Do("call DailyMissionAdUIPanel.ClickWatchAd", DailyRun, 15);
        Assert.Equal(50, UserData.Instance.PlayerProfile.money);
    }

    // J16: yesterday's rank 4 (or 102, no prize) shows its tier's prize with the badge on; the
    // claim adds it once, turns the badge off and closes the round, so the daily panel opens
    // instead of the reward next time, also after a new launch.
    [Theory]
    [InlineData(3, 500)]
    [InlineData(101, 0)]
    public void J16_DailyRewardClaim(int above, int prize)
    {
        long yesterday = Today() - 86400;
        SaveInCloud(() => Local.GetProfile<DailyMissionProfile>().timeStamp = yesterday);
        for (int i = 0; i < above; i++)
            GameHost.Server.Write($"Score/Daily/Best/{yesterday}/p{i}", 500 + i);
        GameHost.Server.Write($"Score/Daily/Best/{yesterday}/{Guest}", 300);
        GameHost.BootToMenu();
        var badge = Field<Image>(Live<MainMenuView>(), "_iconNotiRewardDailyMission").gameObject;
        Assert.True(badge.activeSelf);

        var result = Live<DailyMissionResultUIPanelView>();
        Do("call MainButtonMenu.OpenPanelDailyMission", () => Shown(result) && Text(result, "_rank") == $"{above + 1}");
        Assert.Equal("300m", Text(result, "_score"));
        Do("call DailyMissionResultUIPanel.ClickClaimReward", () => !Shown(result));
        Assert.Equal(((double)prize, 0d, false), (UserData.Instance.PlayerProfile.money, UserData.Instance.DailyMissionProfile.timeStamp, badge.activeSelf));
        Assert.True(GameHost.Until(() => (double?)GameHost.Server.Read($"Save/{Cloud.UserId}/DailyMissionProfile/timeStamp") == 0, 5));
        Assert.Equal((double)prize, (double)GameHost.Server.Read($"Save/{Cloud.UserId}/PlayerProfile/money"));

        var daily = Live<DailyMissionUIPanelView>();
        Do("call MainButtonMenu.OpenPanelDailyMission", () => Shown(daily) && Text(daily, "_limitPlayText") == "3");
        Assert.False(Shown(result));
        GameHost.BootToMenu();
        Assert.False(Field<Image>(Live<MainMenuView>(), "_iconNotiRewardDailyMission").gameObject.activeSelf);
        Assert.Equal((double)prize, UserData.Instance.PlayerProfile.money);
    }

    // J16 and J13 offline: a pending reward's load closes its clock and shows no prize (online
    // again it shows); the daily panel's load closes its clock and the panel opens; closing it
    // goes home; the panel's first load (Init) still ends.
    [Fact]
    public void J13_J16_DailyLoadsEndOffline()
    {
        long yesterday = Today() - 86400;
        SaveInCloud(() => Local.GetProfile<DailyMissionProfile>().timeStamp = yesterday);
        GameHost.Server.Write($"Score/Daily/Best/{yesterday}/{Guest}", 300);
        GameHost.BootToMenu();
        Assert.True(GameHost.Until(() => MainUIManager.Instance.dailyMissionUI.MyScoreData != null), "the daily panel did not load");
        var result = Live<DailyMissionResultUIPanelView>();
        var daily = Live<DailyMissionUIPanelView>();
        var clock = LoadingClockPanel.Instance.gameObject;
        Offline(() => Do("call MainButtonMenu.OpenPanelDailyMission", () => !clock.activeSelf));
        Assert.False(Shown(result));
        Do("call MainButtonMenu.OpenPanelDailyMission", () => Shown(result) && Text(result, "_rank") == "1");
        Do("call DailyMissionResultUIPanel.ClickClaimReward", () => !Shown(result));

        UserData.Instance.DailyMissionProfile.timeStamp = Today();
        Offline(() =>
        {
            Do("call MainButtonMenu.OpenPanelDailyMission", () => Shown(daily) && !clock.activeSelf);
            Do("call MainButtonMenu.ClosePanelDailyMission", () => !Shown(daily) && Shown(Live<MainMenuView>()));
            bool loaded = false;
            MainUIManager.Instance.dailyMissionUI.DidLoadData += () => loaded = true;
            MainUIManager.Instance.dailyMissionUI.Init();
            Assert.True(GameHost.Until(() => loaded, 10), "the first load did not end");
        });
    }

    // The prize tier by rank: 1st, 2nd, 3rd, 4-10, 11-100 from DailyMissionConfig, none past 100.
    [Fact]
    public void DailyPrizeFollowsTheRankTier()
    {
        GameHost.BootToMenu();
        long yesterday = Today() - 86400;
        UserData.Instance.DailyMissionProfile.timeStamp = yesterday;
        for (int i = 0; i < 100; i++)
            GameHost.Server.Write($"Score/Daily/Best/{yesterday}/p{i}", i + 2);
        var result = Live<DailyMissionResultUIPanelView>();
        foreach (var (rank, price) in new[] { (1, 3000), (2, 2000), (3, 1000), (4, 500), (10, 500), (11, 200), (100, 200), (101, 0) })
        {
            GameHost.Server.Write($"Score/Daily/Best/{yesterday}/{Cloud.UserId}", 102 - rank); // rank - 1 players above
            bool loaded = false;
            MainUIManager.Instance.dailyMissionResultUI.LoadDataResult(() => loaded = true);
            Assert.True(GameHost.Until(() => loaded, 10));
            Assert.Equal(rank.ToString(), Text(result, "_rank"));
            Assert.Equal(price > 0, Field<GameObject>(result, "_groupTextBtnPrice").activeSelf);
            Assert.Equal(price == 0, Field<GameObject>(result, "_groupTextBtnNoReward").activeSelf);
            if (price > 0)
                Assert.Equal($"{price:N0}", Text(result, "_price"));
        }
    }

    // J17: the reward table shows each tier of DailyMissionConfig, then closes.
    [Fact]
    public void J17_DailyRewardTable()
    {
        GameHost.BootToMenu();
        var info = Live<DailyMissionRewardInfoView>();
        var config = Local.GetConfig<DailyMissionConfig>();
        Do("call DailyMissionRewardInfo.ClickOpenRewardInfo", () => Shown(info));
        foreach (var (row, tier, ranks) in new[] { ("_reward1stInfo", config.price1st, "1"), ("_reward2ndInfo", config.price2nd, "2"),
            ("_reward3rdInfo", config.price3rd, "3"), ("_reward4thInfo", config.price4th, "4 - 10"), ("_reward5thInfo", config.price5th, "11 - 100") })
        {
            object shown = Field<object>(info, row);
            Assert.Equal((ranks, $"{tier.price:N0}"), (Text(shown, "rankText"), Text(shown, "rewardText")));
        }
        Do("call DailyMissionRewardInfo.ClickCloseRewardInfo", () => !Shown(info));
    }

    // J18: a guest's board of today lists the players ranked (a tie shares its rank; a Facebook
    // player with a picture) with my own row; the friends board offers a guest the Facebook link;
    // connect offers the Facebook popup; the board closes.
    [Fact]
    public void J18_DailyTopScore()
    {
        GameHost.BootToMenu();
        long today = Today();
        GameHost.Server.Write($"Score/Daily/Best/{today}/{Cloud.UserId}", 40);
        GameHost.Server.Write($"Score/Daily/Best/{today}/p1", 90);
        GameHost.Server.Write($"Score/Daily/Best/{today}/p2", 40);
        GameHost.Server.Write("UserInfo/p1", new { uid = "1002", network = "Facebook", userName = "Zed" });
        GameHost.Server.Write("UserInfo/p2", new { uid = "u2", network = "Device", userName = "Ty" });
        var top = Live<DailyMissionTopScoreView>();
        var world = Field<TableRankingView>(top, "_tableRankingBestScoreTopWorld");
        var friends = Field<TableRankingView>(top, "_tableRankingBestScoreTopFriends");
        Do("call DailyMissionTopScore.ClickOpenRankingPanel", () => Shown(top) && world.dataList.Count == 3, 15);
        Assert.Equal(new[] { 1, 2, 2 }, world.dataList.Select(u => u.rank));
        Assert.Equal("Zed", Text(world.rankingInfoViewList[0], "_nameText"));
        string shown = GameHost.Run("show");
        Assert.Contains($"DailyMissionTopScore/myRankingInfo/scoreText: {40:N0}m", shown);
        Assert.DoesNotContain("RankingUI/", shown);
        Assert.Equal(2, Live<DailyMissionTopScore>().MyUserInfo.rank);

        var link = Field<GameObject>(top, "_objBtnLinkFacebook");
        Assert.False(friends.gameObject.activeSelf || link.activeSelf);
        Do("call DailyMissionTopScore.ClickChangeTypeUser 0", () => link.activeSelf && !world.gameObject.activeSelf);
        Assert.False(friends.gameObject.activeSelf);

        Environment.SetEnvironmentVariable("FOOTPATH_FACEBOOK_USER", "1001;Ann;Lee;ann@example.com;");
        var popup = Field<RectTransform>(Live<ConnectFacebookView>(), "_rTrfPopupFirstTimeLogin");
        Do("call DailyMissionTopScore.ClickConnectFacebook", () => popup.anchoredPosition.y == 0);
        Do("call DailyMissionTopScore.ClosePanelRankingDailyMission", () => !Shown(top));
    }
}
