using System.Linq;
using NorriLix;
using Xunit;
using static JobKit;

/// <summary>The monthly ranking screen: best and total, world and friends.</summary>
public class RankingJobTests
{
    public RankingJobTests() => JobKit.Reset();

    // J19: the ranking opens on the world best board, ranked with a shared rank for a tie and my
    // row; the total board and the friends board follow the buttons.
    [Fact]
    public void J19_MonthlyRanking()
    {
        GameHost.BootToMenu();
        string me = Cloud.UserId;
        int month = Wait(RankingService.GetDayOneTimestamp());
        foreach (var (who, best, total) in new[] { (me, 50, 100), ("p1", 80, 70), ("p2", 50, 60) })
        {
            GameHost.Server.Write($"Score/Monthly/Best/{month}/{who}", best);
            GameHost.Server.Write($"Score/Monthly/Total/{month}/{who}", total);
        }
        GameHost.Server.Write("UserInfo/p1", new { uid = "u1", network = "Device", userName = "Ann" });
        GameHost.Server.Write("UserInfo/p2", new { uid = "u2", network = "Device", userName = "Bo" });
        var view = Live<RankingUIView>();
        TableRankingView Table(string name) => Field<TableRankingView>(view, name);
        var worldBest = Table("_tableRankingBestScoreTopWorld");
        Do("call MainButtonMenu.MainClickChangeMenu RANKING", () => Shown(view) && worldBest.dataList.Count == 3, 15);
        Assert.Equal(new[] { 1, 2, 2 }, worldBest.dataList.Select(u => u.rank));
        Assert.Equal("Ann", Text(worldBest.rankingInfoViewList[0], "_nameText"));
        Assert.Equal($"{50:N0}m", Text(Field<RankingInfoView>(view, "_myRankingInfo"), "_scoreText"));

        var worldTotal = Table("_tableRankingTotalScoreTopWorld");
        Do("call RankingUI.ClickChangeTypeScore 2", () => worldTotal.gameObject.activeSelf && !worldBest.gameObject.activeSelf);
        Assert.Equal((me, 1), (worldTotal.dataList[0].cloudId, worldTotal.dataList[0].rank));
        Assert.Equal($"{100:N0}m", Text(Field<RankingInfoView>(view, "_myRankingInfo"), "_scoreText"));

        var friendsTotal = Table("_tableRankingTotalScoreTopFriends");
        Do("call RankingUI.ClickChangeTypeUser 2", () => friendsTotal.gameObject.activeSelf && !worldTotal.gameObject.activeSelf);
        Assert.Equal(me, friendsTotal.dataList.Single().cloudId);
    }
}
