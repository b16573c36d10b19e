/*
 * Holds scene references to the menu panels and popups and exposes itself through a static
 * Instance set in Awake. A Start coroutine first waits two frame-ends, then calls Init on each
 * panel in a fixed order and waits once more. After that it acts on two static flags:
 * GameManager.playAgain starts a game right away, and bypassToCharacter opens the character menu.
 * Showing and hiding the loading screen is left to whatever handlers subscribe to OnShowLoading
 * and OnHideLoading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainUIManager : MonoBehaviour
{
    #region ControlCommand
    public UnityAction OnShowLoading;
    public UnityAction OnHideLoading;
    #endregion
    
    #region Menu UI
    public MainMenu mainMenu;
    public MainButtonMenu mainBtnMenu;
    public CharacterSelect characterSelect;
    public ShopUI shopUI;
    public RankingUI rankingUI;
    public PausePanelUI pauseUI;
    public NotEnoughGoldPopup notEnoughGoldUI;
    public InformationPopup infoUI;
    public CompareRankingInGame compareRanking;

    [Header("Option")]
    public OptionPanelUI optionUI;
    public EditUserInfoPanelUI editUserInfoUI;
    public LocalizationPanelUI localizationUI;
    public CreditPanelUI creditUI;
    public ChooseName chooseNameUI;

    
    [Header("Daily Mission")]
    public DailyMissionUIPanel dailyMissionUI;
    public DailyMissionRewardInfo dailyMissionRewardInfoUI;
    public DailyMissionResultUIPanel dailyMissionResultUI;
    public DailyMissionAdUIPanel dailyMissionAdsUI;
    public DailyMissionTopScore dailyMissionTopScoreUI;
    
    [Header("Tutorial")]
    public Tutorial tutorialUI;
    
    [Header("Connect Facebook")]
    public ConnectFacebook connectFacebook;
    #endregion

    /// <summary>
    /// Static, so the value outlives scene loads; Start reads it once and clears it.
    /// </summary>
    public static bool bypassToCharacter = false;
    
    #region  Singleton
    static MainUIManager _instance;
    public static MainUIManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake() {
        // Each Awake overwrites the reference without checking for an existing one, so Instance
        // points at the manager that woke last.
        _instance = this;
    }
    #endregion
    IEnumerator Start()
    {
        // The two frame-end waits push panel initialization past the first rendered frame, so
        // every Init below runs after the Start methods of objects loaded with the scene.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        pauseUI.Init();
        // ChooseName.Init fetches the database root reference that its confirm coroutine needs.
        chooseNameUI.Init();
        
        mainMenu.Init();
        characterSelect.Init();
        shopUI.Init();
        rankingUI.Init();
        localizationUI.Init();
        notEnoughGoldUI.Init();
        infoUI.Init();
        tutorialUI.Init();

        dailyMissionUI.Init();
        dailyMissionRewardInfoUI.Init();
        dailyMissionResultUI.Init();
        dailyMissionAdsUI.Init();
        dailyMissionTopScoreUI.Init();

        optionUI.Init();
        editUserInfoUI.Init();
        creditUI.Init();
        
        mainBtnMenu.Init();
        connectFacebook.Init();
        compareRanking.Init();
        yield return new WaitForEndOfFrame();

        // Cleared before use, so a replay request starts one game only. Quick play maps to
        // PlayGame(1) and any other mode to PlayGame(2).
        if(GameManager.playAgain)
        {
            GameManager.playAgain = false;
            if(GameManager.mode == GameManager.Mode.QUICKPLAY)
            {
                mainMenu.PlayGame(1);
            }
            else
            {
                mainMenu.PlayGame(2);
            }
        }

        // Checked after playAgain, so when both flags are set a game is started and the character
        // menu is requested as well.
        if(bypassToCharacter)
        {
            bypassToCharacter = false;
            mainBtnMenu.MainClickChangeMenu(Menu.CHARACTER);
        }
    }

    public void ShowLoading()
    {
        OnShowLoading?.Invoke();
    }

    public void HideLoading()
    {
        OnHideLoading?.Invoke();
    }

    public void ClickPauseGame()
    {
        pauseUI.SetPanelActive(true);
    }
}
