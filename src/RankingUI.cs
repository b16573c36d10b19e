/*
 * Loads the monthly best-score and total-score leaderboards from RankingService each time the
 * panel is shown, then switches the view to best score among the top world players.
 * LoadDataRanking gets a day-one timestamp that goes into every leaderboard path, then the
 * player's own two entries, then runs four list fetches at once. Two fields hold the selected
 * score type and user type. The click handlers change one of them, map the pair to a table index
 * from 1 to 4, and raise events so listeners swap tables and refresh the player's score.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RankingUI : BasePanelUI
{
    public enum TypeScore
    {
        BESTSCORE,
        TOTALSCORE,
    }

    public enum TypeUser
    {
        TOPWORLD,
        TOPFRIENDS,
    }
    
    public UnityAction WillLoadDataRanking;
    public UnityAction DidLoadDataRanking;
    public UnityAction<TypeUser> OnChangeTypeUser;
    public UnityAction<TypeScore> OnChangeTypeScore;
    public UnityAction<TypeScore, TypeUser> OnUpdateMyScore;
    public UnityAction<int> OnChangeTableRanking;

    public List<UserInfo> BestScoreTopFriendsList {get; private set;}
    public List<UserInfo> BestScoreTopWorldList { get; private set; }
    public List<UserInfo> TotalScoreTopFriendsList { get; private set; }
    public List<UserInfo> TotalScoreTopWorldList { get; private set; }
    public UserInfo MyUserInfoBestScore { get; private set; }
    public UserInfo MyUserInfoTotalScore { get; private set; }

    
    public int RankBestScoreOfTopFriends {get; private set;}
    public int RankTotalScoreOfTopFriends {get; private set;}

    private int dayOneTimestamp;

    private TypeScore _typeScoreSelect;
    private TypeUser _typeUserSelect;

    public override void Init()
    {
        base.Init();
        
    }

    /// <summary>
    /// Declared async void and started from SetPanelActive without waiting, so listeners learn when
    /// it finishes through DidLoadDataRanking.
    /// </summary>
    private async void LoadDataRanking()
    {
        WillLoadDataRanking?.Invoke();
        
        BestScoreTopFriendsList = new List<UserInfo>();
        BestScoreTopWorldList = new List<UserInfo>();

        // The timestamp must come first because every path below includes it, and both own-rank
        // entries must be loaded before the tasks, which take them as arguments.
        dayOneTimestamp = await RankingService.GetDayOneTimestamp();
        MyUserInfoBestScore = await RankingService.GetMyRank($"Score/Monthly/Best/{dayOneTimestamp}");
        MyUserInfoTotalScore = await RankingService.GetMyRank($"Score/Monthly/Total/{dayOneTimestamp}");

        
        // Each task starts as soon as the array is built, so all four fetches run concurrently;
        // each one writes a different property.
        var tasks = new[]
        {
            GetFriendsBest(),
            GetFriendsTotal(),
            GetPlayersBest(),
            GetPlayersTotal()
        };
        
        await Task.WhenAll(tasks);
        
        // Runs only after WhenAll, so the table-change events fire when all four lists are filled.
        ResetPanelToBestScoreTopWorld();
        Debug.Log("Load Data Ranking");
        DidLoadDataRanking?.Invoke();
    }

    private async Task GetFriendsBest()
    {
        BestScoreTopFriendsList = await RankingService.GetFriendsRank($"Score/Monthly/Best/{dayOneTimestamp}", MyUserInfoBestScore);
        // The player's rank among friends is read from the list entry whose cloudId matches the
        // player's own best-score entry.
        RankBestScoreOfTopFriends = BestScoreTopFriendsList.Find(user => user.cloudId == MyUserInfoBestScore.cloudId).rank;
    }

    private async Task GetFriendsTotal()
    {
        TotalScoreTopFriendsList = await RankingService.GetFriendsRank($"Score/Monthly/Total/{dayOneTimestamp}", MyUserInfoTotalScore);
        RankTotalScoreOfTopFriends = TotalScoreTopFriendsList.Find(user => user.cloudId == MyUserInfoTotalScore.cloudId).rank;
    }

    private async Task GetPlayersBest()
    {
        BestScoreTopWorldList = await RankingService.GetPlayersRank($"Score/Monthly/Best/{dayOneTimestamp}", MyUserInfoBestScore);
    }
    
    private async Task GetPlayersTotal()
    {
        TotalScoreTopWorldList = await RankingService.GetPlayersRank($"Score/Monthly/Total/{dayOneTimestamp}", MyUserInfoTotalScore);
    }
    
    public void ClickChangeTypeScore(int indexTypeScore)
    {
        // Index 1 selects best score, and any other value selects total score.
        _typeScoreSelect = indexTypeScore == 1 ? TypeScore.BESTSCORE : TypeScore.TOTALSCORE;
        ChangeTableRanking(GetIndexTableRanking());
        
        OnChangeTypeScore?.Invoke(_typeScoreSelect);
        OnUpdateMyScore?.Invoke(_typeScoreSelect, _typeUserSelect);
    }

    public void ClickChangeTypeUser(int indexTypeUser)
    {
        _typeUserSelect = indexTypeUser == 1 ? TypeUser.TOPWORLD : TypeUser.TOPFRIENDS;
        ChangeTableRanking(GetIndexTableRanking());
        
        OnChangeTypeUser?.Invoke(_typeUserSelect);
        OnUpdateMyScore?.Invoke(_typeScoreSelect, _typeUserSelect);
    }

    public void ChangeTableRanking(int indexTable)
    {
        OnChangeTableRanking?.Invoke(indexTable);
    }

    /// <summary>
    /// Maps the selection to a table index: best score is 1 for world and 2 for friends, total
    /// score is 3 for world and 4 for friends. For example, after the reset both choices are 1, so
    /// this returns 1.
    /// </summary>
    private int GetIndexTableRanking()
    {
        if (_typeUserSelect == TypeUser.TOPWORLD)
        {
            if (_typeScoreSelect == TypeScore.BESTSCORE)
            {
                return 1;
            }
            
            return 3;
        }

        if (_typeScoreSelect == TypeScore.BESTSCORE)
        {
            return 2;
        }

        return 4;
    }
    
    private void ResetPanelToBestScoreTopWorld()
    {
        // The first call raises its events while the previous user type is still selected, and the
        // second call raises them again with top world. OnUpdateMyScore therefore fires twice.
        ClickChangeTypeScore(1);
        ClickChangeTypeUser(1);
    }
    
    public void ClickConnectFacebook()
    {
        MainUIManager.Instance.connectFacebook.Connect();
    }
    
    public void ClickInfoRanking()
    {
        MainUIManager.Instance.infoUI.SetInfo(InformationPopup.TypeInfo.RANKING);
        MainUIManager.Instance.infoUI.SetPanelActive(true);
    }
    
    public override void SetPanelActive(bool isActive)
    {
        base.SetPanelActive(isActive);

        // Data reloads on every show once Init has run, and hiding the panel leaves the lists in
        // place.
        if (isActive && Initialized)
        {
            LoadDataRanking();
        }
    }
}
