/*
 * Offers two ways into a daily mission, watching an ad or paying a fixed gold price, and starts
 * the mission through GameManager when either one succeeds. Ad readiness and the price reach the
 * view through UnityAction events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GamePlayDailyMissionAdUIPanel : BasePanelUI
{
    [SerializeField]
    double _pricePayForPlay;
    public UnityAction<bool> OnActiveBtnWatchAd;
    public UnityAction<double> OnSetPricePayForPlay;

    public override void Init()
    {
        if(OnSetPricePayForPlay != null)
        {
            OnSetPricePayForPlay.Invoke(_pricePayForPlay);
        }
        base.Init();
    }

    /// <summary>
    /// Re-checks ad readiness when the panel is enabled and each time it opens, since readiness can
    /// change between openings and a hidden panel is only moved off screen.
    /// </summary>
    private void OnEnable()
    {
        CheckActiveButtonAd();
    }

    /// <summary>
    /// Ad readiness is refreshed before the base call shows the panel.
    /// </summary>
    public override void SetPanelActive(bool isActive)
    {
        if(isActive)
        {
            CheckActiveButtonAd();
        }
        base.SetPanelActive(isActive);
    }

    void CheckActiveButtonAd()
    {
        if(OnActiveBtnWatchAd != null)
        {
            OnActiveBtnWatchAd.Invoke(NorriLix.Ad.Ready());
        }
    }

    /// <summary>
    /// Only a true result hides the panel and starts the mission. Any other result is just logged.
    /// </summary>
    public async void ClickWatchAd()
    {
        if (NorriLix.Ad.Ready())
        {
            var result = await NorriLix.Ad.Show();
            if(result == true)
            {
                SetPanelActive(false);
                GameManager.Instance.StartGameDailyMission();
            }
            Debug.Log($"Watch Ad : {result}");
        }
    }

    public void ClickPayForPlay()
    {
        // Equal money is enough: with a price of 500 and 500 gold, the purchase goes through.
        if(UserData.Instance.PlayerProfile.money >= _pricePayForPlay)
        {
            UserData.Instance.Buy(_pricePayForPlay);
            SetPanelActive(false);
            GameManager.Instance.StartGameDailyMission();
        }
        else
        {
            GameManager.Instance.alertPanelUI.OpenAlert("Not enough gold",2);
            Debug.Log("Not enought money!");
        }
    }

    public void ClickCancel()
    {
        SetPanelActive(false);
    }
}
