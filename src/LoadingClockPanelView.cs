/*
 * Shows or hides the loading clock whenever its LoadingClockPanel raises OnActive, by moving the
 * RectTransform and toggling the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using NorriLix;

[RequireComponent(typeof(LoadingClockPanel), typeof(RectTransform))]
public class LoadingClockPanelView : MonoBehaviour
{
	private LoadingClockPanel _main;
	private RectTransform _rTrf;

	#region Awake/Destroy

	private void Awake()
	{
		_rTrf = GetComponent<RectTransform>();
		_main = GetComponent<LoadingClockPanel>();

		_main.OnActive += SetActivePanel;
	}

	#endregion
	
	#region Logic
	private void SetActivePanel(bool isActive)
	{
		// When hidden, the panel is pushed 10000 units up as well as deactivated.
		_rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000f;
		gameObject.SetActive(isActive);
	}
	#endregion
}
