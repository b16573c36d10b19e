/*
 * Drives the open and close animations of the not-enough-gold popup by overriding how the panel is
 * shown. Before the panel is initialized, it only activates the GameObject and moves the panel
 * without animating. When closing, it waits for the close animation to finish before moving the
 * panel off-screen. When opening, it places the panel first and then plays the open animation.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

[RequireComponent(typeof(NotEnoughGoldPopup))]
public class NotEnoughGoldPopupView : BasePanelUIView<NotEnoughGoldPopup>
{
    [SerializeField]
    private Animator animator;

    protected async override void SetActivePanel(bool isActive)
    {
        if (_main.Initialized == false)
        {
            gameObject.SetActive(true);
        }
        if (_main.Initialized && isActive == false)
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

    private async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        {
            await Task.Delay(20);
        }
        // The first loop waits until the state is entered; this loop then keeps polling every 20
        // ms until one full pass of that state has played.
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
        {
            await Task.Delay(20);
        }
    }
}
