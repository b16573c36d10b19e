/*
 * Generic view that listens to the OnActive event of the T panel on the same object and shows or
 * hides itself in response.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class BasePanelUIView<T> : MonoBehaviour where T : BasePanelUI
{
    protected T _main;
    protected RectTransform _rTrf;
    protected virtual void Awake()
    {
        _main = GetComponent<T>();
        _rTrf = GetComponent<RectTransform>();
        _main.OnActive += SetActivePanel;
    }

    protected virtual void SetActivePanel(bool isActive)
    {
        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000;
        gameObject.SetActive(isActive);
    }
}
