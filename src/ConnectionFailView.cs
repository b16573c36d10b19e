/*
 * Shows the connection-failure panel with the option group matching the login type. It animates
 * the panel in and out with the same ordering as the name-choosing panel.
 */
using System.Threading.Tasks;
using UnityEngine;

public class ConnectionFailView : BasePanelUIView<ConnectionFail>
{
    [SerializeField] Animator animator;
    [SerializeField] GameObject choiceForFB;
    [SerializeField] GameObject choiceForGuest;

    protected override void Awake()
    {
        base.Awake();
        _main.OnSetPanelFromTypeUser += SetPanelFromTypeUser;
    }

    private void SetPanelFromTypeUser(string type)
    {
        // Any type other than "FB" or "Device" hides both option groups.
        choiceForFB.SetActive(type == "FB");
        choiceForGuest.SetActive(type == "Device");
    }

    /// <summary>
    /// Before initialization the object is only activated. When hiding, the close animation
    /// completes before the panel moves 10000 units up. When showing, the panel moves on screen
    /// first and the open animation plays after.
    /// </summary>
    protected override async void SetActivePanel(bool isActive)
    {
        if (!_main.Initialized)
        {
            gameObject.SetActive(true);
        }

        if (_main.Initialized && isActive == false)
        {
            animator.SetBool("open", false);
            await WaitAnimationEnded(animator, "PanelAnimatorClose");
        }

        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000f;

        if (_main.Initialized && isActive == true)
        {
            animator.SetBool("open", true);
            await WaitAnimationEnded(animator, "PanelAnimatorOpen");
        }
    }

    /// <summary>
    /// Waits in 20 ms steps until layer 0 reaches the state, then until its normalizedTime exceeds
    /// 1.
    /// </summary>
    private async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        {
            await Task.Delay(20);
        }

        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f)
        {
            await Task.Delay(20);
        }
    }
}
