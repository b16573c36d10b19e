/*
 * Hides this panel through the inherited SetPanelActive when ClickClosePanel runs.
 */
using UnityEngine;

public class CreditPanelUI : BasePanelUI
{
    public void ClickClosePanel()
    {
        this.SetPanelActive(false);
    }
}
