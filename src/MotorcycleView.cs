/*
 * Drives a motorcycle obstacle that rides along a lane and swerves around blockers, carrying out
 * the commands its Motorcycle component raises through events bound in Awake. Update casts a
 * 2.5-unit ray ahead. A blocker clears _needMove and calls FoundObstacle, which passes the lane to
 * CalculateNewLane. A lane change moves the lane index at once, slides the body over 0.1 seconds,
 * and restarts riding half a second later through MoveAgain. Only a collision with a car kills it:
 * the model is flattened, and the generator receives it after half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MotorcycleView : BaseMovingObstacle {
    /// <summary>
    /// While set, Update scans ahead and rides. Stop and CallMainFoundObstacle clear it; Move and
    /// MoveAgain set it again.
    /// </summary>
    private bool _needMove;
    [SerializeField] private float _speedCar;
    private Motorcycle _motorcycle;
    [SerializeField] private Animator _animator;
    public const string MOVING = "moving";
    public const string TURNLEFT = "turnLeft";
    public const string TURNRIGHT = "turnRight";
    public const string RESET = "reset";
    private bool _playingChangeLaneAnim;
    private float _cntChangeLaneAnim;
    private readonly float _changeLaneTime = 0.1f;
    /// <summary>
    /// Tags that block a side lane in CalculateNewLane. A side ray that hits any other tag counts
    /// as clear.
    /// </summary>
    private List<string> _tagCalculateNewLane = new List<string>() { "Obstacle", "ObstacleTrigger", "BotWall", "Player" };

    public Motorcycle Motorcycle {
        get { return _motorcycle; }
    }

    private void Awake() {
        _motorcycle = GetComponent<Motorcycle>();
        _motorcycle.WillMoveForward += MoveForward;
        _motorcycle.WillCheckMove += Move;
        _motorcycle.WillStopMove += Stop;
        _motorcycle.WillMoveLeft += MoveLeft;
        _motorcycle.WillMoveRight += MoveRight;
        _motorcycle.WillCalculateNewLane += CalculateNewLane;
        _motorcycle.WillDead += Dead;
    }

    /// <summary>
    /// Restores full scale and fires the reset trigger, undoing a flattened death pose before
    /// riding resumes.
    /// </summary>
    public void Move() {
        _needMove = true;
        _animator.transform.localScale = new Vector3(1, 1, 1);
        _animator.SetTrigger(RESET);
    }

    public void Stop() {
        _needMove = false;
    }

    /// <summary>
    /// Stops riding and asks for a lane choice. Other movers also call this on the bike when they
    /// make it dodge.
    /// </summary>
    public override void CallMainFoundObstacle() {
        _needMove = false;
        _motorcycle.FoundObstacle();
    }

    private void Update() {
        // _needMove alone gates the scan. The lane slide below runs every frame regardless.
        if (_needMove) {
            RaycastHit hit;
            Vector3 fwd = transform.TransformDirection(Vector3.forward);
            Debug.DrawRay(transform.position + Vector3.up, fwd, Color.blue, 2.5f);
            if (Physics.Raycast(transform.position + Vector3.up, fwd, out hit, 2.5f)) {
                // Another mover going the same direction makes the bike swerve. One going any
                // other way is ignored and the bike keeps moving, leaving the outcome to trigger
                // contact.
                if (hit.transform.tag == "ObstacleMoving") {
                    BaseMovingObstacle obstacle = hit.transform.GetComponent<BaseMovingObstacle>();
                    if (obstacle.directionMoving == directionMoving) {
                        CallMainFoundObstacle();
                    }
                    else {
                        _motorcycle.MoveForward();
                    }
                }
                else if (hit.transform.tag == "Obstacle" || hit.transform.tag == "ObstacleTrigger") {
                    CallMainFoundObstacle();
                }
                else {
                    _motorcycle.MoveForward();
                }
            }
            else {
                _motorcycle.MoveForward();
            }
        }

        ChangingLaneAnimation();
    }

    public void MoveForward() {
        // smoothDeltaTime times _speedCar gives a speed in units per second along local forward.
        gameObject.transform.Translate(Vector3.forward * Time.smoothDeltaTime * _speedCar);
        _animator.SetBool(MOVING, true);
    }

    /// <summary>
    /// Lane moves change the index immediately, stop the moving animation and fire a turn trigger.
    /// The slide itself runs in ChangingLaneAnimation.
    /// </summary>
    private void MoveRight() {
        _motorcycle.currentLane++;
        _cntChangeLaneAnim = 0;
        _playingChangeLaneAnim = true;
        _animator.SetBool(MOVING, false);
        _animator.SetTrigger(TURNLEFT);
    }

    private void MoveLeft() {
        _motorcycle.currentLane--;
        _cntChangeLaneAnim = 0;
        _playingChangeLaneAnim = true;
        _animator.SetBool(MOVING, false);
        _animator.SetTrigger(TURNRIGHT);
    }

    private void MoveAgain() {
        _needMove = true;
    }

    private void ChangingLaneAnimation() {
        if (!_playingChangeLaneAnim) return;

        // The blend is elapsed time over 0.1 s, reapplied from the current position each frame. At
        // 60 fps it takes about six frames before the factor reaches 1 and the bike snaps onto the
        // lane.
        _cntChangeLaneAnim += Time.deltaTime;
        transform.position = Vector3.Lerp(transform.position,
            new Vector3(GameManager.Instance.trackList[_motorcycle.currentLane].position.x,
                GameManager.Instance.trackList[_motorcycle.currentLane].position.y,
                transform.position.z), _cntChangeLaneAnim / _changeLaneTime);
        if (_cntChangeLaneAnim / _changeLaneTime >= 1) {
            _playingChangeLaneAnim = false;
            SetCurrentPosition();

            // Any pending MoveAgain is replaced, so only one restart half a second out stays
            // queued.
            if (IsInvoking("MoveAgain")) {
                CancelInvoke("MoveAgain");
            }

            Invoke("MoveAgain", 0.5f);
        }
    }

    private void SetCurrentPosition() {
        transform.position = new Vector3(
            GameManager.Instance.trackList[_motorcycle.currentLane].position.x,
            GameManager.Instance.trackList[_motorcycle.currentLane].position.y,
            transform.position.z);
    }

    /// <summary>
    /// One side ray per side, starting 1.5 units up and 1.5 units back in world z and reaching 1.5
    /// units. A side passes when its ray misses or hits a tag outside _tagCalculateNewLane. If no
    /// test passes, MoveAgain in 0.01 s restarts the forward scan.
    /// </summary>
    private void CalculateNewLane(int currentLane) {
        RaycastHit hit;
        Vector3 rightDir = transform.TransformDirection(Vector3.right);
        Vector3 leftDir = transform.TransformDirection(Vector3.left);
        Vector3 forwardDir = transform.TransformDirection(Vector3.forward);
        Vector3 rayOrigin = transform.position + new Vector3(0, 1.5f, -1.5f);

        float dist = 1.5f;

        switch (currentLane) {
            case 0:
                if (!Physics.Raycast(rayOrigin, leftDir, out hit, dist) || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                    _motorcycle.MoveRight();
                }
                else {
                    Debug.Log("Can't move right : " + hit.transform.gameObject.name);
                    Invoke("MoveAgain", 0.01f);
                }

                break;
            case 1:
                // In the middle lane a coin flip picks which test runs first.
                if (Random.value >= 0.5f) {
                    //Right Right!!!
                    if (!Physics.Raycast(rayOrigin, leftDir, out hit, dist) || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                        _motorcycle.MoveRight();
                    }
                    else if (!Physics.Raycast(rayOrigin, rightDir, out hit, dist) || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                        _motorcycle.MoveLeft();
                    }
                    else {
                        Invoke("MoveAgain", 0.01f);
                    }
                }
                else {
                    //Left Left!!!
                    if (!Physics.Raycast(rayOrigin, rightDir, out hit, dist) || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                        _motorcycle.MoveLeft();
                    }
                    else if (!Physics.Raycast(rayOrigin, leftDir, out hit, dist) || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                        _motorcycle.MoveRight();
                    }
                    else {
                        Invoke("MoveAgain", 0.01f);
                    }
                }

                break;
            case 2:
                if (!Physics.Raycast(rayOrigin, rightDir, out hit, dist) || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                    _motorcycle.MoveLeft();
                }
                else if (!Physics.Raycast(rayOrigin, leftDir, out hit, dist) || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                    _motorcycle.MoveRight();
                }
                else {
                    Invoke("MoveAgain", 0.01f);
                }

                break;
            case 3:
                // Lane 3 adds a forward ray from the x of track 2, 1 unit above the bike, and both
                // rays reach 2 units. && stops at the first hit, so the tag test reads that ray.
                // If the test fails, the bike steps forward once and retries in 0.01 s.
                Vector3 center = new Vector3(GameManager.Instance.trackList[2].position.x,
                    transform.position.y + 1, transform.position.z);

                if (!Physics.Raycast(rayOrigin, rightDir, out hit, dist + 0.5f)
                    && !Physics.Raycast(center, forwardDir, out hit, dist + 0.5f) 
                    || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                    _motorcycle.MoveLeft();
                }
                else {
                    _motorcycle.MoveForward();
                    Invoke("MoveAgain", 0.01f);
                }

                break;
        }
    }

    /// <summary>
    /// Ignored when the bike is dead or mid-slide. Only an exact CarView type kills, and it always
    /// counts as a front hit.
    /// </summary>
    protected override void OnTriggerEnter(Collider other) {
        base.OnTriggerEnter(other);

        if (!_motorcycle.IsAlive) return;

        if (other.gameObject.tag == "ObstacleMoving") {
            if (_playingChangeLaneAnim) return;

            BaseMovingObstacle obstacle = other.gameObject.GetComponent<BaseMovingObstacle>();
            if (obstacle != null) {
                System.Type type = obstacle.GetType();
                Debug.Log(type);

                if (type == typeof(CarView)) {
                    Debug.Log(name + " : Dead by motorcycle");
                    SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                    _motorcycle.Dead(DeadFrom.FRONT);
                }
            }
        }
    }

    private void Dead(DeadFrom deadFrom) {
        StartCoroutine(PlayAnimDead(deadFrom));
    }

    /// <summary>
    /// Stops the bike and cancels any queued MoveAgain so riding cannot restart during the
    /// half-second wait. It then flattens the model and hands the bike to the obstacle generator.
    /// </summary>
    private IEnumerator PlayAnimDead(DeadFrom deadFrom) {
        _motorcycle.StopMove();
        CancelInvoke("MoveAgain");
        ShowDieAnimation(deadFrom);
        yield return new WaitForSeconds(0.5f);
        _obstacleGenerator.DestroyObstacle(this);
    }

    /// <summary>
    /// Both hit sides get the same flattening to a tenth of the height, and Move restores the
    /// scale.
    /// </summary>
    private void ShowDieAnimation(DeadFrom deadFrom) {
        SetCurrentPosition();
        switch (deadFrom) {
            case DeadFrom.BEHIND:
                _animator.transform.localScale = new Vector3(1, 0.1f, 1);
                break;
            case DeadFrom.FRONT:
                _animator.transform.localScale = new Vector3(1, 0.1f, 1);
                break;
        }
    }
}
