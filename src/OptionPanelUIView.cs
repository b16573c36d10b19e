/*
 * Binds the options panel's widgets to OptionPanelUI's callbacks. It sets the slider values,
 * switches between the Facebook connect and logout groups, and animates showing and hiding. Hidden
 * panels are moved far off-screen rather than deactivated. A close waits for its animation and
 * then rechecks the latest requested state, so an open that arrives mid-close keeps the panel
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;

[RequireComponent(typeof(OptionPanelUI), typeof(RectTransform))]
public class OptionPanelUIView : MonoBehaviour
{
    [SerializeField]
    private Slider _sliderBGM = null;
    [SerializeField]
    private Slider _sliderSFX = null;

    private OptionPanelUI _main = null;
    private RectTransform _rTrf = null;

    [SerializeField]
    private GameObject _groupConnectFacebook = null;
    [SerializeField]
    private GameObject _groupLogoutFacebook = null;

    [SerializeField]
    private Animator animator;

    /// <summary>
    /// Latest state requested through SetActivePanel; the awaited close path reads it after the
    /// animation ends.
    /// </summary>
    private bool _isActive;

    private void Awake()
    {
        _main = GetComponent<OptionPanelUI>();
        _rTrf = GetComponent<RectTransform>();

        // Until these subscriptions run, OptionPanelUI's null checks simply skip the callbacks.
        _main.OnActive += SetActivePanel;
        _main.OnSetBGMVolume += SetBGMVolume;
        _main.OnSetSFXVolume += SetSFXVolume;
        _main.OnSetButtonConnectFacebook += SetButtonConnectFacebook;
    }

    private void SetButtonConnectFacebook(bool isUserDevice)
    {
        _groupConnectFacebook.SetActive(isUserDevice);
        _groupLogoutFacebook.SetActive(!isUserDevice);
    }

    private void SetSFXVolume(float value)
    {
        _sliderSFX.value = value;
    }

    private void SetBGMVolume(float value)
    {
        _sliderBGM.value = value;
    }

    private async void SetActivePanel(bool isActive)
    {
        _isActive = isActive;
        if (_main.Initialized == false)
        {
            gameObject.SetActive(true);
        }
        if (_main.Initialized && isActive == false)
        {
            animator.SetBool("open", false);
            await WaitAnimationEnded(animator, "PanelAnimatorClose");
            // Opened again while closing: the panel stays on screen.
            if (_isActive) return;
        }
        // Off-screen means 10000 units up; the GameObject stays active, so animator polling keeps
        // working.
        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000f;
        if (_main.Initialized && isActive)
        {
            animator.SetBool("open", true);
            await WaitAnimationEnded(animator, "PanelAnimatorOpen");
        }

    }

    private async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        {
            await Task.Delay(20);
        }
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
        {
            await Task.Delay(20);
        }
    }
}
