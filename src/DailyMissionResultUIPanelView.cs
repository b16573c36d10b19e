/*
 * Fills and shows the daily mission result panel by listening to events raised by the
 * DailyMissionResultUIPanel on the same object. Awake subscribes to three events. The load event
 * opens the shared loading clock. The result event writes the date, rank, score and reward, then
 * closes that clock. The activation event plays the open or close animation and moves the panel on
 * or off screen.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

[ RequireComponent( typeof( DailyMissionResultUIPanel ),
                    typeof( RectTransform ) ),]
public class DailyMissionResultUIPanelView : MonoBehaviour {
    DailyMissionResultUIPanel _main;
    RectTransform             _rTrf;

    [ SerializeField ] Animator animator;

    [ Header( "Reward" ),] [ SerializeField ]
    Text _dateTimeDailyRewardText;

    [ SerializeField ] Text _rank;
    [ SerializeField ] Text _score;
    [ SerializeField ] Text _price;

    [ SerializeField ] GameObject _groupTextBtnPrice;
    [ SerializeField ] GameObject _groupTextBtnNoReward;

    double price;

    /// <summary>
    /// Both components are fetched and the handlers attached here, so the events only reach this
    /// view after Awake has run.
    /// </summary>
    void Awake() {
        _main = GetComponent < DailyMissionResultUIPanel >();
        _rTrf = GetComponent < RectTransform >();

        _main.OnActive             += SetActivePanel;
        _main.WillLoadDataResult += OpenLoadingData;
        _main.OnSetDataResult      += SetDataResult;

        price = 0d;
    }

    /// <summary>
    /// The date is written day first (for example 5/3/2024). The score gets an "m" suffix. A
    /// positive price shows the price group with the formatted amount; zero or a negative price
    /// shows the no-reward group instead.
    /// </summary>
    void SetDataResult(int rank, int score , double price, System.DateTime dateTime) {
        _dateTimeDailyRewardText.text = string.Format("{0}/{1}/{2}", dateTime.Day, dateTime.Month, dateTime.Year);
        _rank.text                    = string.Format("{0:N0}", rank);
        _score.text                   = string.Format("{0:N0}m", score);

        if ( price > 0d ) {
            _price.text = string.Format("{0:N0}", price);
            _groupTextBtnNoReward.SetActive( false );
            _groupTextBtnPrice.SetActive( true );
        } else {
            _groupTextBtnNoReward.SetActive( true );
            _groupTextBtnPrice.SetActive( false );
        }

        LoadingClockPanel.Instance.Close();
    }

    void OpenLoadingData() {
        LoadingClockPanel.Instance.Open();
    }

    /// <summary>
    /// When closing, the close animation finishes before the panel is moved 10000 units up. When
    /// opening, the panel is moved back to zero first so the open animation is visible. Before
    /// initialization, only the position changes.
    /// </summary>
    async void SetActivePanel ( bool isActive ) {
        Debug.Log("is active: " + isActive);
        if ( !_main.Initialized )
            gameObject.SetActive( true );

        if ( _main.Initialized && !isActive ) {
            Debug.Log("is active false");
            animator.SetBool( "open", false );
            await WaitAnimationEnded( animator, "PanelAnimatorClose" );
        }

        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000f;

        if ( _main.Initialized && isActive ) {
            Debug.Log("is Active true");
            animator.SetBool( "open", true );
            await WaitAnimationEnded( animator, "PanelAnimatorOpen" );
        }
    }

    /// <summary>
    /// Polls every 20 ms until layer 0 is in the named state, then until its normalized time passes
    /// 1, meaning one full play of the clip.
    /// </summary>
    async Task WaitAnimationEnded( Animator anim, string stateName ) {
        while ( !anim.GetCurrentAnimatorStateInfo( 0 ).IsName( stateName ) )
            await Task.Delay( 20 );

        while ( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime <= 1.0f )
            await Task.Delay( 20 );
    }

}
