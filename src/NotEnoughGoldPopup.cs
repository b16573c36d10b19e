/*
 * Collects refill callbacks. ClickRefill switches the main menu to the shop, runs the callbacks
 * and clears them, then hides the popup. ClickClosePanel hides the popup and discards the
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;
using NorriLix;

public class NotEnoughGoldPopup : BasePanelUI
{
	private UnityAction OnGoToShopPanel;

	public void ClickClosePanel()
	{
		SetPanelActive(false);
		OnGoToShopPanel = null;
	}

	public void SetCallbackRefill(UnityAction callback)
	{
		OnGoToShopPanel += callback;
	}

	public void ClickRefill()
	{
		MainUIManager.Instance.mainBtnMenu.MainClickChangeMenu(Menu.SHOP);
		if(OnGoToShopPanel != null)
		{
			OnGoToShopPanel();
		}
		OnGoToShopPanel = null;
		SetPanelActive(false);
	}
}
