/*
 * Drives the on-screen side of a daily top-score ranking panel by reacting to events raised by the
 * DailyMissionTopScore component on the same object. Awake wires its handlers to those events, so
 * the flow runs as: a load starts and the loading clock shows, then the data arrives and both
 * tables are filled from copies of the world and friends lists, after which the panel moves on
 * screen and plays its open animation. Hiding waits for the close animation and then parks the
 * panel far above the view instead of deactivating it. The _panelCurrentOpen field records which
 * table or link object is visible, so switches can hide the old one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

[RequireComponent(typeof(DailyMissionTopScore)),RequireComponent(typeof(RectTransform))]
public class DailyMissionTopScoreView : MonoBehaviour {
    private DailyMissionTopScore _main;
    private RectTransform _rTrf;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private RankingInfoView _myRankingInfo;

    [Space(1f), SerializeField]
    private TableRankingView _tableRankingBestScoreTopWorld;
    [SerializeField]
    private TableRankingView _tableRankingBestScoreTopFriends;

    [Header("Button Change Panel"),SerializeField]
    private ButtonChangePanelRankingView _btnTopWorld;
    [SerializeField]
    private ButtonChangePanelRankingView _btnTopFriends;

    [SerializeField]
    private GameObject _objBtnLinkFacebook;

    /// <summary>
    /// Holds whichever of the world table, the friends table or the link-button object is visible;
    /// Awake seeds it with the world table so the first switch has something to hide.
    /// </summary>
    private GameObject _panelCurrentOpen;

    private void Awake() {
        _main = GetComponent<DailyMissionTopScore>();
        _rTrf = GetComponent<RectTransform>();
        // Handlers are attached here, so this component must have woken before
        // DailyMissionTopScore raises any of these events.
        _main.OnActive += SetActivePanel;
        _main.WillLoadDataRanking += LoadingDataRanking;
        _main.DidLoadDataRanking += SetDataRanking;
        _main.OnChangeTableRanking += ChangeTableRanking;
        _main.OnChangeTypeUser += CheckActiveButtonTypeUser;
        _main.OnUpdateMyScore += UpdateMyScore;
        _panelCurrentOpen = _tableRankingBestScoreTopWorld.gameObject;
    }

    private void LoadingDataRanking() {
        LoadingClockPanel.Instance.Open();
        gameObject.SetActive(true);
    }
    /// <summary>
    /// Activates the object while the main component is not yet initialized; once it is, a close
    /// first waits for the close animation, and in every case showing or hiding is done by moving
    /// the panel to zero or 10000 units up, so the GameObject stays active.
    /// </summary>
    private async void SetActivePanel(bool isActive) {
        if(!_main.Initialized)
            gameObject.SetActive(true);
        if(_main.Initialized && !isActive) {
            animator.SetBool("open",false);
            await WaitAnimationEnded(animator,"PanelAnimatorClose");
        }
        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000;
    }

    /// <summary>
    /// Polls every 20 ms, first until layer 0 is in the named state, then until its normalizedTime
    /// passes 1, meaning one full play; meanwhile the world table is held at the top of its scroll
    /// range (1 is the top).
    /// </summary>
    private async Task WaitAnimationEnded(Animator anim,string stateName) {
        while(!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
             await Task.Delay(20);

        while(anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1) {
            _tableRankingBestScoreTopWorld.ScrollRect.verticalNormalizedPosition = 1;
             await Task.Delay(20);
        }
    }
    /// <summary>
    /// Order: fill both tables, move the panel on screen, close the loading clock, then start the
    /// open animation.
    /// </summary>
    private void SetDataRanking() {
        SetDataRanking(_tableRankingBestScoreTopWorld,_main.BestScoreTopWorldList);
        SetDataRanking(_tableRankingBestScoreTopFriends,_main.BestScoreTopFriendsList);
        SetActivePanel(true);
        LoadingClockPanel.Instance.Close();
        ShowAnimationOpen();
    }

    private async void ShowAnimationOpen() {
        animator.SetBool("open",true);
        await WaitAnimationEnded(animator,"PanelAnimatorOpen");
    }

    private void SetDataRanking(TableRankingView table,  List<UserInfo> data) {
        // A new list is built so later changes to the source list do not alter what the table
        // holds.
        table.dataList = new List<UserInfo>(data);
        table.Initialize();
        table.SetReadyForUse();
    }

    private void UpdateMyScore(DailyMissionTopScore.TypeUser typeUser) {
        // TOPWORLD shows the world rank from MyUserInfo as it is; any other value shows the same
        // user with RankOfTopFriends as rank.
        if(typeUser == DailyMissionTopScore.TypeUser.TOPWORLD)
            _myRankingInfo.SetData(_main.MyUserInfo);
        else {
            // A fresh UserInfo is built rather than editing MyUserInfo, so the shared record keeps
            // its world rank for the TOPWORLD case.
            UserInfo myUserInfo = new UserInfo() {
                firstName = _main.MyUserInfo.firstName,
                lastName = _main.MyUserInfo.lastName,
                cloudId = _main.MyUserInfo.cloudId,
                socialId = _main.MyUserInfo.socialId,
                picture = _main.MyUserInfo.picture,
                spritePic = _main.MyUserInfo.spritePic,
                rank = _main.RankOfTopFriends,
                score = _main.MyUserInfo.score,
                userName = _main.MyUserInfo.userName
            };
            _myRankingInfo.SetData(myUserInfo);
        }
    }

    /// <summary>
    /// The button for the selected mode is made inactive and the other active; any other value
    /// leaves both as they are.
    /// </summary>
    private void CheckActiveButtonTypeUser(DailyMissionTopScore.TypeUser typeUser) {
        switch(typeUser) {
            case DailyMissionTopScore.TypeUser.TOPWORLD:
                _btnTopWorld.Inactive();
                _btnTopFriends.Active();
                break;
            case DailyMissionTopScore.TypeUser.TOPFRIENDS:
                _btnTopWorld.Active();
                _btnTopFriends.Inactive();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Index 1 maps to the world table and index 2 to the friends table when the social network is
    /// "Facebook", otherwise to the link-button object; no other index is mapped.
    /// </summary>
    private void ChangeTableRanking(int indexTable) {
        GameObject panelView = null;
        switch(indexTable) {
            case 1 :
                panelView = _tableRankingBestScoreTopWorld.gameObject;
                break;
            case 2 :
                panelView = NorriLix.Social.Info.network == "Facebook" ? _tableRankingBestScoreTopFriends.gameObject : _objBtnLinkFacebook;
                break;
        }
        // Selecting the panel already open does nothing.
        if(panelView != _panelCurrentOpen) {
            _panelCurrentOpen.SetActive(false);
            panelView.SetActive(true);
            _panelCurrentOpen = panelView;
        }
    }
}
