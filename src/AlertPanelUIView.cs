/*
 * Pools alert panels. Each request from AlertPanelUI takes an idle panel, or instantiates a new
 * one from the prefab, then fills in its text, starts it and sets its duration. Panels go back to
 * the idle list when they report UseFinished.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AlertPanelUI))]
public class AlertPanelUIView : MonoBehaviour
{
    private AlertPanelUI _main;
    private RectTransform _rTrf;
    [SerializeField] AlertPanelUIInfoView _alertPF;

    private List<AlertPanelUIInfoView> _alertUnusePanelList = new List<AlertPanelUIInfoView>();
    private List<AlertPanelUIInfoView> _alertUsingPanelList = new List<AlertPanelUIInfoView>();

    [Header("Settings")]
    public float timeShow = 1f;

    private void Awake()
    {
        _main = GetComponent<AlertPanelUI>();
        _rTrf = GetComponent<RectTransform>(); 
        _main.OnOpenAlert += OpenAlertPanel;
    }

    private void SetActivePanel(bool isActive)
    {
        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000;
        gameObject.SetActive(isActive);
    }

    private void OpenAlertPanel(string detail, float timeShow)
    {
        var info = GetAlertInfo();
        info.SetDesciption(detail);
        info.Active();
        // A duration of exactly -1, the OpenAlert default, falls back to the timeShow field; any
        // other value, even 0 or a negative one, is used as given.
        info.SetTimeShow(timeShow != -1 ? timeShow : this.timeShow);
    }

    private AlertPanelUIInfoView GetAlertInfo()
    {
        AlertPanelUIInfoView info;
        if (_alertUnusePanelList.Count > 0)
        {
            info = _alertUnusePanelList[0];  
            _alertUnusePanelList.Remove(info);
        }
        else
        {
            info = Instantiate(_alertPF, gameObject.transform);
            info.SetMain(this);
        }
        _alertUsingPanelList.Add(info);
        // Moving the panel to the last sibling draws the newest alert above older ones still on
        // screen.
        info.transform.SetAsLastSibling();
        return info;
    }

    public void UseFinished(AlertPanelUIInfoView info)
    {
        _alertUsingPanelList.Remove(info);
        _alertUnusePanelList.Add(info);
    }
}
