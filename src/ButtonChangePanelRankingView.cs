/*
 * Switches a button between interactable and not, tinting its first child Text with the matching
 * serialized color so the current state is visible.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonChangePanelRankingView : MonoBehaviour
{
    Button _btn;
    Text _text;

    [SerializeField] Color _colorActiveText;
    [SerializeField] Color _colorInactiveText;
    private void Awake()
    {
        _btn = GetComponent<Button>();
        _text = GetComponentInChildren<Text>();
    }

    public void Active()
    {
        _btn.interactable = true;
        _text.color = _colorActiveText;
    }

    public void Inactive()
    {
        _btn.interactable = false;
        _text.color = _colorInactiveText;
    }
}
