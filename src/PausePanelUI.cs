/*
 * Logic for the pause panel. Opening it sets Time.timeScale to 0 and closing sets it to 1. It
 * pushes the current volumes to the view whenever it is enabled, applies slider changes to
 * SoundManager, and returns to the title music by reloading the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class PausePanelUI : BasePanelUI
{
    public UnityAction<float> OnSetBGMVolume = null;
    public UnityAction<float> OnSetSFXVolume = null;

    private void OnEnable()
    {
        SetCurrentVolume();
    }   

    private void SetCurrentVolume()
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

    public override void SetPanelActive(bool isActive)
    {
        base.SetPanelActive(isActive);
        // A time scale of 0 freezes time-scaled updates and animation while the panel is open.
        Time.timeScale = isActive ? 0 : 1;
    }

    public void ClickClosePanel()
    {
        SetPanelActive(false);
    }

    public void BGMOnValueChanged(float value)
    {
        SoundManager.Instance.ChangeBGMVolume(GetVolumeFromValueSlider(value));
    }
    public void SFXOnValueChanged(float value)
    {
        SoundManager.Instance.ChangeSFXVolume(GetVolumeFromValueSlider(value));
    }
    
    public void ClickBackToMenu()
    {
        SoundManager.Instance.ChangeBGM(BGMType.TITLE);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Same mapping as the options panel: slider 0.1 to 1 gives volume 0 to 1, and 0.1 or lower is
    /// silence.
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

    private float GetValueSliderFromVolume(float value)
    {
        return value * 0.9f + 0.1f;
    }
}
