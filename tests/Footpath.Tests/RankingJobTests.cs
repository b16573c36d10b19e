using System.Linq;
using NorriLix;
using UnityEngine;
using Xunit;
using static JobKit;

/// <summary>The monthly ranking screen: best and total, world and friends.</summary>
public class RankingJobTests
{
    public RankingJobTests() => JobKit.Reset();

    // J19: a guest's ranking opens on the world best board (a Facebook player on it with a
    // picture), ranked with a shared rank for a tie and my row; the total board follows its
    // button, and the friends board offers a guest the Facebook link instead.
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
        GameHost.Server.Write("UserInfo/p1", new { uid = "1002", network = "Facebook", first_name = "Ann", last_name = "Lee" });
        GameHost.Server.Write("UserInfo/p2", new { uid = "u2", network = "Device", userName = "Bo" });
        var view = Live<RankingUIView>();
        TableRankingView Table(string name) => Field<TableRankingView>(view, name);
        var worldBest = Table("_tableRankingBestScoreTopWorld");
        Do("call MainButtonMenu.MainClickChangeMenu RANKING", () => Shown(view) && worldBest.dataList.Count == 3, 15);
        Assert.Equal(new[] { 1, 2, 2 }, worldBest.dataList.Select(u => u.rank));
        Assert.Equal("Ann Lee", Text(worldBest.rankingInfoViewList[0], "_nameText"));
        Assert.False(Table("_tableRankingBestScoreTopFriends").gameObject.activeSelf);
        Assert.Equal($"{50:N0}m", Text(Field<RankingInfoView>(view, "_myRankingInfo"), "_scoreText"));

        var worldTotal = Table("_tableRankingTotalScoreTopWorld");
        Do("call RankingUI.ClickChangeTypeScore 2", () => worldTotal.gameObject.activeSelf && !worldBest.gameObject.activeSelf);
        Assert.Equal((me, 1), (worldTotal.dataList[0].cloudId, worldTotal.dataList[0].rank));
        Assert.Equal($"{100:N0}m", Text(Field<RankingInfoView>(view, "_myRankingInfo"), "_scoreText"));

        var link = Field<GameObject>(view, "_objBtnLinkFacebook");
        Assert.False(link.activeSelf);
        Do("call RankingUI.ClickChangeTypeUser 2", () => link.activeSelf && !worldTotal.gameObject.activeSelf);
        Assert.False(Table("_tableRankingTotalScoreTopFriends").gameObject.activeSelf);
    }
}
