using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using Footpath;
using NorriLix;
using UnityEngine;
using Xunit;

/// <summary>The server time, the score paths, the ranking queries and the rank, through the game's callers.</summary>
public class ServerAndRankingTests
{
    public ServerAndRankingTests() => GameHost.Reset();

    static long LocalMidnight(int year, int month, int day)
    {
        var date = new DateTime(year, month, day);
        return new DateTimeOffset(date, TimeZoneInfo.Local.GetUtcOffset(date)).ToUnixTimeSeconds();
    }

    // The month and day keys of the score boards are the local midnights of the server time's date;
    // the boards read the keys that GameManager writes, also where the local date is not the UTC
    // one (a zone 12 or 14 hours off UTC, whichever puts it on another date now).
    [Fact]
    public void MonthAndDayKeysAreTheLocalMidnightsOfTheServerTime()
    {
        var go = new GameObject("GameManager");
        go.SetActive(false);
        var game = go.AddComponent<GameManager>();
        foreach (long now in new[] { 1773589510L, 1772323199L })
        {
            var local = DateTimeOffset.FromUnixTimeSeconds(now).ToLocalTime();
            Assert.Equal(LocalMidnight(local.Year, local.Month, 1), game.GetTimeStampFirstDayOfMonth((int)now));
            Assert.Equal(LocalMidnight(local.Year, local.Month, local.Day), game.GetTimeStampFirstTimeOfDay((int)now));
        }

        string zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", DateTime.UtcNow.Hour >= 12 ? "Etc/GMT-14" : "Etc/GMT+12");
        TimeZoneInfo.ClearCachedData();
        try
        {
            Assert.NotEqual(DateTime.UtcNow.Date, DateTime.Now.Date);
            int today = JobKit.Wait(RankingService.GetTodayTimestamp()), month = JobKit.Wait(RankingService.GetDayOneTimestamp());
            int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Assert.Equal((game.GetTimeStampFirstTimeOfDay(now), game.GetTimeStampFirstDayOfMonth(now)), (today, month));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }

        // A device clock an hour ahead of the server maps back onto the server's time.
        long server = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600;
        Utils.SetTimeDifference(server);
        Assert.InRange(Utils.DateTimeToUnixTimestampToTimeServer(DateTime.Now), server - 2, server + 2);
        Assert.InRange((Utils.GetDateTimeByLocal(server) - DateTime.Now).TotalSeconds, -2, 2);
        Utils.SetTimeDifference(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
    }

    // GameManager keeps the best and adds to the total under its month key; RankingService reads
    // the same key and lists the top 100 by value, and the server's rank of the player agrees.
    [Fact]
    public void SubmittedScoresRankOnTheMonthlyBoards()
    {
        GameHost.BootToMenu();
        string me = Cloud.UserId;
        var game = GameManager.Instance;
        int month = JobKit.Wait(RankingService.GetDayOneTimestamp());
        string best = $"Score/Monthly/Best/{month}", total = $"Score/Monthly/Total/{month}";
        for (int i = 0; i < 102; i++)
        {
            GameHost.Server.Write($"{best}/p{i}", i);
            GameHost.Server.Write($"UserInfo/p{i}", new { uid = "u" + i, network = "Device", userName = "P" + i });
        }

        int done = 0;
        game.SubmitBestScore(50, GameManager.Mode.QUICKPLAY, ok => done += ok ? 1 : 0);
        Assert.True(GameHost.Until(() => done == 1 && (int?)GameHost.Server.Read($"{best}/{me}") == 50, 10));
        game.SubmitBestScore(40, GameManager.Mode.QUICKPLAY, ok => done += ok ? 1 : 0);
        game.SubmitScoreTotalMonthly(30, ok => done += ok ? 1 : 0);
        Assert.True(GameHost.Until(() => done == 3 && (int?)GameHost.Server.Read($"{total}/{me}") == 30, 10));
        game.SubmitScoreTotalMonthly(25, ok => done += ok ? 1 : 0);
        Assert.True(GameHost.Until(() => done == 4 && (int?)GameHost.Server.Read($"{total}/{me}") == 55, 10));
        Assert.Equal(50, (int)GameHost.Server.Read($"{best}/{me}"));

        var mine = JobKit.Wait(RankingService.GetMyRank(best));
        Assert.Equal((50, 52), (mine.score, mine.rank));
        var board = JobKit.Wait(RankingService.GetPlayersRank(best, mine));
        Assert.Equal(100, board.Count);
        Assert.Equal((101, 1), (board[0].score, board[0].rank));
        Assert.Equal((3, 99), (board.Last().score, board.Last().rank));
    }

    // A short name (trimmed) and a taken one (child equal to the name) are refused with their messages.
    [Fact]
    public void ChooseNameRefusesShortAndTakenNames()
    {
        GameHost.LoginAsGuest();
        GameHost.Server.Write("UserInfo/someone", new { uid = "x", network = "Device", userName = "Taken" });
        var kit = new SceneKit();
        var choose = kit.Go("ChooseName", null, typeof(ChooseName)).GetComponent<ChooseName>();
        kit.Activate();
        choose.Init();
        var messages = new List<string>();
        choose.DidChooseName += messages.Add;

        foreach (var name in new[] { " A ", "Taken" })
        {
            int before = messages.Count;
            choose.OnEndEditName(name);
            choose.ClickConfirmChooseName();
            Assert.True(GameHost.Until(() => messages.Count > before, 10));
        }
        Assert.Equal(new[] { I2.Loc.LocalizationManager.GetTranslation("nameIsShort"), I2.Loc.LocalizationManager.GetTranslation("nameTaken") }, messages);
    }
}
