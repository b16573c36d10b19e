/*
 * Forwards alert text and duration to the OnOpenAlert subscriber; a duration of -1 asks for the
 * view's default.
 */
using UnityEngine;
using UnityEngine.Events;

public class AlertPanelUI : MonoBehaviour
{
    public UnityAction<string, float> OnOpenAlert;
    public void OpenAlert(string detail, float sec = -1)
    {
        OnOpenAlert?.Invoke(detail, sec);
    }
}
