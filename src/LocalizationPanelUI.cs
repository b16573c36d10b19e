/*
 * ClickClosePanel hides the panel through the inherited SetPanelActive(false).
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using NorriLix;

public class LocalizationPanelUI : BasePanelUI
{
	public void ClickClosePanel()
	{
		SetPanelActive(false);
	}
}
