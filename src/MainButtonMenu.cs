/*
 * Drives the main bottom menu. It swaps which top-level panel is open through MainUIManager and
 * opens or closes the daily mission panels. It also raises events that the view uses to show or
 * hide the bar, set the character icon and toggle the new-character badge. Init sets the icon and
 * subscribes to money changes, so the badge is recomputed whenever money changes. The badge uses a
 * price threshold stored in CharacterProfile.lastCharacterMoneyStep, which
 * UpdateCharacterNotification sets and InactiveCharacterNotification advances.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using NorriLix;

public class MainButtonMenu : MonoBehaviour
{
	Menu currentMenuOpen;

	public UnityAction<bool> OnActive;
	public UnityAction<string> OnChangeCharacterIcon;
	public UnityAction<bool> OnUpdateCharacterNotification;

	public void Init()
	{
		ChangeCharacterIcon(GameManager.Instance.CharacterDataDictByID[UserData.Instance.PlayerProfile.characterIDCurrent].keyName);
		UserData.Instance.OnMoneyChanged += UpdateCharacterNotification;
		UpdateCharacterNotification();
		
		SetActiveButtonMenu(!GameManager.playAgain);
	}

	/// <summary>
	/// ETC opens as an overlay and does not replace currentMenuOpen. Any other menu first closes
	/// the current one, and clicking the menu already open does nothing.
	/// </summary>
	public void MainClickChangeMenu(Menu menu)
	{
		if(menu == Menu.ETC)
		{
			SetActiveMenu(menu, true);
			Debug.Log("Click open option");
		}
		else
		{
			if(currentMenuOpen != menu)
			{
				SetActiveMenu(currentMenuOpen, false);
				SetActiveMenu(menu, true);
				currentMenuOpen = menu;
			}	
		}
	}

	public void SetActiveButtonMenu(bool isActive)
	{
		if(OnActive != null)
		{
			OnActive(isActive);
		}
	}

	private void SetActiveMenu(Menu menu, bool isActive)
	{
		switch(menu)
		{
			case Menu.HOME:
				if (isActive)
					MainUIManager.Instance.mainMenu.Active();
				else
					MainUIManager.Instance.mainMenu.Inactive();
				break;

			case Menu.CHARACTER:
				MainUIManager.Instance.characterSelect.SetCharacterSelectActive(isActive);
				if (isActive)
					InactiveCharacterNotification();
				break;

			case Menu.RANKING:
				MainUIManager.Instance.rankingUI.SetPanelActive(isActive);
				break;

			case Menu.SHOP:
				MainUIManager.Instance.shopUI.SetShopPanel(isActive);
				break;

			case Menu.ETC:
				MainUIManager.Instance.optionUI.SetPanelActive(isActive);
				break;
		}
	}

	/// <summary>
	/// The panel only opens, and the button bar and main menu only hide, when the load callback
	/// reports a null or empty error.
	/// </summary>
	public void OpenPanelDailyMission()
	{
		//Kiem tra su ton tai reward chua nhan de hien thi thay vi load config
		if(UserData.Instance.HaveRewardDailyMission)
		{
			MainUIManager.Instance.dailyMissionResultUI.LoadDataResult(() => 
			{
				MainUIManager.Instance.dailyMissionResultUI.SetPanelActive(true);
			});
		}
		else
		{
			MainUIManager.Instance.dailyMissionUI.LoadDataScoreDailyMission((string error) => 
			{
				if(String.IsNullOrEmpty(error))
				{
					MainUIManager.Instance.dailyMissionUI.SetPanelActive(true);
					SetActiveButtonMenu(false);
					MainUIManager.Instance.mainMenu.Inactive();
				}
			});
		}
	}

	public void ClosePanelDailyMission()
	{
		MainUIManager.Instance.mainMenu.Active();
		MainUIManager.Instance.dailyMissionUI.SetPanelActive(false);
		SetActiveButtonMenu(true);
	}

	public void ChangeCharacterIcon(string key)
	{
		if(OnChangeCharacterIcon != null)
		{
			OnChangeCharacterIcon(key);
		}
	}

	/// <summary>
	/// Sorts characters by price and takes the cheapest one that is not owned, is affordable, and,
	/// if a step is set, is priced exactly at that step. For example, with step 0, prices 100 and
	/// 300 and money 150, it picks 100, sets the step to 100 and shows the badge. The money
	/// argument is not read.
	/// </summary>
	public void UpdateCharacterNotification(double money = 0)
	{
		var character = GameManager.Instance.CharacterConfig.characters.OrderBy(c => c.price).ToList()
				.Find(c => UserData.Instance.CharacterDictByID.ContainsKey(c.id) == false
				&& (UserData.Instance.CharacterProfile.lastCharacterMoneyStep == 0 || c.price == UserData.Instance.CharacterProfile.lastCharacterMoneyStep)
				&& c.price <= UserData.Instance.PlayerProfile.money);

		if (character != null && UserData.Instance.CharacterProfile.lastCharacterMoneyStep == 0)
			UserData.Instance.CharacterProfile.lastCharacterMoneyStep = character.price;

		if (OnUpdateCharacterNotification == null) { return; }

		OnUpdateCharacterNotification(character != null);
	}

	/// <summary>
	/// Opening the character menu moves the step to the cheapest unowned price above the current
	/// step. For example, it goes from 100 to 300, or to 999999 if there is none. The badge then
	/// stays off until a character at that exact step becomes affordable.
	/// </summary>
	void InactiveCharacterNotification()
	{
		var character = GameManager.Instance.CharacterConfig.characters.OrderBy(c => c.price).ToList()
				.Find(c => UserData.Instance.CharacterDictByID.ContainsKey(c.id) == false
				&& c.price > UserData.Instance.CharacterProfile.lastCharacterMoneyStep);

		UserData.Instance.CharacterProfile.lastCharacterMoneyStep = (character != null) ? character.price : 999999;

		if (OnUpdateCharacterNotification == null) { return; }

		OnUpdateCharacterNotification(false);
	}
}
