/*
 * Animates the localization panel in and out when its LoadingClockPanel-style model,
 * LocalizationPanelUI, raises OnActive. Before the model is initialized, the GameObject is forced
 * active and only moved, with no animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;
using I2.Loc;
using NorriLix;

[RequireComponent(typeof(LocalizationPanelUI), typeof(RectTransform))]
public class LocalizationPanelUIView : MonoBehaviour
{
	private LocalizationPanelUI _main;
	private RectTransform _rTrf;

	[SerializeField]
	private Animator animator;

	#region Awake/Destroy
	private void Awake()
	{
		_main = GetComponent<LocalizationPanelUI>();
		_rTrf = GetComponent<RectTransform>();

		_main.OnActive += SetActivePanel;
	}
	#endregion
	
	#region Logic
	/// <summary>
	/// A close plays the close animation before moving the panel away. An open moves the panel into
	/// place and then plays the open animation. Being async void, callers cannot await the
	/// animation.
	/// </summary>
	private async void SetActivePanel(bool isActive)
	{
		if (!_main.Initialized) { gameObject.SetActive(true); }

		if (_main.Initialized && !isActive)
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

	/// <summary>
	/// First waits, polling every 20 ms, until layer 0 reaches stateName. It then waits until
	/// normalizedTime exceeds 1, meaning the clip has played through once.
	/// </summary>
	private async Task WaitAnimationEnded(Animator anim, string stateName)
	{
		while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
			await Task.Delay(20);

		while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1)
			await Task.Delay(20);
	}
	#endregion
}
