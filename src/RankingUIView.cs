/*
 * Shows the ranking screen, driven by events that the RankingUI on the same object raises: Awake
 * subscribes to them, and each handler updates one part of the view. While data loads, the panel
 * is hidden behind the loading clock. When the data arrives, each of the four tables (best or
 * total score, world or friends) gets its list, and the panel reappears with its open animation.
 * Switching tables keeps a single panel active and shows the Facebook link button in place of a
 * friends table when the social network is not Facebook. Once initialized, hiding plays the close
 * animation and then moves the panel off screen instead of deactivating it.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RankingUI), typeof(RectTransform))]
public class RankingUIView : MonoBehaviour
{
    private RankingUI _main;
    private RectTransform _rTrf;

    [SerializeField] private GameObject _panelRanking;

    [SerializeField] private RankingInfoView _myRankingInfo;

    [Space(1f)]
    [SerializeField] private TableRankingView _tableRankingBestScoreTopWorld;
    [SerializeField] private TableRankingView _tableRankingBestScoreTopFriends;

    [Space(2f)]
    [SerializeField] private TableRankingView _tableRankingTotalScoreTopWorld;
    [SerializeField] private TableRankingView _tableRankingTotalScoreTopFriends;

    [SerializeField] Animator animator;
    /// <summary>
    /// The one panel ChangeTableRanking keeps active; it can be a table or the Facebook link
    /// button.
    /// </summary>
    private GameObject _panelCurrentOpen;

    [Header("Button Change Panel")]
    [SerializeField] private ButtonChangePanelRankingView _btnTopWorld;
    [SerializeField] private ButtonChangePanelRankingView _btnTopFriends;
    [SerializeField] private ButtonChangePanelRankingView _btnTotalScore;
    [SerializeField] private ButtonChangePanelRankingView _btnBestScore;

    [SerializeField] private GameObject _objBtnLinkFacebook;

    /// <summary>
    /// Table whose scroll is pinned to the top while an animation plays; it is null when the link
    /// button is shown instead of a friends table.
    /// </summary>
    private TableRankingView tableCurrentOpen;

    void Awake()
    {
        _main = GetComponent<RankingUI>();
        _rTrf = GetComponent<RectTransform>();

        _main.OnActive += SetActivePanel;

        _main.WillLoadDataRanking += StartLoadDataRanking;
        _main.DidLoadDataRanking += SetDataRanking;

        _main.OnChangeTableRanking += ChangeTableRanking;

        _main.OnChangeTypeScore += CheckActiveButtonTypeScore;

        _main.OnChangeTypeUser += CheckActiveButtonTypeUser;

        _main.OnUpdateMyScore += UpdateMyScore;

        // Seeds the current panel so that the first table switch has a panel to turn off.
        _panelCurrentOpen = _tableRankingBestScoreTopWorld.gameObject;
    }

    private void UpdateMyScore(RankingUI.TypeScore typeScore, RankingUI.TypeUser typeUser)
    {
        // For world ranking the record is shown as is. For friends, a new record with the player's
        // rank among friends is shown, so the record held by RankingUI keeps its own rank.
        UserInfo userInfo = typeScore == RankingUI.TypeScore.BESTSCORE ? _main.MyUserInfoBestScore : _main.MyUserInfoTotalScore;
        
        if (typeUser == RankingUI.TypeUser.TOPWORLD)
        {
            _myRankingInfo.SetData(userInfo);
        }
        else // TopFriends
        {
            UserInfo userInfoNew = new UserInfo()
            {
                firstName   = userInfo.firstName,
                lastName    = userInfo.lastName,
                cloudId     = userInfo.cloudId,
                socialId    = userInfo.socialId,
                picture     = userInfo.picture,
                spritePic   = userInfo.spritePic,
                rank        = typeScore == RankingUI.TypeScore.BESTSCORE ? _main.RankBestScoreOfTopFriends : _main.RankTotalScoreOfTopFriends,
                score       = userInfo.score,
                userName    = userInfo.userName
            };

            _myRankingInfo.SetData(userInfoNew);
        }
    }

    private void CheckActiveButtonTypeUser(RankingUI.TypeUser typeUser)
    {
        // The button for the current mode is made inactive and the other is made active: TOPWORLD
        // disables the world button and enables the friends button. Any other value changes
        // nothing.
        switch (typeUser)
        {
            case RankingUI.TypeUser.TOPWORLD:
                _btnTopWorld.Inactive();
                _btnTopFriends.Active();
                break;

            case RankingUI.TypeUser.TOPFRIENDS:
                _btnTopWorld.Active();
                _btnTopFriends.Inactive();
                break;

            default:
                break;
        }
    }

    private void CheckActiveButtonTypeScore(RankingUI.TypeScore typeScore)
    {
        // Same pattern as the user-type buttons: BESTSCORE disables the best-score button and
        // enables the total-score one.
        switch (typeScore)
        {
            case RankingUI.TypeScore.BESTSCORE:
                _btnBestScore.Inactive();
                _btnTotalScore.Active();
                break;

            case RankingUI.TypeScore.TOTALSCORE:
                _btnBestScore.Active();
                _btnTotalScore.Inactive();
                break;

            default:
                break;
        }
    }

    private void ChangeTableRanking(int indexTable)
    {

        GameObject panelView = null;
        tableCurrentOpen = null;

        // Index 1 and 2 are best score for world and friends, 3 and 4 are total score for world
        // and friends. For 2 or 4 on a network other than Facebook, the link button is shown and
        // tableCurrentOpen stays null.
        switch (indexTable)
        {
            case 1:
                panelView = _tableRankingBestScoreTopWorld.gameObject;
                tableCurrentOpen = _tableRankingBestScoreTopWorld;
                break;

            case 2:
                panelView = NorriLix.Social.Info.network == "Facebook" ? _tableRankingBestScoreTopFriends.gameObject : _objBtnLinkFacebook;
                
                if (NorriLix.Social.Info.network == "Facebook")
                {
                    tableCurrentOpen = _tableRankingBestScoreTopFriends;
                }
                
                break;

            case 3:
                panelView = _tableRankingTotalScoreTopWorld.gameObject;
                tableCurrentOpen = _tableRankingTotalScoreTopWorld;
                break;

            case 4:
                
                panelView = NorriLix.Social.Info.network == "Facebook" ? _tableRankingTotalScoreTopFriends.gameObject : _objBtnLinkFacebook;

                if (NorriLix.Social.Info.network == "Facebook")
                {
                    tableCurrentOpen = _tableRankingTotalScoreTopFriends;
                }
                
                break;
        }

        // Nothing is toggled when the requested panel is already the open one.
        if (panelView != _panelCurrentOpen)
        {
            _panelCurrentOpen.SetActive(false);
            panelView.SetActive(true);
            _panelCurrentOpen = panelView;

        }
    }

    private void StartLoadDataRanking()
    {
        // The panel stays hidden and the loading clock open until SetDataRanking runs on
        // DidLoadDataRanking.
        _panelRanking.SetActive(false);
        LoadingClockPanel.Instance.Open();
    }
    private void SetDataRanking()
    {
        // Each table gets a new list with the same entries, so adding or removing items in
        // RankingUI's lists later does not change a table.
        SetDataRanking(_tableRankingBestScoreTopWorld, _main.BestScoreTopWorldList);
        SetDataRanking(_tableRankingBestScoreTopFriends, _main.BestScoreTopFriendsList);
        SetDataRanking(_tableRankingTotalScoreTopWorld, _main.TotalScoreTopWorldList);
        SetDataRanking(_tableRankingTotalScoreTopFriends, _main.TotalScoreTopFriendsList);

        _panelRanking.SetActive(true);
        LoadingClockPanel.Instance.Close();
        ShowAnimationOpen();

    }
    /// <summary>
    /// Runs without being awaited by its caller: it sets the open flag and returns once the open
    /// state has played through.
    /// </summary>
    private async void ShowAnimationOpen()
    {
            animator.SetBool("open", true);
            await WaitAnimationEnded(animator, "PanelAnimatorOpen");
    }
    private void SetDataRanking(TableRankingView table, List<UserInfo> data)
    {
        table.dataList = new List<UserInfo>(data);
        table.Initialize();
        table.SetReadyForUse();
    }
    private async void SetActivePanel(bool isActive)
    {
        // Before RankingUI is initialized the object is forced active, whatever isActive is, and
        // no close animation is awaited.
        if (!_main.Initialized) gameObject.SetActive(true);

        if (_main.Initialized && !isActive)
        {
            animator.SetBool("open", false);
            await WaitAnimationEnded(animator, "PanelAnimatorClose");
        }

        // Shown at the origin; hidden by moving it 10000 units up while it stays active.
        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000f;
    }
    /// <summary>
    /// Polls every 20 ms, first until layer 0 is in stateName, then until its normalized time
    /// passes 1, which is one full play of the state. During the second loop the open table's
    /// scroll is held at 1, the top for a vertical normalized position.
    /// </summary>
    private async System.Threading.Tasks.Task WaitAnimationEnded(Animator anim ,string stateName)
    {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
            await System.Threading.Tasks.Task.Delay(20);

        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
        {
            if (tableCurrentOpen != null)
                tableCurrentOpen.ScrollRect.verticalNormalizedPosition = 1f;

            await System.Threading.Tasks.Task.Delay(20);
        }
    }
}
