/*
 * Shows the state that DailyMissionUIPanel loads: Awake attaches handlers to its events, which
 * toggle the loading clock around loads and game starts, write the best score, rank and remaining
 * plays, switch between the free-play and ads-or-gold objects, and animate the panel in and out. A
 * countdown to the day's end is refreshed on every FixedUpdate.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(DailyMissionUIPanel)),RequireComponent(typeof(RectTransform))]
public class DailyMissionUIPanelView : MonoBehaviour {
    private DailyMissionUIPanel _main;
    private RectTransform _rTrf;
    [SerializeField]
    private Text _bestDistanceText, _rankBestText, 
                 hoursRemainingDailyMission, minsRemainingDailyMission, _limitPlayText;
    [SerializeField]
    private GameObject freeplay, adsOrGoldForPlay;
    [SerializeField]
    private Animator animator;

    private void Awake() {
        _main = GetComponent<DailyMissionUIPanel>();
        _rTrf = GetComponent<RectTransform>();
        _main.OnActive += SetActivePanel;
        _main.OnUpdateMyScore += UpdateMyScore;
        _main.OnUpdateLimitPlay += UpdateLimitPlay;
        _main.WillLoadData += StartLoadData;
        _main.DidLoadData += LoadDataFinished;
        _main.WillStartGame += OpenLoadingPanel;
        _main.DidStartGame += CloseLoadingPanel;
    }

    private void CloseLoadingPanel() {
        LoadingClockPanel.Instance.Close();

    }

    private void OpenLoadingPanel() {
        LoadingClockPanel.Instance.Open();

    }

    private void UpdateLimitPlay() {
        _limitPlayText.text = UserData.Instance.DailyMissionProfile.playLimit.ToString();
        // A positive limit shows the free-play object and exactly zero shows the ads-or-gold
        // object.
        freeplay.SetActive(UserData.Instance.DailyMissionProfile.playLimit > 0);
        adsOrGoldForPlay.SetActive(UserData.Instance.DailyMissionProfile.playLimit == 0);
    }

    private void StartLoadData() {
        gameObject.SetActive(true);
        LoadingClockPanel.Instance.Open();
        // Old score and rank are cleared so they do not show while the new ones load.
        _bestDistanceText.text = string.Empty;
        _rankBestText.text = string.Empty;
    }

    private void LoadDataFinished() {
        LoadingClockPanel.Instance.Close();
        animator.SetBool("open",true);
    }

    private void UpdateMyScore(int score,int rank) {
            // N0 adds group separators in the current culture, e.g. 12345 shows as "12,345" under
            // en-US.
            _bestDistanceText.text = string.Format("{0:N0}",score);
            // A rank is shown only when both values are positive, so a failed or missing read,
            // which leaves 0, shows "-".
            _rankBestText.text = rank > 0 && score > 0 ? rank.ToString() : "-";
    }
    
    /// <summary>
    /// Works like the ranking view: it waits for the close animation after init and parks the panel
    /// 10000 units up instead of deactivating it.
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
    /// Waits until layer 0 enters the named state, then until it has played once through.
    /// </summary>
    private async Task WaitAnimationEnded(Animator anim,string stateName) {
        while(!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
             await Task.Delay(20);

        while(anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1)
             await Task.Delay(20);
    }

    private void FixedUpdate() {
        UpdateTextRemainingDailyMission();
    }

    private void UpdateTextRemainingDailyMission() {
        var remaining = _main.dateTimeEndDailyMissionFromLocal.Subtract(System.DateTime.Now);
        // Hours and Minutes are components of the TimeSpan, not totals, so 5 h 7 min left shows 5
        // and 7, and any whole days are not shown.
        hoursRemainingDailyMission.text = remaining.Hours.ToString();
        minsRemainingDailyMission.text = remaining.Minutes.ToString();
    }
}
