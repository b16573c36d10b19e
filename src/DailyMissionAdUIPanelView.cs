/*
 * Carries out DailyMissionAdUIPanel's events. It sets the watch button's interactable state and
 * writes the price label with thousands separators and no decimals, so 1500 shows as 1,500 in an
 * English culture. It also animates showing and hiding. Hiding plays the close state to its end
 * before moving the panel 10000 units up. Showing moves the panel to the origin, then plays the
 * open state. Before Initialized is set, the object is only enabled and placed.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(DailyMissionAdUIPanel), typeof(RectTransform))]
public class DailyMissionAdUIPanelView : MonoBehaviour
{
    #region INSPECTOR
    [SerializeField]
    private Animator animator = null;

    [SerializeField]
    private Button _btnWatchAd = null;

    [SerializeField]
    private Text _pricePayForPlay = null;
    #endregion INSPECTOR

    private DailyMissionAdUIPanel _main;

    private RectTransform _rTrf;

    private void Awake()
    {
        _main = GetComponent<DailyMissionAdUIPanel>();
        _rTrf = GetComponent<RectTransform>();
        _main.OnActive += this.SetActivePanel;
        _main.OnActiveBtnWatchAd += this.SetActiveButtonWatchAd;
        _main.OnSetPricePayForPlay += this.SetPricePayForPlay;

    }

    private void SetPricePayForPlay(double price)
    {
        _pricePayForPlay.text = $"{price:N0}";
    }


    private void SetActiveButtonWatchAd(bool isActive)
    {
        _btnWatchAd.interactable = isActive;
    }

    private async void SetActivePanel(bool isActive)
    {
        if (!_main.Initialized) this.gameObject.SetActive(true);

        if (_main.Initialized && !isActive)
        {
            animator.SetBool("open", false);
            await WaitAnimationEnded(animator, "PanelAnimatorClose");
        }

        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000;

        if (_main.Initialized && isActive)
        {
            animator.SetBool("open", true);
            await WaitAnimationEnded(animator, "PanelAnimatorOpen");
        }
    }

    private async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        {
            await Task.Delay(20);
        }
        // normalizedTime above 1 means the state has played through once.
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1)
        {
            await Task.Delay(20);
        }
    }
}
