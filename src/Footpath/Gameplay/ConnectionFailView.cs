/*
 * Shows and hides a connection-failure panel by moving it on or off screen; once the main object
 * is initialized, hiding plays the close animation first and showing plays the open animation
 * after.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Footpath.Gameplay
{
    public class ConnectionFailView : BasePanelUIView<ConnectionFail>
    {
        public Animator animator;

        public ConnectionFailView() { }

        protected override async void SetActivePanel(bool isActive)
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

            // Hiding parks the panel 10000 units up instead of deactivating it.
            _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000;

            if (_main.Initialized && isActive)
            {
                animator.SetBool("open", true);
                await WaitAnimationEnded(animator, "PanelAnimatorOpen");
            }
        }

        /// <summary>
        /// Polls every 20 ms until layer 0 is in the named state, then until its normalized time
        /// passes 1, one full play-through.
        /// </summary>
        private async Task WaitAnimationEnded(Animator anim, string stateName)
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
    }
}
