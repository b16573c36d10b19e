/*
 * Shows one of three info sub-panels inside a popup and animates the popup in and out. Awake
 * subscribes SetDetailPopupInfo to the model's OnSetDetailPopupInfo event. Each call to that
 * method hides the sub-panel shown before and shows the one that matches the requested type.
 * SetActivePanel moves the popup on or off screen. Once the model is initialized, closing waits
 * for the close animation before moving the popup away. Opening moves the popup into place first
 * and then plays the open animation.
 */
using UnityEngine;
using System.Threading.Tasks;
using UnityEngine.UI;
using NorriLix;

[RequireComponent(typeof(InformationPopup), typeof(RectTransform))]
public class InformationPopupView : BasePanelUIView<InformationPopup>
{
	#region Awake/Destroy
	[SerializeField] private Text _detail;

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private RectTransform rTrfInfoBattery,
	rTrfInfoRanking,
	rTrfInfoDailyMission;

	private RectTransform rTrfActive;

	protected override void Awake() 
	{
		base.Awake();
		_main.OnSetDetailPopupInfo += SetDetailPopupInfo;
	}
	#endregion

	private void SetDetailPopupInfo(InformationPopup.TypeInfo type)
	{
		if(rTrfActive)
		{
			rTrfActive.gameObject.SetActive(false);
		}
		switch(type)
		{
			case InformationPopup.TypeInfo.BATTERIES:
				rTrfActive = rTrfInfoBattery;
				break;

			case InformationPopup.TypeInfo.RANKING:
				rTrfActive = rTrfInfoRanking;
				break;

			case InformationPopup.TypeInfo.DAILYMISSION:
				rTrfActive = rTrfInfoDailyMission;
				break;

			default:
				break;
		}
		// For a type not in the switch, rTrfActive keeps its earlier value, so the sub-panel just
		// hidden is shown again.
		rTrfActive.gameObject.SetActive(true);
	}

	#region Logic
	protected override async void SetActivePanel(bool isActive)
	{
		if (!_main.Initialized)
			gameObject.SetActive(true);
		
		if (_main.Initialized && !isActive)
		{
			animator.SetBool("open", false);
			await WaitAnimationEnded(animator, "PanelAnimatorClose");
		}
		
		// A hidden panel is moved 10000 units up and stays active, so the Animator keeps running.
		_rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000f;
		
		if (_main.Initialized && isActive)
		{
			animator.SetBool("open", true);
			await WaitAnimationEnded(animator, "PanelAnimatorOpen");
		}
	}

	/// <summary>
	/// Polls every 20 ms. It first waits until layer 0 enters stateName, because just after SetBool
	/// the Animator can still report the previous state. It then waits until normalizedTime passes
	/// 1, meaning one full play of the clip.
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
