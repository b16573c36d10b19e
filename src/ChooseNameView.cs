/*
 * Drives the visible side of a name-choosing panel from events raised by the ChooseName component
 * on the same object. While a choice is pending it shows the loading overlay, and when the choice
 * returns it writes the result into the dialog. It also slides the panel on or off screen with
 * open and close animations.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;

[RequireComponent(typeof(ChooseName))]
public class ChooseNameView : MonoBehaviour {
    private ChooseName _main;
    private RectTransform _rTrf;

    [SerializeField] Text _dialogText;
    [SerializeField] Animator animator;

    bool init;

    private void Awake(){
        _main = GetComponent<ChooseName>();
        _rTrf = GetComponent<RectTransform>();

        _main.OnActive += SetPanelActive;
        _main.WillChooseName += OpenLoadingPanel;
        _main.DidChooseName += ConfirmChooseName;
    }

    /// <summary>
    /// The string is shown in the dialog exactly as received, and only then is the loading overlay
    /// closed.
    /// </summary>
    private void ConfirmChooseName(string error) {
        _dialogText.text = error;

        CloseLoadingPanel();
    }

    private void OpenLoadingPanel() {
        LoadingClockPanel.Instance.Open();
    }

    private void CloseLoadingPanel() {
        LoadingClockPanel.Instance.Close();
    }

    /// <summary>
    /// Before initialization the object is only activated, with no animation. When hiding, the
    /// close animation finishes before the panel moves off screen. When showing, the panel moves on
    /// screen first and the open animation plays after.
    /// </summary>
    private async void SetPanelActive(bool isActive) {
        if (!_main.Initialized) {
            gameObject.SetActive(true);
        }

        if (_main.Initialized && isActive == false) {
            animator.SetBool("open", false);
            await WaitAnimationEnded(animator, "PanelAnimatorClose");
        }

        // A hidden panel stays active and is shifted 10000 units up.
        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000f;

        if (_main.Initialized && isActive == true) {
            animator.SetBool("open", true);
            await WaitAnimationEnded(animator, "PanelAnimatorOpen");
        }
    }

    /// <summary>
    /// Polls every 20 ms until layer 0 enters the named state, then until its normalizedTime passes
    /// 1, which is one full play.
    /// </summary>
    private async Task WaitAnimationEnded(Animator anim, string stateName) {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName)) {
            await Task.Delay(20);
        }

        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f) {
            await Task.Delay(20);
        }
    }
}
