/*
 * Holds the logic behind the options panel: volume changes, opening other panels through
 * MainUIManager, Facebook connect and logout, the rating prompt and feedback. It never touches
 * widgets itself; it raises the UnityAction callbacks, which a view component subscribes to. Init
 * tells the view which Facebook group to show, and OnEnable pushes the current SoundManager
 * volumes to the sliders. Slider positions and stored volumes use different ranges, so the two
 * helpers convert between them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;
using PaperPlaneTools;
using Facebook;
using NorriLix;

public class OptionPanelUI : BasePanelUI
{
    public UnityAction<float> OnSetBGMVolume = null;
    public UnityAction<float> OnSetSFXVolume = null;
    public UnityAction<bool> OnSetButtonConnectFacebook = null;

    public override void Init()
    {
        // True only for a DEVICE user, meaning the connect option should show rather than logout.
        if (OnSetButtonConnectFacebook != null)
        {
            OnSetButtonConnectFacebook(UserData.Instance.typeUser == UserData.TypeUser.DEVICE);
        }
        base.Init();
    }

    private void OnEnable()
    {
        if (OnSetBGMVolume != null)
        {
            OnSetBGMVolume(GetValueSliderFromVolume(SoundManager.Instance.BGMVolume));
        }
        if (OnSetSFXVolume != null)
        {
            OnSetSFXVolume(GetValueSliderFromVolume(SoundManager.Instance.SFXVolume));
        }
    }   

    public void ClickClosePanel()
    {
        SetPanelActive(false);
    }

    public void ClickOpenEditInfoUserPanel()
    {
        MainUIManager.Instance.editUserInfoUI.SetPanelActive(true);
    }

    public void ClickOpenLocalizationPanel()
    {
        MainUIManager.Instance.localizationUI.SetPanelActive(true);
    }

    public void ClickOpenCreditPanel()
    {
        MainUIManager.Instance.creditUI.SetPanelActive(true);
    }
    public void BGMOnValueChanged(float value)
    {
        SoundManager.Instance.ChangeBGMVolume(GetVolumeFromValueSlider(value));
    }
    public void SFXOnValueChanged(float value)
    {
        SoundManager.Instance.ChangeSFXVolume(GetVolumeFromValueSlider(value));
    }
    /// <summary>
    /// Maps slider positions 0.1 to 1 onto volumes 0 to 1; anything at or below 0.1 is silence.
    /// Example: 0.55 gives (0.55 - 0.1) / 0.9 = 0.5.
    /// </summary>
    private float GetVolumeFromValueSlider(float value)
    {
        float volume = 0f;
        if (value > 0.1f)
        {
            volume = (value - 0.1f) / 0.9f;
        }
        return volume;
    }

    /// <summary>
    /// Inverse mapping: volume 0 places the slider at 0.1 and volume 1 at 1.0, so a muted sound
    /// never shows the slider at its minimum.
    /// </summary>
    private float GetValueSliderFromVolume(float value)
    {
        return value * 0.9f + 0.1f;
    }

    public void ConnectFacebook()
    {
        MainUIManager.Instance.connectFacebook.Connect();
    }

    public void ClickLogoutFacebook()
    {
        // The login type is saved before logging out so that the reloaded Title scene sees a
        // device login.
        PlayerPrefs.SetString(UserData.KeyTypeLogin, "Device");
        NorriLix.Social.Logout();

        SceneManager.LoadScene("Title");
    }

    public void RateUs()
    {
        RateBox.Instance.ForceShow(LocalizationManager.GetTranslation("rateusTitle"), LocalizationManager.GetTranslation("rateusMessage"), LocalizationManager.GetTranslation("rateusButtonTitle"), LocalizationManager.GetTranslation("rateusPostponeButtonTitle"), null);
    }
    
    public void Feedback()
    {
        Application.OpenURL("https://forms.example/feedback");
    }
}
