/*
 * Open hides the player and shows step 1. ClickNext moves on through step 3, and the click after
 * that marks the tutorial done, saves the profile, shows the player, closes the panel and starts
 * the game.
 */
using UnityEngine;
using UnityEngine.UI;
using NorriLix;
using System;

public class Tutorial : BasePanelUI
{
    public Action<int> OnSetStepTutorial;
    public Action<bool> OnSetActivePlayer;
    private int step;

    public void ClickNext() {
        if (step < 3)
        {
            step++;
            SetStepTutorial();
        }
        else
        {
            Local.GetProfile<NorriLix.PlayerProfile>().tutorial = true;
            Cloud.SaveProfile();
            OnSetActivePlayer(true);
            SetPanelActive(false);
            GameManager.Instance.StartGame();
        }
    }

    private void SetStepTutorial() {
        OnSetStepTutorial?.Invoke(step);
    }

    public void Open() {
        OnSetActivePlayer(false);
        SetPanelActive(true);
        step = 1;
        SetStepTutorial();
    }
}
