/*
 * Asks the main button menu to switch to the Menu value set on this component.
 */
using UnityEngine;
using NorriLix;

public class ButtonMenu : MonoBehaviour
{
    public Menu menu;
    public void ClickChangeMenu()
    {
        MainUIManager.Instance.mainBtnMenu.MainClickChangeMenu(menu);
    }
}
