/*
 * Shows the reward table for the daily ranking from GameManager's DailyMissionConfig. On Init, the
 * panel raises an event, and this view writes five rows from price1st to price5th. Each row's rank
 * column shows either a range or a single rank, and its reward column shows the formatted price.
 * Showing and hiding use the same animation pattern as the result panel: wait for the close clip
 * before moving off screen, and move on screen before the open clip.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

[ RequireComponent( typeof( DailyMissionRewardInfo ),
                    typeof( RectTransform ) ),]
public class DailyMissionRewardInfoView : MonoBehaviour {
    DailyMissionRewardInfo _main;
    RectTransform          _rTrf;

    [ SerializeField ] Animator animator;

    [ Header( "Text Reward Information" ),] [ SerializeField ]
    UIRewardInfo _reward1stInfo;

    [ SerializeField ] UIRewardInfo _reward2ndInfo;
    [ SerializeField ] UIRewardInfo _reward3rdInfo;
    [ SerializeField ] UIRewardInfo _reward4thInfo;
    [ SerializeField ] UIRewardInfo _reward5thInfo;

    /// <summary>
    /// One table row. It pairs the text for the rank range with the text for the reward amount.
    /// </summary>
    [ System.Serializable ]
    public class UIRewardInfo {

        public Text rankText;
        public Text rewardText;

    }

    void Awake() {
        _main = GetComponent < DailyMissionRewardInfo >();
        _rTrf = GetComponent < RectTransform >();

        _main.OnActive             += SetActivePanel;
        _main.OnSetDataRewardInfo += SetDataRewardInfo;
    }

    void SetDataRewardInfo() {
        var data = GameManager.Instance.DailyMissionConfig;
        SetDataRewardInfo( _reward1stInfo, data.price1st );
        SetDataRewardInfo( _reward2ndInfo, data.price2nd );
        SetDataRewardInfo( _reward3rdInfo, data.price3rd );
        SetDataRewardInfo( _reward4thInfo, data.price4th );
        SetDataRewardInfo( _reward5thInfo, data.price5th );
    }

    void SetDataRewardInfo( UIRewardInfo rewardInfo , NorriLix.PriceDailyMission priceData ) {
        // For example, minRank 4 and maxRank 10 give "4 - 10", while minRank 1 and maxRank 1 give
        // just "1".
        rewardInfo.rankText.text = priceData.minRank != priceData.maxRank ? string.Format( "{0} - {1}", priceData.minRank, priceData.maxRank ) : priceData.minRank.ToString();
        // N0 uses group separators with no decimals, so 15000 shows as "15,000" under a culture
        // that groups with commas.
        rewardInfo.rewardText.text = string.Format( "{0:N0}", priceData.price );
    }

    /// <summary>
    /// If the panel isn't initialized yet, the object is only activated and positioned, and no
    /// animation runs.
    /// </summary>
    async void SetActivePanel ( bool isActive ) {
        if ( !_main.Initialized )
            gameObject.SetActive( true );

        if ( _main.Initialized && !isActive ) {
            animator.SetBool( "open", false );
            await WaitAnimationEnded( animator, "PanelAnimatorClose" );
        }

        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000f;

        if ( _main.Initialized && isActive ) {
            animator.SetBool( "open", true );
            await WaitAnimationEnded( animator, "PanelAnimatorOpen" );
        }
    }

    /// <summary>
    /// Returns only after layer 0 enters the named state and its normalized time passes 1.0. The
    /// check repeats every 20 ms.
    /// </summary>
    async Task WaitAnimationEnded( Animator anim, string stateName ) {
        while ( !anim.GetCurrentAnimatorStateInfo( 0 ).IsName( stateName ) )
            await Task.Delay( 20 );

        while ( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime <= 1.0f )
            await Task.Delay( 20 );
    }
}
