/*
 * Loads friends' best scores for the current period and reports which friend sits next above a
 * running distance. Setup opens the loading panel, and the loading step closes it when done.
 * QUICKPLAY reads the monthly board keyed by a first-day timestamp; other modes read the daily
 * board keyed by today. UpdateCompareRanking depends on Setup having finished, since the list is
 * unset until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using static GameManager;

public class CompareRankingInGame : BasePanelUI
{
    public List<UserInfo> BestScoreTopFriendsList { get; private set; }
    public Action<UserInfo, int> OnUpdateCompareRanking;

    private async Task LoadScoreFriends(Mode mode)
    {
        var timestamp = mode == Mode.QUICKPLAY ? await RankingService.GetDayOneTimestamp() : await RankingService.GetTodayTimestamp();

        var period = mode == Mode.QUICKPLAY ? "Monthly" : "Daily";
        var myUserInfo = await RankingService.GetMyRank($"Score/{period}/Best/{timestamp}");
        BestScoreTopFriendsList = await RankingService.GetFriendsRank($"Score/{period}/Best/{timestamp}", myUserInfo);

        // Only positive scores at or above the player's own best are kept, in ascending order.
        // Example: friends 50, 120 and 300 with an own best of 100 give [120, 300].
        BestScoreTopFriendsList = BestScoreTopFriendsList.Where(w => w.score > 0 && w.score >= myUserInfo.score).OrderBy(w => w.score )
            .ToList();
        
        LoadingClockPanel.Instance.Close();
    }

    public async Task Setup(Mode mode)
    {

        LoadingClockPanel.Instance.Open();
        await LoadScoreFriends(mode);
    }

    public void UpdateCompareRanking(int currentDistance)
    {
        UserInfo userInfoAboveCurrentScore = GetUserInfoAboveCurrentScore(currentDistance);
        OnUpdateCompareRanking?.Invoke(userInfoAboveCurrentScore, currentDistance);
    }

    private UserInfo GetUserInfoAboveCurrentScore(int currentDistance)
    {
        // Because the list is ascending, the first match is the nearest friend still ahead. With
        // [120, 300] and distance 130 this gives 300, and past 300 it gives null.
        return BestScoreTopFriendsList.Where(u => u.score >= currentDistance).FirstOrDefault();
    }
}
