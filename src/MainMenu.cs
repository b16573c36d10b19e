/*
 * Drives the main menu screen by reading player state from the UserData and GameManager singletons
 * and passing it on through public UnityAction events, which the required MainMenuView subscribes
 * to in its Start and turns into UI changes. Init must run once before the menu is used. It pushes
 * the initial name, score, stamina, reward badge and profile sprite, subscribes to four UserData
 * change events that OnDestroy removes again, and then shows or hides the panel. PlayGame selects
 * a game mode, prepares the gameplay panel and hides the menu. Any event raised before the view
 * has subscribed reaches no listener.
 */
using UnityEngine;
using NorriLix;
using System;
using UnityEngine.Events;
using System.Threading.Tasks;
using UnityEngine.UI;

[RequireComponent(typeof(MainMenuView))]
public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Set only at the end of Init, so the Active call made inside Init skips the daily-mission
    /// reward check, and MainMenuView uses it to tell the first show or hide apart.
    /// </summary>
    public bool Initialized { get; private set; }
    public UnityAction<string> OnUpdateTopText;
    public UnityAction<Texture2D> OnUpdateProfilePicture;
    public UnityAction<Sprite> OnUpdateProfileImg;
    public UnityAction OnInactive;
    public UnityAction OnActive;
    public UnityAction<int> OnUpdateStaminaCharacter;
    public UnityAction<string> OnUpdateNameText;
    public UnityAction<double> OnUpdateMoney;
    public UnityAction OnDisableImageBlock;
    private bool _isWaitingPicture;

    public UnityAction<bool> OnUpdateNotiRewardDailyMission;
    public UnityAction<int, int, int, int> OnUpdateMyScore;
    public UnityAction<string> OnChangeCharacterIcon;



    public void Init()
    {
        // Update Info
        if (NorriLix.Social.Info.loggedIn)
        {            
            MainUIManager.Instance.ShowLoading();
            // Started without awaiting, so Init carries on; the loading overlay shown above is
            // hidden by GetTopFriends once the top-20 request completes.
            GetTopFriends();

            OnUpdateTopText?.Invoke(UserData.Instance.UserName);
            OnUpdateMyScore?.Invoke(UserData.Instance.BestScoreData.score, UserData.Instance.TotalScoreData.score, UserData.Instance.BestScoreData.rank, UserData.Instance.TotalScoreData.rank);
        }
        else
        {
            OnUpdateTopText?.Invoke(UserData.Instance.UserName);
        }

        UpdateStaminaByCurrentCharacter();

        UserData.Instance.OnMoneyChanged += UpdateMoney;

        UserData.Instance.OnClaimReward += UpdateNotiRewardDailyMission;
        UserData.Instance.OnNameChanged += UpdateNameText;
        UserData.Instance.OnProfileSprChanged += UpdateProfileSprite;

        UpdateNotiRewardDailyMission();
        OnDisableImageBlock?.Invoke();
        UpdateProfileSprite(UserData.Instance.ProfileSpr);
        if (string.IsNullOrEmpty(UserData.Instance.UserName))
        {
            Debug.Log("Need choose name");
            MainUIManager.Instance.chooseNameUI.SetPanelActive(true);
        }

        // GameManager.playAgain decides the first state: when it is set the menu stays hidden,
        // otherwise it opens.
        if (!GameManager.playAgain) Active();
        else Inactive();


        Initialized = true;
    }

    private void UpdateProfileSprite(Sprite spr)
    {
        OnUpdateProfileImg?.Invoke(spr);
    }

    private void UpdateNameText(string name)
    {
        OnUpdateNameText?.Invoke(name);
    }

    private void OnDestroy()
    {
        UserData.Instance.OnMoneyChanged -= UpdateMoney;
        UserData.Instance.OnClaimReward -= UpdateNotiRewardDailyMission;
        UserData.Instance.OnNameChanged -= UpdateNameText;
        UserData.Instance.OnProfileSprChanged -= UpdateProfileSprite;
    }

    private void UpdateNotiRewardDailyMission()
    {
        OnUpdateNotiRewardDailyMission?.Invoke(UserData.Instance.HaveRewardDailyMission);
    }

    public void UpdateStaminaByCurrentCharacter()
    {
        // Maps the current character ID to its data object and then to that object's position in
        // the config list; the view indexes the config list with this number.
        int currentCharacterIndex = GameManager.Instance.CharacterConfig.characters.IndexOf(GameManager.Instance.CharacterDataDictByID[UserData.Instance.PlayerProfile.characterIDCurrent]);
        UpdateCharacterStamina(currentCharacterIndex);
    }

    private async void GetTopFriends()
    {
        await NorriLix.Social.GetTopFriends(20);
        MainUIManager.Instance.HideLoading();
    }

    public void UpdateMoney(double price)
    {
        OnUpdateMoney?.Invoke(price);
    }

    public void ClickPlayGame(int modeGame)
    {
        PlayGame(modeGame);
    }

    public async Task PlayGame(int modeGame)
    {
        // Any value other than 1 or 2 leaves the previously set game mode in place.
        if (modeGame == 1) // quickplayMode
            GameManager.Instance.gameMode = GameManager.Mode.QUICKPLAY;
        else if (modeGame == 2) // dailyMode
            GameManager.Instance.gameMode = GameManager.Mode.DAILY;

        await MainUIManager.Instance.compareRanking.Setup(GameManager.Instance.gameMode);
        MainUIManager.Instance.mainBtnMenu.SetActiveButtonMenu(false);
        GameManager.Instance.ActivePanelGameplay();
        // Players who have not finished the tutorial get the tutorial popup instead of an
        // immediate start.
        if (!UserData.Instance.PlayerProfile.tutorial)
        {
            MainUIManager.Instance.tutorialUI.Open();
        }
        else GameManager.Instance.StartGame();
        Inactive();
    }

    public void Inactive()
    {
        OnInactive?.Invoke();
    }

    public async void Active()
    {
        if (Initialized)
        {
            Debug.Log("Check Reward");
            await UserData.Instance.CheckRewardDailyMission();
            OnUpdateNotiRewardDailyMission?.Invoke(UserData.Instance.HaveRewardDailyMission);
        }
        OnActive?.Invoke();
    }

    public void UpdateCharacterStamina(int index)
    {
        OnUpdateStaminaCharacter?.Invoke(index);
    }

    public void ClickEditUserInfo()
    {
        MainUIManager.Instance.editUserInfoUI.SetPanelActive(true);
    }

    public void ClickInfoBatteries()
    {
        MainUIManager.Instance.infoUI.SetInfo(InformationPopup.TypeInfo.BATTERIES);
        MainUIManager.Instance.infoUI.SetPanelActive(true);
    }
}
