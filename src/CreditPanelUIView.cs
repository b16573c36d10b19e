/*
 * Animates the panel in response to its OnActive event. Hiding plays the close state to its end,
 * then moves the panel 10000 units up. Showing moves it back to the origin, then plays the open
 * state. Before Initialized is set, the object is only enabled and placed, with no animation.
 */
using System.Threading.Tasks;
using UnityEngine;

[RequireComponent(typeof(CreditPanelUI), typeof(RectTransform))]
public class CreditPanelUIView : MonoBehaviour
{
    #region INSPECTOR
    [SerializeField]
    private Animator animator = null;
    #endregion INSPECTOR

    private CreditPanelUI _main;

    private RectTransform _rTrf;

    private void Awake()
    {
        _main = GetComponent<CreditPanelUI>();
        _rTrf = GetComponent<RectTransform>();
        _main.OnActive += this.SetActivePanel;
    }

    private async void SetActivePanel(bool isActive)
    {
        if (!_main.Initialized) this.gameObject.SetActive(true);

        if (_main.Initialized && !isActive)
        {
            animator.SetBool("open", false);
            await WaitAnimationEnded(animator, "PanelAnimatorClose");
        }

        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000;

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
        // normalizedTime passes 1 only after one full play of the state, so this waits for the
        // clip to finish.
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1)
        {
            await Task.Delay(20);
        }
    }
}
