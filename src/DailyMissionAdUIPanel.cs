/*
 * Offers two ways to start the daily mission: a true result from Ad.Show, or paying
 * _pricePayForPlay gold. On either success, the panel hides and dailyMissionUI starts the game.
 * State reaches the view only through events. Init pushes the price, and each opening or enabling
 * pushes Ad.Ready() for the watch button. When gold is short, the not-enough-gold panel opens with
 * a callback that closes both this panel and the daily mission panel.
 */
using NorriLix;
using UnityEngine;
using UnityEngine.Events;

public class DailyMissionAdUIPanel : BasePanelUI
{
    [SerializeField]
    private double _pricePayForPlay;

    public UnityAction<bool> OnActiveBtnWatchAd;
    public UnityAction<double> OnSetPricePayForPlay;

    public override void Init()
    {
        OnSetPricePayForPlay?.Invoke(_pricePayForPlay);

        base.Init();
    }
    /// <summary>
    /// The ad button state is rechecked every time the panel is enabled, and on each opening, since
    /// a hidden panel is only moved off screen and stays enabled.
    /// </summary>
    private void OnEnable()
    {
        CheckActiveButtonAd();
    }

    public override void SetPanelActive(bool isActive)
    {
        if (isActive) CheckActiveButtonAd();
        base.SetPanelActive(isActive);
    }

    private void CheckActiveButtonAd()
    {
        OnActiveBtnWatchAd?.Invoke(Ad.Ready());
    }

    public async void ClickWatchAd()
    {
        if (Ad.Ready())
        {
            // A false result leaves this panel open, with nothing started.
            bool result = await Ad.Show();
            if (result)
            {
                SetPanelActive(false);

                MainUIManager.Instance.dailyMissionUI.StartGameDailyMission();


            }
            Debug.Log("Watch Ad : " + result);
        }
    }

    public void ClickPayForPlay()
    {
        if (UserData.Instance.PlayerProfile.money >= _pricePayForPlay)
        {
            UserData.Instance.Buy(_pricePayForPlay);
            SetPanelActive(false);
            MainUIManager.Instance.dailyMissionUI.StartGameDailyMission();
        }
        else
        {
            // The callback is set before the panel opens, so it is already in place when the
            // refill path runs.
            MainUIManager.Instance.notEnoughGoldUI.SetCallbackRefill(() =>
            {
                this.SetPanelActive(false);
                MainUIManager.Instance.mainBtnMenu.ClosePanelDailyMission();
            });

            MainUIManager.Instance.notEnoughGoldUI.SetPanelActive(true);
            Debug.Log("Not enought money!");
        }
    }

    public void ClickCancel()
    {
        SetPanelActive(false);
    }
}
