/*
 * Panel that lets the view fill the reward table on Init and opens or closes through click
 * handlers.
 */
using UnityEngine;
using UnityEngine.Events;

public class DailyMissionRewardInfo : BasePanelUI {

    public UnityAction OnSetDataRewardInfo;

    /// <summary>
    /// The event is raised before base.Init, so the texts are set before the base class runs.
    /// </summary>
    public override void Init() {
        if ( OnSetDataRewardInfo != null )
            OnSetDataRewardInfo();

        base.Init();
    }

    public void ClickOpenRewardInfo() {
        SetPanelActive( true );
    }

    public void ClickCloseRewardInfo() {
        SetPanelActive( false );
    }
}
