/*
 * Base for panels whose visibility is driven by events: SetPanelActive raises OnActive for a
 * listening view, and Init hides the panel before marking it initialized.
 */
using UnityEngine;
using UnityEngine.UI;
using NorriLix;
using UnityEngine.Events;

public class BasePanelUI : MonoBehaviour
{
    public bool Initialized { get; protected set; }

    public UnityAction<bool> OnActive;

    public virtual void SetPanelActive(bool isActive)
    {
        OnActive?.Invoke(isActive);
    }

    public virtual void Init()
    {
        SetPanelActive(false);
        Initialized = true;
    }
}
