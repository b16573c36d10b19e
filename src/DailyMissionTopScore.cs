/*
 * Loads today's daily best-score rankings and switches the panel between world and friends tables.
 * Opening the panel starts an asynchronous load. That load gets today's timestamp, then the
 * player's own entry, then the friends and world lists in parallel. It then selects the world
 * table and raises the done event. Views subscribe to the UnityAction fields to show loading, swap
 * tables and refresh the player's own score.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public class DailyMissionTopScore : BasePanelUI {

    public UnityAction                WillLoadDataRanking;
    public UnityAction                DidLoadDataRanking;
    public UnityAction < int >        OnChangeTableRanking;
    public UnityAction < TypeUser >   OnChangeTypeUser;
    public UnityAction < TypeUser >             OnUpdateMyScore;

    public            List < UserInfo > BestScoreTopFriendsList { get; private set; }
    public            List < UserInfo > BestScoreTopWorldList   { get; private set; }
    public            int               RankOfTopFriends        { get; private set; }
    public            UserInfo          MyUserInfo;

    TypeUser _typeUserSelect;

    private int todayTimestamp;

    public enum TypeUser {
        TOPWORLD   = 0,
        TOPFRIENDS = 1,
    }

    public override void Init() {
        base.Init();
    }

    /// <summary>
    /// Runs as async void from the click handler, so callers don't wait for it. The lists are
    /// replaced with empty ones first, so anything that reads them mid-load sees no entries.
    /// </summary>
    async void LoadDataRankingDailyMission() {
        if ( WillLoadDataRanking != null )
            WillLoadDataRanking();

        BestScoreTopFriendsList = new List < UserInfo >();
        BestScoreTopWorldList   = new List < UserInfo >();

        todayTimestamp = await RankingService.GetTodayTimestamp();

        // MyUserInfo must be set before the two list requests, because both receive it and
        // IsMyUserInfo compares against its cloudId.
        MyUserInfo = await RankingService.GetMyRank($"Score/Daily/Best/{todayTimestamp}");

        var tasks = new[] {
            GetFriendsBest(),
            GetPlayersBest(),
        };

        await Task.WhenAll( tasks );
        ResetPanelToBestScoreTopWorld();

        if ( DidLoadDataRanking != null )
            DidLoadDataRanking();
    }

    async Task GetFriendsBest() {
        BestScoreTopFriendsList = await RankingService.GetFriendsRank($"Score/Daily/Best/{todayTimestamp}", MyUserInfo);
        // Takes the player's rank from their entry in the friends list, matched by cloudId.
        RankOfTopFriends = BestScoreTopFriendsList.Find( IsMyUserInfo ).rank;
    }

    async Task GetPlayersBest() {
        BestScoreTopWorldList = await RankingService.GetPlayersRank($"Score/Daily/Best/{todayTimestamp}", MyUserInfo);
    }

    public void ClosePanelRankingDailyMission() {
        SetPanelActive( false );
    }

    public void ClickOpenRankingPanel() {
        LoadDataRankingDailyMission();
        Debug.Log( "Click open ranking panel" );
    }

    public void ClickConnectFacebook() {
        MainUIManager.Instance.connectFacebook.Connect();
    }

    /// <summary>
    /// An index of 1 selects TOPWORLD, and any other value selects TOPFRIENDS. This differs from
    /// the enum values, where TOPWORLD is 0. Subscribers are told in order: table change, type
    /// change, then own-score update.
    /// </summary>
    public void ClickChangeTypeUser(int indexTypeUser) {
        _typeUserSelect = indexTypeUser == 1 ? TypeUser.TOPWORLD : TypeUser.TOPFRIENDS;
        ChangeTableRanking( GetIndexTableRanking() );
        
        if (OnChangeTypeUser != null)
            OnChangeTypeUser(_typeUserSelect);

        if (OnUpdateMyScore != null)
            OnUpdateMyScore(_typeUserSelect);
    }

    public void ChangeTableRanking(int indexTable) {
        if ( OnChangeTableRanking != null )
            OnChangeTableRanking( indexTable );
    }

    /// <summary>
    /// The world type maps to table 1, and the friends type maps to table 2.
    /// </summary>
    int GetIndexTableRanking() {
        return _typeUserSelect == TypeUser.TOPWORLD ? 1 : 2;
    }

    /// <summary>
    /// After each load, the panel returns to the world table with index 1.
    /// </summary>
    void ResetPanelToBestScoreTopWorld() {
        ClickChangeTypeUser( 1 );
    }

    bool IsMyUserInfo(UserInfo user) {
        return user.cloudId == MyUserInfo.cloudId;
    }
}
