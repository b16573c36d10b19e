/*
 * Displays the daily mission choice panel, taking the price and ad readiness from
 * GamePlayDailyMissionAdUIPanel and animating showing and hiding. A hidden panel is moved 10000
 * units up, not deactivated. _isActive keeps the newest open or close request, so a close that
 * finishes late does not hide a panel reopened in the meantime.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(GamePlayDailyMissionAdUIPanel))]
public class GamePlayDailyMissionAdUIPanelView : MonoBehaviour
{
    private GamePlayDailyMissionAdUIPanel _main;
    private RectTransform _rTrf;
    [SerializeField]
    Animator animator;
    [SerializeField]
    Button _btnWatchAd;
    [SerializeField]
    Text _pricePayForPlay;
    /// <summary>
    /// The latest requested visibility, read again after the close animation's await.
    /// </summary>
    bool _isActive;

    private void Awake()
    {
        _main = GetComponent<GamePlayDailyMissionAdUIPanel>();
        _rTrf = GetComponent<RectTransform>();

        _main.OnActive += SetActivePanel;
        _main.OnActiveBtnWatchAd += SetActiveButtonWatchAd;
        _main.OnSetPricePayForPlay += SetPricePayForPlay;

    }

    private void SetPricePayForPlay(double price)
    {
       // Shown with thousands separators and no decimals: 1500 appears as "1,500" under an English
       // culture.
       _pricePayForPlay.text = $"{price:N0}";
    }

    void SetActiveButtonWatchAd(bool isActive)
    {
        _btnWatchAd.interactable = isActive;
    }

    /// <summary>
    /// Before Init, the GameObject is switched on so the panel can start. After Init, the
    /// animator's "open" flag drives the open and close states.
    /// </summary>
    private async void SetActivePanel(bool isActive)
    {
        _isActive = isActive;
        if (!_main.Initialized)
            gameObject.SetActive(true);

        if (_main.Initialized && !isActive)
        {
            animator.SetBool("open", false);
            await WaitAnimationEnded(animator, "PanelAnimatorClose");
            // Opened again while closing: the panel stays on screen.
            if (_isActive) return;
        }
        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000f;

        if (_main.Initialized && isActive)
        {
            animator.SetBool("open", true);
            await WaitAnimationEnded(animator, "PanelAnimatorOpen");
        }
    }

    /// <summary>
    /// Polls every 20 ms until the named state is current and its normalized time passes 1.
    /// </summary>
    private async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        // Wait JUST ONE FRAME go run animation, 
        // Because we call "animator.SetBool" but "anim" still not know this state name "In-Transition"
        await Task.Delay(20);
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName)) await Task.Delay(20);
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f) await Task.Delay(20);
    }
}
