/*
 * Renders the character selection screen from CharacterSelect events. UpdateCharacterSelect builds
 * or reuses one card per configured character and marks the owned and current ones. Page changes
 * in the snap scroller drive the stamina row, and SetActivePanel moves the panel on or off screen
 * with open and close animations. Cards follow the config list order, so a card's list index is
 * also its config index. Init runs from Start and must subscribe before CharacterSelect raises its
 * events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;

[RequireComponent(typeof(RectTransform), typeof(CharacterSelect))]
public class CharacterSelectView : MonoBehaviour
{
    [SerializeField] SnapItemHorizontalView _snapItemView;

    [Space(5)]
    [Header("Character Info")]
    [SerializeField] CharacterSelectInfoView _characterSelectInfoPF;
    [SerializeField] RectTransform _gridCharacter;

    CharacterSelect _main;
    RectTransform _rTrf;

    List<CharacterSelectInfoView> _characterSelectInfoList = new List<CharacterSelectInfoView>();

    int indexUsingCharacter = 0;

    [SerializeField] Text _moneyText;

    [Header("Stamina")]
    [SerializeField] GameObject _staminaGroup;
    [SerializeField] Image _staminaCloneTemp;
    [SerializeField] RectTransform _gridStamina;
    [SerializeField] Color _colorStaminaActive;
    [SerializeField] Color _colorStaminaInactive;

    [SerializeField] List<Image> _staminaImgsList = new List<Image>();
    List<Image> _staminaImgUsingList = new List<Image>();

    [SerializeField] Animator animator;

    private void Start()
    {
        Init();
    }

    // true[panelOpen,animationOpen] # false[panelOpen]
    async void SetActivePanel(bool isActive)
    {
        // Before CharacterSelect is initialized (its first hide), the object is enabled and only
        // moved off-screen, with no animation; the object is never disabled here.
        if (!_main.Initialized)
            gameObject.SetActive(true);

        // Closing waits for the close animation to finish before moving off-screen, while opening
        // moves on-screen first so the open animation is visible.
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

    /// <summary>
    /// Polls every 20 ms until the base layer enters the named state, then until its normalized
    /// time passes 1; during the open animation each poll also scrolls to the current character's
    /// card.
    /// </summary>
    async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        {
            await Task.Delay(20);
        }
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
        {
            if (stateName == "PanelAnimatorOpen")
            {
                _snapItemView.SetPositionScrollRect(indexUsingCharacter);
            }
            await Task.Delay(20);
        }
    }

    private void Init()
    {
        _rTrf = GetComponent<RectTransform>();
        _main = GetComponent<CharacterSelect>();
        _main.OnActive += SetActivePanel;
        _main.WillUpdateCharacter += UpdateCharacterSelect;

        _snapItemView.OnChangeIndexPage += UpdateStaminaCharacter;

        _main.OnUpdateMoney += UpdateMoney;
        _main.OnUpdateStaminaAfterBuyCharacter += UpdateStaminaCharacterByCharacter;
    }

    void UpdateMoney(double money)
    {
        _moneyText.text = string.Format("{0:N0}", money);
    }

    private void UpdateStaminaCharacter(int indexCharacter)
    {
        var data = GameManager.Instance.CharacterConfig.characters[indexCharacter];
        if (UserData.Instance.CharacterDictByID.ContainsKey(data.id))
        {
            var userDataCharacter = UserData.Instance.CharacterDictByID[data.id];
            _staminaGroup.gameObject.SetActive(true);
            SetStaminaImages(data.maxStamina);
            SetActiveStaminaImages(userDataCharacter.currentStamina);
        }
        else
        {
            _staminaGroup.gameObject.SetActive(false);
        }
    }

    private void UpdateStaminaCharacterByCharacter(CharacterSelectInfoView info)
    {
        // The card index equals the config index because cards are filled in config order.
        var indexCharacter = _characterSelectInfoList.IndexOf(info);
        UpdateStaminaCharacter(indexCharacter);
    }

    void SetActiveStaminaImages(int currentStamina)
    {
        for (int i = 0; i < _staminaImgUsingList.Count; i++)
        {
            // For example, with 5 slots and stamina 3, slots 0 to 2 get the active color and slots
            // 3 and 4 the inactive one.
            _staminaImgUsingList[i].color = i < currentStamina ? _colorStaminaActive : _colorStaminaInactive;
        }
    }

    void SetStaminaImages(int maxValue)
    {
        // The image pool only grows; with 6 pooled images and a max of 4, four are shown and two
        // are hidden.
        while (_staminaImgsList.Count < maxValue)
        {
            Image clone = Instantiate(_staminaCloneTemp, _gridStamina, false);
            _staminaImgsList.Add(clone);
        }
        _staminaImgUsingList.Clear();
        for (int i = 0; i < _staminaImgsList.Count; i++)
        {
            Image img = _staminaImgsList[i];
            if (i < maxValue)
            {
                img.gameObject.SetActive(true);
                _staminaImgUsingList.Add(img);
            }
            else
            {
                img.gameObject.SetActive(false);
            }
        }
    }

    void UpdateCharacterSelect(string idCurrentCharacter, bool needResetSnapItem)
    {
        int numberOfCharacter = GameManager.Instance.CharacterConfig.characters.Count;

        // If no configured character matches the id, index 0 is used.
        indexUsingCharacter = 0;

        while (_characterSelectInfoList.Count < numberOfCharacter)
        {
            var card = Instantiate(_characterSelectInfoPF, _gridCharacter, false);
            card.RegisterMainView(_main);

            _characterSelectInfoList.Add(card);
        }

        for (int i = 0; i < _characterSelectInfoList.Count; i++)
        {
            var info = _characterSelectInfoList[i];
            if (i < numberOfCharacter)
            {
                info.gameObject.SetActive(true);
                info.SetData(GameManager.Instance.CharacterConfig.characters[i]);

                bool isUsing = GameManager.Instance.CharacterConfig.characters[i].id == idCurrentCharacter;

                if (isUsing)
                {
                    indexUsingCharacter = i;
                }

                // Ownership means UserData has an entry for the character id; the current
                // character's select button is disabled.
                info.SetOwned(UserData.Instance.CharacterDictByID.ContainsKey(GameManager.Instance.CharacterConfig.characters[i].id), isUsing);
                info.CheckActiveButtonSelect();
            }
            else
            {
                info.gameObject.SetActive(false);
            }
        }
        if (needResetSnapItem)
        {
            // Only a full reset reinitializes the scroller with the card count and the prefab's
            // size; purchases and selections skip it.
            _snapItemView.Initialzed(numberOfCharacter, _characterSelectInfoPF.GetComponent<RectTransform>().sizeDelta);
            _snapItemView.needResetOnEnable = true;
            // StartPage gets the index plus one, e.g. a current character at index 2 gives page 3.
            _snapItemView.StartPage = indexUsingCharacter + 1;
        }
        UpdateMoney(UserData.Instance.PlayerProfile.money);
    }
}
