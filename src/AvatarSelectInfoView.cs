/*
 * One selectable avatar button. It stores a sprite and id, reports clicks to its registered
 * EditUserInfoPanelUI and plays a button sound, and its button can be enabled or disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarSelectInfoView : MonoBehaviour
{
    [SerializeField] Image _img;

    public string AvatarID { get; private set; }

    EditUserInfoPanelUI _main;
    Button _btn;

    private void Awake()
    {
        _btn = GetComponent<Button>();
    }

    /// <summary>
    /// Must be called before any click, because OnClickSelect uses this reference.
    /// </summary>
    public void RegisterMain(EditUserInfoPanelUI main)
    {
        _main = main;
    }
    public void SetAvatar(Sprite spr, string id)
    {
        _img.sprite = spr;
        AvatarID = id;
    }

    public void OnClickSelect()
    {
        _main.SelectAvatar(this);
        SoundManager.Instance.PlaySFX(SFXType.BUTTON);
    }
    
    public void Inactive()
    {
        _btn.interactable = false;
    }

    public void Active()
    {
        _btn.interactable = true;
    }

}
