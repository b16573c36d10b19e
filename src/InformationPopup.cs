/*
 * Shows an information popup whose content is chosen by TypeInfo. SetInfo forwards the type to a
 * subscribed view, and closing simply hides the panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InformationPopup : BasePanelUI
{
    public UnityAction<TypeInfo> OnSetDetailPopupInfo;

    public enum TypeInfo
    {
        BATTERIES,
        RANKING,
        DAILYMISSION
    }

    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Does nothing if no view has subscribed.
    /// </summary>
    public void SetInfo(TypeInfo type)
    {
        if(OnSetDetailPopupInfo != null)
        {
            OnSetDetailPopupInfo.Invoke(type);
        }
    }

    public void ClickClosePanel()
    {
        SetPanelActive(false);
    }
}
