/*
 * Renders the edit-user panel by subscribing to EditUserInfoPanelUI's events in Awake and turning
 * them into widget changes, a loading clock and alerts. It also builds a pooled grid of avatar
 * tiles, keyed by avatar ID so later selection changes can find them. Showing and hiding move the
 * panel on or off screen around open and close animations instead of deactivating it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(EditUserInfoPanelUI), typeof(RectTransform))]
public class EditUserInfoPanelUIView : MonoBehaviour
{
    EditUserInfoPanelUI _main;
    RectTransform _rTrf;
    [SerializeField]
    InputField _inputFieldName;
    [SerializeField]
    Button _btnConfirmChangeName;
    [SerializeField]
    Animator animator;

    [Header("Avatar")]
    [SerializeField]
    AvatarSelectInfoView _avatarSelectInfoPF;
    [SerializeField]
    RectTransform _gridSpawnAvatar;
    List<AvatarSelectInfoView> _avatarSelectInfoList = new List<AvatarSelectInfoView>();
    Dictionary<string, AvatarSelectInfoView> _avatarSelectInfoDict = new Dictionary<string, AvatarSelectInfoView>();

    /// <summary>
    /// The view attaches to every panel event here. RequireComponent keeps both components on the
    /// same GameObject.
    /// </summary>
    private void Awake()
    {
        _main = GetComponent<EditUserInfoPanelUI>();
        _rTrf = GetComponent<RectTransform>();

        _main.OnActive += SetActivePanel;
        _main.OnSetCurrentName += SetCurrentName;
        _main.WillEditUserInfo += OpenLoadingPanel;
        _main.DidChangeName += ChangeNameFinished;
        _main.OnSetActiveConfirmBtn += SetActiveConfirmBtn;
        _main.DidEditAvatar += UpdateNewAvatar;
        _main.OnSetAvatarSelectBtn += SetAvatarSelect;
    }

    /// <summary>
    /// The old avatar's tile becomes selectable again and the new one is marked as current. The IDs
    /// come from SetAvatarSelect, so the dictionary must already have been built.
    /// </summary>
    void UpdateNewAvatar(string idOld, string idNew)
    {
        _avatarSelectInfoDict[idOld].Active();
        _avatarSelectInfoDict[idNew].Inactive();
        LoadingClockPanel.Instance.Close();
    }

    /// <summary>
    /// Tiles are pooled: new ones are created only until the list reaches the needed count, and
    /// surplus tiles are hidden. Facebook users get an extra first tile "FB", followed by "P1",
    /// "P2" and so on. With three sprites that gives FB, P1, P2, P3, and otherwise P1 to P3.
    /// </summary>
    void SetAvatarSelect()
    {
        // The dictionary is rebuilt on each call so Add does not meet keys from an earlier build.
        _avatarSelectInfoDict.Clear();
        int maxAvatar = SpriteListManager.Instance.spriteAvatarList.Count;
        if (UserData.Instance.typeUser == UserData.TypeUser.FACEBOOK) maxAvatar += 1;
        while(_avatarSelectInfoList.Count < maxAvatar)
        {
            var avatarInfo = Instantiate(_avatarSelectInfoPF, _gridSpawnAvatar);
            avatarInfo.RegisterMain(_main);
            _avatarSelectInfoList.Add(avatarInfo);
        }

        int iFrom1 = 1;
        for (int i = 0; i< _avatarSelectInfoList.Count; i++)
        {
            var avatarInfo = _avatarSelectInfoList[i];
            if (i < maxAvatar)
            {
                avatarInfo.gameObject.SetActive(true);
                string avatarId = string.Empty;
                if(i == 0 && UserData.Instance.typeUser == UserData.TypeUser.FACEBOOK)
                {
                    avatarId = "FB";
                }
                else
                {
                    avatarId = "P" + iFrom1;
                    iFrom1++;
                }
                
                avatarInfo.SetAvatar(Footpath.Utils.GetAvatarSpriteByUserInfoData(avatarId), avatarId);
                _avatarSelectInfoDict.Add(avatarId, avatarInfo);
                // The tile of the current picture is made inactive so it shows as the one in use.
                if (avatarId == UserData.Instance.IDProfilePicture) avatarInfo.Inactive();
                else avatarInfo.Active();
            }
            else
            {
                avatarInfo.gameObject.SetActive(false);
            }            
        }
    }

    void SetActiveConfirmBtn(bool isActive)
    {
        _btnConfirmChangeName.interactable = isActive;
    }

    /// <summary>
    /// Also closes the loading clock opened by WillEditUserInfo, since every rename outcome and
    /// every avatar failure arrives here.
    /// </summary>
    void ChangeNameFinished(string message)
    {
        LoadingClockPanel.Instance.Close();
        GameManager.Instance.alertPanelUI.OpenAlert(message, -1);
    }

    void OpenLoadingPanel()
    {
        LoadingClockPanel.Instance.Open();
    }

    void SetCurrentName(string name)
    {
        _inputFieldName.text = name;
    }

    /// <summary>
    /// Before Init, the GameObject is switched on so the panel can start. After Init, closing waits
    /// for the close animation and then moves the panel 10000 units up. Opening moves it back to
    /// the origin and then plays the open animation.
    /// </summary>
    private async void SetActivePanel(bool isActive)
    {
        if (!_main.Initialized)
            gameObject.SetActive(true);

        if (_main.Initialized && !isActive)
        {
            animator.SetBool("open", false);
            await WaitAnimationEnded(animator, "PanelAnimatorClose");
        }
        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000f;

        if (_main.Initialized && isActive)
        {
            animator.SetBool("open", true);
            await WaitAnimationEnded(animator, "PanelAnimatorOpen");
        }
    }

    /// <summary>
    /// Polls every 20 ms, first until the base layer enters the named state, then until its
    /// normalized time passes 1, meaning one full play.
    /// </summary>
    private async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        // Wait JUST ONE FRAME go run animation, 
        // Because we call "animator.SetBool" but "anim" still not know this state name "In-Transition"
        await Task.Delay(20);
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName)) await Task.Delay(20);
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f) await Task.Delay(20);
    }
}
