/*
 * Drives a bicycle obstacle along the track from the events raised by its `Bicycle` component,
 * which `Awake` subscribes to. While moving, `Update` casts a ray ahead each frame and either
 * steps forward or stops and picks a new lane with side rays. A lane change slides the object
 * toward the new lane's track position over `_changeLaneTime`, then snaps into place and restarts
 * movement after a delay through `MoveAgain`. Touching a `CarView` while alive and not changing
 * lane kills the bicycle: it is flattened and handed to the obstacle generator half a second
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BicycleView : BaseMovingObstacle
{
    /// <summary>
    /// Gates the forward raycast in `Update`; `Move` and `MoveAgain` set it, while `Stop` and
    /// `CallMainFoundObstacle` clear it.
    /// </summary>
    private bool _needMove;
    [SerializeField]
    private float _speedCar;

    private Bicycle _bicycle;
    [SerializeField]
    private Animator _animator;
    public const string MOVING = "moving";
    public const string TURNLEFT = "turnLeft";
    public const string TURNRIGHT = "turnRight";
    public const string RESET = "reset";
    public Bicycle Bicycle { get => _bicycle; }

    /// <summary>
    /// Set while the sideways slide runs; it also keeps `OnTriggerEnter` from killing the bicycle
    /// mid-change.
    /// </summary>
    private bool _playingChangeLaneAnim;
    private float _cntChangeLaneAnim;
    private readonly float _changeLaneTime;

    /// <summary>
    /// Tags that block a lane change when a side ray hits them; any other tag counts as a free
    /// lane.
    /// </summary>
    private List<string> _tagCalculateNewLane;

    /// <summary>
    /// The readonly `_changeLaneTime` can only be assigned here, so the defaults are set in the
    /// constructor rather than in `Awake`.
    /// </summary>
    public BicycleView()
    {
        _changeLaneTime = 0.1f;
        _tagCalculateNewLane = new List<string> { "Obstacle", "ObstacleTrigger", "BotWall", "Player" };
    }

    /// <summary>
    /// Every `_bicycle` event is wired to a handler here, so calls on `Bicycle` take effect only
    /// after this component has woken.
    /// </summary>
    private void Awake()
    {
        _bicycle = GetComponent<Bicycle>();
        _bicycle.WillMoveForward += MoveForward;
        _bicycle.WillCheckMove += Move;
        _bicycle.WillStopMove += Stop;
        _bicycle.WillMoveLeft += MoveLeft;
        _bicycle.WillMoveRight += MoveRight;
        _bicycle.WillCalculateNewLane += CalculateNewLane;
        _bicycle.WillDead += Dead;
    }

    /// <summary>
    /// Restoring the scale to 1 undoes the flattening applied by `ShowDieAnimation`, and the
    /// `RESET` trigger returns the animator to its start state.
    /// </summary>
    public void Move()
    {
        _needMove = true;
        _animator.transform.localScale = new Vector3(1f,1f,1f);
        _animator.SetTrigger(RESET);
    }

    public void Stop()
    {
        _needMove = false;
    }

    /// <summary>
    /// `_needMove` is cleared first so `Update` stops casting ahead while the lane decision runs.
    /// </summary>
    public override void CallMainFoundObstacle()
    {
        _needMove = false;
        _bicycle.FoundObstacle();
    }

    private void Update()
    {
        if (_needMove)
        {
            RaycastHit hitForward;
            Vector3 forward = transform.TransformDirection(Vector3.forward);
            Debug.DrawRay(transform.position + Vector3.up, forward, Color.blue, 1.5f);
            // The ray starts 1 unit up and reaches 1.5 units ahead; a miss, or a hit on an
            // untracked tag, just steps the bicycle forward.
            if (Physics.Raycast(transform.position + Vector3.up, forward, out hitForward, 1.5f))
            {
                if (hitForward.transform.tag == "ObstacleMoving")
                {
                    BaseMovingObstacle baseMovingObstacle = hitForward.transform.GetComponent<BaseMovingObstacle>();
                    // A moving obstacle blocks only when it travels in the same `directionMoving`;
                    // one moving the other way is ignored.
                    if (baseMovingObstacle.directionMoving == directionMoving)
                    {
                        CallMainFoundObstacle();
                    }
                    else _bicycle.MoveForward();
                }
                else if (hitForward.transform.tag == "Obstacle" || hitForward.transform.tag == "ObstacleTrigger")
                {
                    CallMainFoundObstacle();
                }
                else _bicycle.MoveForward();
            }
            else _bicycle.MoveForward();
        }
        // Runs every frame, even when stopped, because a lane slide begins after `_needMove` has
        // been cleared.
        ChangingLaneAnimation();
    }

    public void MoveForward()
    {
        // `Time.smoothDeltaTime` keeps the step rate-independent: with `_speedCar` 5 and a 0.02 s
        // frame, the bicycle moves about 0.1 units.
        gameObject.transform.Translate(Vector3.forward * Time.smoothDeltaTime * _speedCar);
        _animator.SetBool(MOVING, true);
    }

    private void MoveRight()
    {
        // The lane index changes at once; the actual position catches up in
        // `ChangingLaneAnimation`.
        _bicycle.currentLane++;
        _cntChangeLaneAnim = 0f;
        _playingChangeLaneAnim = true;
        _animator.SetBool(MOVING, false);
        _animator.SetTrigger(TURNLEFT);
    }
    private void MoveLeft()
    {
        _bicycle.currentLane--;
        _cntChangeLaneAnim = 0f;
        _playingChangeLaneAnim = true;
        _animator.SetBool(MOVING, false);
        _animator.SetTrigger(TURNRIGHT);
    }

    private void MoveAgain()
    {
        _needMove = true;
    }

    private void ChangingLaneAnimation()
    {
        if (_playingChangeLaneAnim)
        {
            _cntChangeLaneAnim += Time.deltaTime;
            // Lerps from the current position each frame, with t = elapsed / 0.1 s. At 0.02 s
            // frames, t runs 0.2, 0.4 … 1.0, so the slide ends after five frames; Lerp clamps t at
            // 1.
            transform.position = Vector3.Lerp(transform.position
                , new Vector3(GameManager.Instance.trackList[_bicycle.currentLane].position.x,
                GameManager.Instance.trackList[_bicycle.currentLane].position.y,
                transform.position.z),
                _cntChangeLaneAnim / _changeLaneTime);
            if (_cntChangeLaneAnim / _changeLaneTime >= 1f)
            {
                _playingChangeLaneAnim = false;
                SetCurrentPosition();
                // Cancelling any pending `MoveAgain` first leaves only one restart queued, 0.5 s
                // after this slide.
                if (IsInvoking("MoveAgain"))
                {
                    CancelInvoke("MoveAgain");
                }
                Invoke("MoveAgain", .5f);
            }
        }
    }

    /// <summary>
    /// Snaps x and y to the lane's track point and keeps z, so forward progress is preserved.
    /// </summary>
    private void SetCurrentPosition()
    {
        transform.position = new Vector3(GameManager.Instance.trackList[_bicycle.currentLane].position.x,
                GameManager.Instance.trackList[_bicycle.currentLane].position.y,
                transform.position.z);
    }

    private void CalculateNewLane(int currentLane)
    {
        RaycastHit hitRight;
        RaycastHit hitLeft;

        Vector3 right = transform.TransformDirection(Vector3.right);
        Vector3 left = transform.TransformDirection(Vector3.left);
        Vector3 forward = transform.TransformDirection(Vector3.forward);
        // Side rays start 1.5 units up and 1.5 units back along world z, not along the bicycle's
        // own axes.
        Vector3 offset = transform.position + new Vector3(0, 1.5f, -1.5f);

        float distance = 1.5f;
        switch (currentLane)
        {
            case 0:
                // The lane is free when the ray misses or hits a tag outside
                // `_tagCalculateNewLane`; when blocked, movement retries 0.01 s later.
                if (!Physics.Raycast(offset, left, out hitLeft, distance) || !_tagCalculateNewLane.Contains(hitLeft.transform.tag))
                {
                    _bicycle.MoveRight();
                }
                else
                {
                    Debug.Log("Can't move right : " + hitLeft.transform.gameObject.name);
                    Invoke("MoveAgain", .01f);
                }
                break;
            case 1:
                // `Random.value` lies in [0, 1], so each side is tried first about half the time,
                // and the other side is the fallback.
                if (Random.value >= .5f)
                {
                    if (!Physics.Raycast(offset, left, out hitLeft, distance) || !_tagCalculateNewLane.Contains(hitLeft.transform.tag))
                    {
                        _bicycle.MoveRight();
                    }
                    else if (!Physics.Raycast(offset, right, out hitRight, distance) || !_tagCalculateNewLane.Contains(hitRight.transform.tag))
                    {
                        _bicycle.MoveLeft();

                    }
                    else
                    {
                        Invoke("MoveAgain", .01f);
                    }
                }
                else
                {
                    if (!Physics.Raycast(offset, right, out hitRight, distance) || !_tagCalculateNewLane.Contains(hitRight.transform.tag))
                    {
                        _bicycle.MoveLeft();

                    }
                    else if (!Physics.Raycast(offset, left, out hitLeft, distance) || !_tagCalculateNewLane.Contains(hitLeft.transform.tag))
                    {
                        _bicycle.MoveRight();
                    }
                    else
                    {
                        Invoke("MoveAgain", .01f);
                    }
                }

                break;
            case 2:
                if (!Physics.Raycast(offset, right, out hitRight, distance) || !_tagCalculateNewLane.Contains(hitRight.transform.tag))
                {
                    _bicycle.MoveLeft();

                }
                else if (!Physics.Raycast(offset, left, out hitLeft, distance) || !_tagCalculateNewLane.Contains(hitLeft.transform.tag))
                {
                    _bicycle.MoveRight();
                }
                else
                {
                    Invoke("MoveAgain", .01f);
                }
                break;
            case 3:
                Vector3 assistPoint = new Vector3(GameManager.Instance.trackList[2].position.x
                    , transform.position.y + 1f
                    , transform.position.z);
                // This reads as (side ray misses AND forward ray from lane 2's x misses) OR tag
                // not tracked. `hitRight` holds whichever ray ran last, so the tag test always
                // reads a real hit.
                if (!Physics.Raycast(offset, right, out hitRight, distance + 0.5f)
                    && !Physics.Raycast(assistPoint, forward, out hitRight, distance + 0.5f)
                    || !_tagCalculateNewLane.Contains(hitRight.transform.tag))
                {
                    _bicycle.MoveLeft();

                }
                else
                {
                    _bicycle.MoveForward();
                    Invoke("MoveAgain", .01f);
                }
                break;
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        // Only a collision with a moving obstacle counts, and only while alive and not sliding
        // between lanes.
        if (_bicycle.IsAlive && other.gameObject.tag == "ObstacleMoving" && !_playingChangeLaneAnim)
        {
            BaseMovingObstacle baseMovingObstacle = other.gameObject.GetComponent<BaseMovingObstacle>();

            if (baseMovingObstacle != null)
            {
                var type = baseMovingObstacle.GetType();
                Debug.Log(type);
                // Uses exact type equality, so a subclass of `CarView` does not match.
                if (type == typeof(CarView))
                {
                    Debug.Log(name + " : Dead by motorcycle");
                    SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                    _bicycle.Dead(DeadFrom.FRONT);
                }
            }
        }
    }

    private void Dead(DeadFrom deadFrom)
    {
        StartCoroutine(PlayAnimDead(deadFrom));
    }

    /// <summary>
    /// Stops movement and cancels any pending `MoveAgain` so a queued restart cannot move the dying
    /// bicycle, then waits 0.5 s for the flattening to show before giving the object to
    /// `_obstacleGenerator`.
    /// </summary>
    private IEnumerator PlayAnimDead(DeadFrom deadFrom)
    {
        _bicycle.StopMove();
        CancelInvoke("MoveAgain");
        ShowDieAnimation(deadFrom);
        yield return new WaitForSeconds(.5f);
        _obstacleGenerator.DestroyObstacle(this);
    }

    private void ShowDieAnimation(DeadFrom deadFrom)
    {
        // Snapping to the lane first keeps a death during a slide from leaving the bicycle between
        // lanes.
        SetCurrentPosition();
        // `BEHIND` and `FRONT` both squash the height to 0.1; any other value leaves the scale
        // unchanged.
        switch (deadFrom)
        {
            case DeadFrom.BEHIND:
                _animator.transform.localScale = new Vector3(1, 0.1f, 1);
                break;
            case DeadFrom.FRONT:
                _animator.transform.localScale = new Vector3(1, 0.1f, 1);
                break;
        }
    }
}
