/*
 * Connects PausePanelUI's volume callbacks to the BGM and SFX sliders. It subscribes after the
 * base Awake, so the sliders reflect whatever values the panel pushes when it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(PausePanelUI))]
public class PausePanelUIView : BasePanelUIView<PausePanelUI>
{
    [SerializeField]
    private Slider _bgmSlider = null;
    [SerializeField]
    private Slider _sfxSlider = null;

    protected override void Awake()
    {
        base.Awake();

        _main.OnSetBGMVolume += SetBGMVolume;
        _main.OnSetSFXVolume += SetSFXVolume;
    }

    private void SetSFXVolume(float val)
    {
        _sfxSlider.value = val;
    }

    private void SetBGMVolume(float val)
    {
        _bgmSlider.value = val;
    }
}
