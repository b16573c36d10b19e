/*
 * Turns touch and on-screen button input into player moves: a horizontal drag on screen becomes a
 * left or right move, and holding a finger or side button past the press time makes Update call
 * MoveForward every frame. LeanTouch events reach the handlers only between Enable and Disable.
 * FingerDown and the pointer-down handlers reset the shared _cntTime timer, which Update advances
 * and the release handlers read.
 */
using UnityEngine;
using Lean.Touch;
using System.Threading.Tasks;

public class InputController : MonoBehaviour
{
    public enum Direction { NONE, LEFT, RIGHT }

    [SerializeField] private float _pressTime = 0.5f;

    [Header("Settings Swipe")]
    [SerializeField] float _delayCheckSwipe = 0.02f;
    [SerializeField] float _minDiff = 10f;

    private Direction _dir;
    private float _cntTime;
    private bool _isPress;
    private bool _enable;
    private Vector2 _lastScreenPos;
    private bool _firstSetPos;

    private void Start()
    {
        Input.multiTouchEnabled = false;
    }

    private void OnDestroy()
    {
        // The LeanTouch events are static and would keep this object's handlers after it is
        // destroyed, so they are removed if input is still enabled.
        if (_enable)
        {
            Disable();
        }
    }

    public void Init()
    {

    }

    public void Enable()
    {
        _enable = true;
        LeanTouch.OnFingerDown += FingerDown;
        LeanTouch.OnFingerUp += FingerUp;
        LeanTouch.OnFingerSet += FingerSet;
        LeanTouch.OnFingerSwipe += Swipe;
    }

    public void Disable()
    {
        _enable = false;
        LeanTouch.OnFingerDown -= FingerDown;
        LeanTouch.OnFingerUp -= FingerUp;
        LeanTouch.OnFingerSet -= FingerSet;
        LeanTouch.OnFingerSwipe -= Swipe;
        // Clearing both press flags stops Update from issuing MoveForward once input is turned
        // off.
        _isPress = false;
        _dir = Direction.NONE;
    }

    private void FingerDown(LeanFinger finger)
    {
        _firstSetPos = false;
        if(!finger.IsOverGui)
        {
            _cntTime = 0;
            _isPress = true;
        }
    }

    private async void FingerSet(LeanFinger finger)
    {
        if (_isPress && _cntTime <= _pressTime)
        {
            // A finger moving more than the swipe threshold in one frame during the press window
            // cancels the hold, so a drag never turns into forward movement.
            if (finger.ScreenDelta.magnitude > LeanTouch.CurrentSwipeThreshold)
            {
                _isPress = false;
            }
        }
        if (GameManager.Instance.isPlaying && !_firstSetPos)
        {
            // The drag start is sampled _delayCheckSwipe seconds late (0.02 s gives 20 ms) when a
            // touch begins, so FingerUp compares the release against where the drag began.
            await Task.Delay((int)(_delayCheckSwipe * 1000));
            _lastScreenPos = finger.LastScreenPosition;

            _firstSetPos = true;
        }

    }

    private void FingerUp(LeanFinger finger)
    {
        if (GameManager.Instance.isPlaying)
        {
            GameManager.Instance.player.StopMove();

            if (_firstSetPos)
            {
                // diffX is start minus release: start x 300 and release x 340 give -40, past
                // _minDiff 10, so MoveRight; a 340 to 300 drag gives +40 and MoveLeft; a drift of
                // 8 pixels moves nothing.
                float diffX = _lastScreenPos.x - finger.LastScreenPosition.x;
                if (Mathf.Abs(diffX) > _minDiff)
                {
                    if (diffX < 0)
                    {
                        GameManager.Instance.player.MoveRight();
                    }
                    else if (diffX > 0)
                    {
                        GameManager.Instance.player.MoveLeft();
                    }
                }
            }
            _isPress = false;
        }
    }

    private void Swipe(LeanFinger finger)
    {
    }

    void Update()
    {
        // Either a held side button or a held screen press counts; once the held time passes
        // _pressTime (0.5 s by default), MoveForward runs on every later frame until release.
        if (_dir != Direction.NONE || _isPress)
        {
            _cntTime += Time.deltaTime;
            if (_cntTime > _pressTime)
            {
                GameManager.Instance.player.MoveForward();
            }
        }
    }

    #region on click events
    public void LeftPointerDown()
    {
        _cntTime = 0;
        _dir = Direction.LEFT;
    }

    public void LeftPointerUp()
    {
        // A release before the press time counts as a tap: held 0.3 s gives one MoveLeft, while
        // held 0.7 s has already moved forward and gives no side step.
        if (_cntTime < _pressTime)
        {
            GameManager.Instance.player.MoveLeft();
        }
        _dir = Direction.NONE;
    }

    public void RightPointerDown()
    {
        _cntTime = 0;
        _dir = Direction.RIGHT;
    }

    public void RightPointerUp()
    {
        if (_cntTime < _pressTime)
        {
            GameManager.Instance.player.MoveRight();
        }
        _dir = Direction.NONE;
    }
    #endregion
}
