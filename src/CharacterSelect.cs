/*
 * Holds the character shop and selection logic and exposes it to a view through events.
 * WillUpdateCharacter carries the current character id, OnActive toggles visibility, OnUpdateMoney
 * relays money changes from UserData, and OnUpdateStaminaAfterBuyCharacter refreshes stamina after
 * a purchase. Init must run once, after the view has subscribed. Buying and selecting both check
 * the internet connection first, then refresh the view with UpdateCharacter(false), which leaves
 * the snap scroller as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using NorriLix;
using Footpath;
using Footpath.Gameplay;
using UnityEngine.Events;

public class CharacterSelect : MonoBehaviour
{
    public UnityAction<bool> OnActive;
    public UnityAction<string, bool> WillUpdateCharacter;
    public UnityAction<double> OnUpdateMoney;
    public UnityAction<CharacterSelectInfoView> OnUpdateStaminaAfterBuyCharacter;
    private UnityAction<double> _moneyChangedHandler;

    public bool Initialized { get; private set; }

    public void SetCharacterSelectActive(bool isActive)
    {
        OnActive?.Invoke(isActive);
    }

    public void Init()
    {
        // Runs while Initialized is still false, so the view hides the panel without playing its
        // close animation.
        SetCharacterSelectActive(false);
        Initialized = true;

        UpdateCharacter();
        // The delegate value is copied here, so handlers added to OnUpdateMoney after Init are not
        // called on money changes.
        _moneyChangedHandler = OnUpdateMoney;
        UserData.Instance.OnMoneyChanged += _moneyChangedHandler;
    }

    private void OnDestroy()
    {
        UserData.Instance.OnMoneyChanged -= _moneyChangedHandler;
    }

    public void UpdateCharacter(bool needResetSnapItem = true)
    {
        string id = UserData.Instance.PlayerProfile.characterIDCurrent;
        Debug.Log(id);
        WillUpdateCharacter?.Invoke(id, needResetSnapItem);
    }

    public void BuyCharacter(CharacterSelectInfoView info)
    {
        // The price check comes before the connection check, so a player who lacks money sees the
        // not-enough-gold panel even when offline.
        if(UserData.Instance.PlayerProfile.money >= info.Price)
        {
            if (!Utils.CheckInternetConnection())
            {
                Footpath.Gameplay.ConnectionFail.Instance.ConnectionTimeout();
                return;
            }
            SoundManager.Instance.PlaySFX(SFXType.COLLECTCOIN);
            Debug.Log("buy character");
            // A newly bought character starts at the max stamina taken from its config entry.
            CharacterData data = new CharacterData()
            {
                currentStamina = GameManager.Instance.CharacterDataDictByID[info.IDCharacter].maxStamina,
                id = info.IDCharacter
            };
            UserData.Instance.CharacterProfile.characters.Add(data);
            UserData.Instance.Buy(info.Price);
            UpdateCharacter(false);
            UpdateStaminaAfterBuyCharacter(info);
        }
        else
        {
            MainUIManager.Instance.notEnoughGoldUI.SetPanelActive(true);
        }
    }

    public void UpdateStaminaAfterBuyCharacter(CharacterSelectInfoView info)
    {
        OnUpdateStaminaAfterBuyCharacter?.Invoke(info);
    }

    public void SelectCharacter(CharacterSelectInfoView info)
    {
        // Choosing the character already in use does nothing, not even the connection check.
        if(UserData.Instance.PlayerProfile.characterIDCurrent != info.IDCharacter)
        {
            if (!Utils.CheckInternetConnection())
            {
                Footpath.Gameplay.ConnectionFail.Instance.ConnectionTimeout();
                return;
            }
            UserData.Instance.PlayerProfile.characterIDCurrent = info.IDCharacter;
            UserData.Instance.SaveProfile();
            UpdateCharacter(false);
            GameManager.Instance.player.ChangeCharacterByID(info.IDCharacter);
            MainUIManager.Instance.mainMenu.UpdateStaminaByCurrentCharacter();
            MainUIManager.Instance.mainBtnMenu.ChangeCharacterIcon(GameManager.Instance.CharacterDataDictByID[UserData.Instance.PlayerProfile.characterIDCurrent].keyName);
        }
    }

    /// <summary>
    /// call by inspector
    /// </summary>
    public void ClickInfoBatteries()
    {
        MainUIManager.Instance.infoUI.SetInfo(InformationPopup.TypeInfo.BATTERIES);
        MainUIManager.Instance.infoUI.SetPanelActive(true);
    }
}
