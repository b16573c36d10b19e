/*
 * Binds the MainButtonMenu events to visuals: it shows or hides the bar, sets one sprite on every
 * character icon image, and toggles every notification object together. It subscribes in Awake and
 * unsubscribes in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NorriLix;

[RequireComponent(typeof(MainButtonMenu), typeof(RectTransform))]
public class MainButtonMenuView : MonoBehaviour
{
	private MainButtonMenu _main;
	private RectTransform _rTrf;

	[SerializeField]
	private List<Image> characterIconImgs;

	[SerializeField]
	private List<GameObject> characterNotifications;
	#region Awake/Destroy
	private void Awake()
	{
		_rTrf = GetComponent<RectTransform>();
		_main = GetComponent<MainButtonMenu>();
		_main.OnActive += SetActivePanel;
		_main.OnChangeCharacterIcon += ChangeCharacterIcon;
		_main.OnUpdateCharacterNotification += UpdateCharacterNorification;
	}

	private void OnDestroy()
	{
		_main.OnActive -= SetActivePanel;
		_main.OnChangeCharacterIcon -= ChangeCharacterIcon;
		_main.OnUpdateCharacterNotification -= UpdateCharacterNorification;
	}
	#endregion

	/// <summary>
	/// The same active flag is applied to every badge in the list.
	/// </summary>
	void UpdateCharacterNorification(bool active)
	{
		characterNotifications.ForEach(c =>
		{
			c.SetActive(active);
		});
	}

	#region Logic

	private void ChangeCharacterIcon(string key)
	{
		Sprite spr = SpriteListManager.Instance.GetCharacterIcon(key);
		characterIconImgs.ForEach(c =>
		{
			c.sprite = spr ;
		});
	}
	/// <summary>
	/// Hiding both moves the bar 10000 units up and deactivates it, and showing reverses both.
	/// </summary>
	private void SetActivePanel(bool isActive)
	{
		_rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up*10000f;
		gameObject.SetActive(isActive);
	}
	#endregion
}
