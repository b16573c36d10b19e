/*
 * Holds the state and actions behind the continue offer: the player pays price gold, or goes
 * through the agent returned by Ad.ShowCoroutine, to earn a continue. Either path sets used and
 * paused on success and raises OnShowContinueButton, and the paired view learns every result only
 * through these events. paused stays true after a success so the view's countdown stops until
 * Continue or CloseToResult hides the panel. Any SetPanelActive call clears paused.
 */
using NorriLix;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ContinuePanelUI : BasePanelUI
{
    public bool used { get; private set; } = false;
    public bool paused { get; private set; } = false;
    public int price = 500;

    public UnityAction<bool> OnUpdateAdButton;
    public UnityAction OnClose;
    public UnityAction OnNotEnoughMoney;
    public UnityAction OnShowContinueButton;


    public override void SetPanelActive(bool isActive)
    {
        paused = false;
        if (isActive)
        {
            OnUpdateAdButton?.Invoke(Ad.Ready());
        }
        base.SetPanelActive(isActive);
    }

    #region Methods

    public void ContinueWithMoney()
    {
        if (UserData.Instance.PlayerProfile.money >= price)
        {
            UserData.Instance.Buy(price);
            used = true;
            paused = true;
            OnShowContinueButton?.Invoke();
        }
        else
        {
            OnNotEnoughMoney?.Invoke();
        }
    }

    public void ContinueWithAds()
    {
        StartCoroutine(CoroutineContinueWithAd());
    }
    IEnumerator CoroutineContinueWithAd()
    {
        paused = true;
        bool result = false;

        var agent = Ad.ShowCoroutine();

        if (agent != null)
        {
            yield return StartCoroutine(agent.ShowCoroutine());
            yield return null;

            result = (agent.ShouldReward() == RewardStatus.YES);
        }


        if (result)
        {
            used = true;
            OnShowContinueButton?.Invoke();

        }
        else
        {
            // On a missing agent or an unrewarded result, the countdown resumes, because the view
            // only ticks while paused is false.
            paused = false;
        }

        OnUpdateAdButton?.Invoke(Ad.Ready());

    }

    public void Continue()
    {
        SetPanelActive(false);
        GameManager.Instance.Continue();
    }

    public void CloseToResult()
    {
        SetPanelActive(false);
        GameManager.Instance.CheckShowAdsAfterCloseContinue();
    }

    #endregion
}
