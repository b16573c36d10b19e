/*
 * Drives the continue panel's buttons and a ten-second countdown from events raised by
 * ContinuePanelUI. Opening sets Time.timeScale to 0 and resets the countdown. It also shows either
 * the gold button or a not-enough-gold marker, by comparing money to price. Closing sets timeScale
 * back to 1. Update counts down while the panel is open and not paused. When the count reaches
 * zero, the panel closes and GameManager decides what follows, just as CloseToResult does.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ContinuePanelUI))]
public class ContinuePanelUIView : BasePanelUIView<ContinuePanelUI>
{
    [SerializeField]
    private Animator anim = null;

    [SerializeField]
    private Button adButton;

    [SerializeField]
    private Button goldButton;

    [SerializeField]
    private GameObject notEnoughGold;

    [SerializeField]
    private Button continueButton;

    [SerializeField]
    private Text countdownText;

    [SerializeField]
    private Button closeButton;

    float cntdownTime;

    bool opened = false;
    readonly float maxTime = 10f;


    #region UNITY_METHODS
    private void Start()
    {
        _main.OnUpdateAdButton += UpdateAdButton;
        _main.OnNotEnoughMoney += () =>
        {
            GameManager.Instance.alertPanelUI.OpenAlert("Not enough gold", 1f);
        };

        _main.OnShowContinueButton += ShowContinueButton;
    }

    #endregion

    #region METHODS
    protected override void SetActivePanel(bool isActive)
    {
        opened = isActive;
        if (isActive)
        {
            closeButton.gameObject.SetActive(false);
            continueButton.gameObject.SetActive(false);
            goldButton.gameObject.SetActive(UserData.Instance.PlayerProfile.money >= _main.price);
            notEnoughGold.SetActive(UserData.Instance.PlayerProfile.money < _main.price);
            adButton.gameObject.SetActive(true);
            Time.timeScale = 0;
            anim.SetBool("open", true);
            cntdownTime = maxTime;
        }
        else
        {
            Time.timeScale = 1;
            anim.SetBool("open", false);
        }

        base.SetActivePanel(isActive);
    }

    void UpdateAdButton(bool interactable)
    {
        adButton.interactable = interactable;
    }

    void ShowContinueButton()
    {
        countdownText.text = string.Empty;
        continueButton.gameObject.SetActive(true);
        goldButton.gameObject.SetActive(false);
        adButton.gameObject.SetActive(false);
        notEnoughGold.SetActive(false);
    }


    #endregion

    #region UNITY_METHODS

    private void Update()
    {
        if (opened && cntdownTime > 0 && !_main.paused)
        {
            // Unscaled time is required here, because scaled delta is zero while timeScale is 0.
            cntdownTime -= Time.unscaledDeltaTime;
            if (cntdownTime <= 0)
            {
                cntdownTime = 0;
                countdownText.text = Mathf.Ceil(cntdownTime).ToString();
                _main.SetPanelActive(false);
                GameManager.Instance.CheckShowAdsAfterCloseContinue();
            }
            else
            {
                countdownText.text = Mathf.Ceil(cntdownTime).ToString();
                // The close button appears once the displayed count first reads 7 (maxTime - 3),
                // between three and four seconds after opening. For example, with 6.4 seconds
                // left, Ceil gives 7 and the check passes.
                if ((int)Mathf.Ceil(cntdownTime) == (int)(maxTime - 3) && !closeButton.gameObject.activeSelf)
                {
                    closeButton.gameObject.SetActive(true);
                }
            }
        }
    }
    #endregion
}
