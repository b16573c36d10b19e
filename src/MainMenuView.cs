/*
 * Renders the main menu from events raised by the MainMenu component on the same object,
 * subscribing to them in Start. It shows the name, money, scores and ranks, the profile image, a
 * row of stamina icons, and a daily mission badge with a countdown. Showing and hiding move the
 * panel's RectTransform far off screen rather than deactivating it, and wait on the Animator's
 * open and close states by polling. A full-screen touch blocker covers the menu from Start until
 * MainMenu raises OnDisableImageBlock, and it then moves away after a short delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NorriLix;
using UnityEngine.Events;
using System;
using System.Threading.Tasks;

public class MainMenuView : MonoBehaviour
{
    [SerializeField] private Image _profileImg;
    [SerializeField] private Text _nameText, _moneyText;
    [SerializeField] private Text _rankBestDistanceText, _bestDistanceText, _rankTotalDistanceText, _totalDistanceText;
    [SerializeField] private Text _rankBestText, _rankTotalText;
    [SerializeField] private Animator animator;

    [Space(5), Header("Stamina")]
    [SerializeField] private Image _staminaCloneTemp;
    /// <summary>
    /// Pool of stamina icons cloned from _staminaCloneTemp. It only grows, and icons beyond the
    /// current character's maximum are hidden rather than destroyed.
    /// </summary>
    [SerializeField] private List<Image> _staminaImgsList = new List<Image>();
    [SerializeField] private RectTransform _gridStamina;
    [SerializeField] private Color _colorStaminaActive, _colorStaminaInactive;
    private List<Image> _staminaImgUsingList = new List<Image>();

    private MainMenu _mainMenu;
    private RectTransform _rTrf;

    [SerializeField] private Image _imgBlockTouch;
    [SerializeField] private float _delayDisableImgBlock = 0.5f;

    [SerializeField] private Text hoursRemainingDailyMission;
    [SerializeField] private Text minsRemainingDailyMission;

    [Header("Daily Mission")]
    [SerializeField] private Image _iconNotiRewardDailyMission;

    private void Start()
    {
        ActiveImageBlock();

        _mainMenu = GetComponent<MainMenu>();
        _rTrf = GetComponent<RectTransform>();
        _mainMenu.OnUpdateTopText += UpdateTopText;
        _mainMenu.OnUpdateMyScore += UpdateMyScore;
        _mainMenu.OnUpdateProfilePicture += UpdateProfilPicture;
        _mainMenu.OnUpdateProfileImg += UpdateProfileImage;
        _mainMenu.OnActive += Active;
        _mainMenu.OnInactive += Inactive;
        _mainMenu.OnUpdateMoney += UpdateMoneyText;
        _mainMenu.OnUpdateStaminaCharacter += UpdateStaminaCharacter;
        _mainMenu.OnDisableImageBlock += StartDisableDelayImageBlock;

        _mainMenu.OnUpdateNotiRewardDailyMission += SetNotiIconRewardDailyMission;

        _mainMenu.OnUpdateNameText += UpdateNameText;
    }

    private void UpdateProfileImage(Sprite spr)
    {
        _profileImg.sprite = spr;
    }

    private void UpdateNameText(string playerName)
    {
        _nameText.text = playerName;
    }

    private void SetNotiIconRewardDailyMission(bool haveReward)
    {
        _iconNotiRewardDailyMission.gameObject.SetActive(haveReward);
    }

    private void HideScore()
    {
        _bestDistanceText.text = string.Empty; _totalDistanceText.text = string.Empty;
        _rankBestText.text = string.Empty; _rankTotalText.text = string.Empty;
    }

    private void UpdateMyScore(int best, int total, int rankBest, int rankTotal)
    {
        _bestDistanceText.text = String.Format("{0:N0}", best); _totalDistanceText.text = String.Format("{0:N0}", total);
        // A rank is shown only when both it and its score are positive, so best 0 with rankBest 3
        // shows "-". Scores use N0 grouping, so 12345 becomes 12,345 in cultures that group with
        // commas.
        _rankBestText.text = rankBest > 0 && best > 0 ? rankBest.ToString() : "-"; _rankTotalText.text = rankTotal > 0 && total > 0 ? rankTotal.ToString() : "-";
    }

    private void StartDisableDelayImageBlock()
    {
        // Invoke looks the method up by its name string, so renaming DisableImageBlock would stop
        // the blocker from moving away.
        Invoke("DisableImageBlock", _delayDisableImgBlock);
    }

    private void DisableImageBlock()
    {
        // The blocker is moved 10000 units up, out of view, instead of being deactivated;
        // ActiveImageBlock puts it back at the origin.
        _imgBlockTouch.rectTransform.anchoredPosition = Vector2.up * 10000;
    }

    private void ActiveImageBlock()
    {
        _imgBlockTouch.rectTransform.anchoredPosition = Vector2.zero;
    }

    private void UpdateMoneyText(double price)
    {
        _moneyText.text = String.Format("{0:N0}", price);
    }

    private void UpdateTopText(string playerName)
    {
        _nameText.text = playerName;
        _moneyText.text = String.Format("{0:N0}", UserData.Instance.PlayerProfile.money);
    }

    private void Inactive()
    {
        SetActivePanel(false);
    }

    private void Active()
    {
        // Active Animation open
        SetActivePanel(true);
    }

    async void SetActivePanel(bool isActive)
    {
        // Until MainMenu has finished Init, the object is activated but parked off screen, so the
        // Animator can update while the panel stays out of sight.
        if (!_mainMenu.Initialized)
        {
            gameObject.SetActive(true);
            _rTrf.anchoredPosition = Vector3.up * 10000;
        }
        // Hiding plays the close animation first and only then moves the panel away, while showing
        // moves it into place first and then plays the open animation, so each animation is
        // visible.
        if (!isActive)
        {
            animator.SetBool("open", false);
            await WaitAnimationEnded(animator, "PanelAnimatorClose");
        }
        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000;
        if (isActive)
        {
            animator.SetBool("open", true);
            await WaitAnimationEnded(animator, "PanelAnimatorOpen");
        }
    }

    /// <summary>
    /// Polls every 20 ms, first until layer 0 enters the named state and then until its
    /// normalizedTime exceeds 1, which means one full pass has played. If the state is never
    /// reached, this keeps waiting.
    /// </summary>
    async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        {
            await Task.Delay(20);
        }
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1)
        {
            await Task.Delay(20);
        }
    }

    private void UpdateProfilPicture(Texture2D texture)
    {
        _profileImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    }

    private void UpdateStaminaCharacter(int indexCharacter)
    {
        Character character = GameManager.Instance.CharacterConfig.characters[indexCharacter];
        // Characters the player does not own have no entry here, and the stamina row is then left
        // unchanged.
        if (UserData.Instance.CharacterDictByID.ContainsKey(character.id))
        {
            CharacterData characterData = UserData.Instance.CharacterDictByID[character.id];

            SetStaminaImages(character.maxStamina);
            SetActiveStaminaImages(characterData.currentStamina);
        }
    }

    private void SetActiveStaminaImages(int currentStamina)
    {
        for (int i = 0; i < _staminaImgUsingList.Count; i++)
        {
            // With 3 icons in use and currentStamina 2, icons 0 and 1 get the active colour and
            // icon 2 the inactive one.
            _staminaImgUsingList[i].color = i < currentStamina ? _colorStaminaActive : _colorStaminaInactive;
        }
    }

    private void SetStaminaImages(int maxValue)
    {
        while (_staminaImgsList.Count < maxValue)
        {
            Image clone = Instantiate(_staminaCloneTemp, _gridStamina, false);
            _staminaImgsList.Add(clone);
        }

        _staminaImgUsingList.Clear();

        // With 5 pooled icons and maxValue 3, no clones are made: icons 0 to 2 are shown and
        // listed as in use, and icons 3 and 4 are hidden.
        for (int i = 0; i < _staminaImgsList.Count; i++)
        {
            Image clone = _staminaImgsList[i];

            if (i < maxValue)
            {
                clone.gameObject.SetActive(true);
                _staminaImgUsingList.Add(clone);
            }
            else
            {
                clone.gameObject.SetActive(false);
            }
        }
    }


    #region DailyMission

    private void FixedUpdate()
    {
        UpdateTextRemainingDailyMission();
    }

    private void UpdateTextRemainingDailyMission()
    {
        TimeSpan remainTimeSpan = MainUIManager.Instance.dailyMissionUI.dateTimeEndDailyMissionFromLocal.Subtract(DateTime.Now);

        // Hours and Minutes are TimeSpan components, so whole days are dropped: 1 day 2 hours 5
        // minutes shows 2 and 5. Both values turn negative once the end time has passed.
        hoursRemainingDailyMission.text = remainTimeSpan.Hours.ToString();
        minsRemainingDailyMission.text = remainTimeSpan.Minutes.ToString();
    }

    #endregion
}
