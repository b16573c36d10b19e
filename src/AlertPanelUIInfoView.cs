/*
 * One pooled alert panel. Active plays the open animation and starts a timer. FixedUpdate counts
 * that timer up, and once it reaches the duration set by SetTimeShow it closes the panel and hands
 * it back to its AlertPanelUIView pool through UseFinished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;

[RequireComponent(typeof(Animator))] 
public class AlertPanelUIInfoView : MonoBehaviour
{
    [SerializeField] Animator animator;
    [SerializeField] Text _descriptionText;

    AlertPanelUIView _mainView;

    private float _time = 0;

    private bool _needCount = false;
    private float _timeShow;
    public void SetDesciption(string des)
    {
        _descriptionText.text = des; 
    }

    public void SetMain(AlertPanelUIView main)
    {
        _mainView = main;
    }

    public void SetTimeShow(float time)
    {
        _timeShow = time;
    }

    public void Active()
    {
        gameObject.SetActive(true);
        animator.SetBool("open", true);
        _time = 0;
        _needCount = true;
    }

    /// <summary>
    /// The 500 ms delay lets the close animation play before the object is disabled; a panel
    /// opened again for a new alert meanwhile stays enabled.
    /// </summary>
    public async void Inactive()
    {
        _needCount = false;
        animator.SetBool("open", false);
        await Task.Delay(500);
        if (!_needCount)
            gameObject.SetActive(false);
    }
    private void FixedUpdate()
    {
        if (_needCount)
        {
            _time += Time.deltaTime;
            if(_time >= _timeShow)
            {
                Inactive();
                // UseFinished is called right after the close starts, so the panel can be reused
                // while its close animation is still playing.
                _mainView.UseFinished(this);
            }
        }
    }
}
