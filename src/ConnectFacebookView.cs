/*
 * Shows or hides the first-time login popup and picks the social backend in response to events
 * from the sibling ConnectFacebook component, subscribed in Awake. NorriLix.Social is initialised
 * with a Facebook or a private implementation when the matching event is true. The popup is shown
 * by moving it to the anchored origin and hidden by moving it 10000 units up.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(ConnectFacebook))]
public class ConnectFacebookView : MonoBehaviour
{
    private ConnectFacebook _main;

    [SerializeField] private Animator animator;
    [SerializeField] private RectTransform _rTrfPopupFirstTimeLogin;

    [SerializeField]
    private void Awake()
    {
        _main = GetComponent<ConnectFacebook>();

        _main.OnActivePopupFirstTimeLogin += SetActivePopupFirstTimeLogin;
        _main.OnActiveFBSocial += SetActiveFBSocial;
        _main.OnActivePrivateSocial += SetActivePrivateSocial;
    }

    private void SetActivePrivateSocial(bool isActive)
    {
        if(isActive) NorriLix.Social.Init(new NorriLix.PrivateSocial());
    }


    private void SetActiveFBSocial(bool isActive)
    {
        if (isActive) NorriLix.Social.Init(new NorriLix.FacebookSocial());
    }

    /// <summary>
    /// async void, so callers cannot await it. When closing, the close animation finishes before
    /// the panel moves away; when opening, the panel moves first and the animation plays in place.
    /// Before Initialized, no animation is awaited.
    /// </summary>
    private async void SetActivePopupFirstTimeLogin(bool isActive)
    {
        if (!_main.Initialized)
        {
            gameObject.SetActive(true);
        }

        if (_main.Initialized && !isActive)
        {
            animator.SetBool("open", false);
            await WaitAnimationEnded(animator, "PanelAnimatorClose");
        }

        _rTrfPopupFirstTimeLogin.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000;

        if (_main.Initialized && isActive)
        {
            animator.SetBool("open", true);
            await WaitAnimationEnded(animator, "PanelAnimatorOpen");
        }
    }
    
    /// <summary>
    /// Polls every 20 ms until layer 0 enters the named state, then until its normalized time
    /// passes 1, one full play of that state.
    /// </summary>
    async Task WaitAnimationEnded (Animator anim, string stateName)
    {
        while(!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName)) 
            await Task.Delay(20);
         
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f) 
            await Task.Delay(20);
    }


}
