/*
 * Moves a car obstacle using events raised by its required `Car` component. In lane 3, `Update`
 * casts ahead and stops for obstacles, which starts a switch to lane 4. In any other lane, a lane
 * decision runs every moving frame, so a car in lane 4 keeps stepping forward until its left side
 * is clear and then returns to lane 3. Lane changes turn the animator first, disable the collider,
 * and slide after a short delay. Movement resumes when the slide completes.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Car))]
public class CarView : BaseMovingObstacle
{
    private bool _needMove;
    [SerializeField]
    private float _speedCar;

    private Car _car;

    private bool _playingChangeLaneAnim;
    private float _cntChangeLaneAnim;
    /// <summary>
    /// Used both as the delay before the slide starts and as the slide's duration.
    /// </summary>
    private readonly float _changeLaneTime;
    private BoxCollider _boxCollider;

    private List<string> _tagCalculateNewLane;
    public Car Car { get => _car; }

    private Animator _animator;

    [Header("Settings Raycast")]
    [SerializeField]
    private float _distanceRaycastFront;
    [SerializeField]
    private float _posZPerRaycastSide;

    /// <summary>
    /// The slide's fixed start point, so the Lerp is linear over the whole duration.
    /// </summary>
    private Vector3 _posStartChangeLane;

    /// <summary>
    /// Unity applies inspector values after construction, so the two serialized settings here only
    /// act as defaults.
    /// </summary>
    public CarView()
    {
        _changeLaneTime = 0.1f;
        _tagCalculateNewLane = new List<string> { "Obstacle" };
        _distanceRaycastFront = 3f;
        _posZPerRaycastSide = 3f;
    }

    private void Awake()
    {
        _boxCollider = GetComponent<BoxCollider>();
        _car = GetComponent<Car>();
        _animator = GetComponent<Animator>();

        _car.WillMove += Move;
        _car.WillStopMove += Stop;
        _car.WillMoveForward += MoveForward;
        _car.WillMoveLeft += MoveLeft;
        _car.WillMoveRight += MoveRight;
        _car.WillCalculateNewLane += CalculateNewLane;
    }

    public void Move()
    {
        _needMove = true;
    }

    public void Stop()
    {
        _needMove = false;
    }

    public override void CallMainFoundObstacle()
    {
        _needMove = false;
        _car.FoundObstacle();
    }

    private void Update()
    {
        if (_needMove)
        {
            RaycastHit hitForward;
            Vector3 forward = transform.TransformDirection(Vector3.forward);
            Debug.DrawRay(transform.position + Vector3.up, forward, Color.blue, .1f);
            // Only lane 3 checks ahead; every other lane goes straight to a lane decision, which
            // in lane 4 tries to merge left.
            if (_car.currentLane == 3)
            {
                if (Physics.Raycast(transform.position + Vector3.up, forward, out hitForward, _distanceRaycastFront))
                {
                    if (hitForward.transform.tag == "ObstacleMoving")
                    {
                        BaseMovingObstacle baseMovingObstacle = hitForward.transform.GetComponent<BaseMovingObstacle>();
                        if (baseMovingObstacle.directionMoving == directionMoving)
                        {
                            CallMainFoundObstacle();
                        }
                        else _car.MoveForward();
                    }
                    else if (hitForward.transform.tag == "Obstacle")
                    {
                        CallMainFoundObstacle();
                    }
                    else _car.MoveForward();
                }
                else _car.MoveForward();
            }
            else
            {
                CallMainFoundObstacle();
            }
        }
        ChangingLaneAnimation();
    }

    public void MoveForward()
    {
        // Moves the car forward and keeps the animator in its straight state.
        gameObject.transform.Translate(Vector3.forward * Time.smoothDeltaTime * _speedCar);
        _animator.SetBool("straight", true);
    }

    private void MoveRight()
    {
        _animator.SetBool("straight", false);
        _animator.SetTrigger("turnright");
        _car.currentLane++;
        // The collider stays off for the whole change and is turned back on when
        // `ChangingLaneAnimation` finishes.
        _boxCollider.enabled = false;
        // Delaying the slide by 0.1 s lets the turn animation start before the car moves sideways.
        Invoke("StartChangeLane", _changeLaneTime);
    }
    private void MoveLeft()
    {
        _animator.SetBool("straight", false);
        _animator.SetTrigger("turnleft");
        _car.currentLane--;
        _boxCollider.enabled = false;
        Invoke("StartChangeLane", _changeLaneTime);
    }

    private void StartChangeLane()
    {
        _posStartChangeLane = transform.position;
        _cntChangeLaneAnim = 0f;
        _playingChangeLaneAnim = true;
    }

    private void MoveAgain()
    {
        _needMove = true;
    }

    private void SetCurrentPosition(float posZChange = 0)
    {
        transform.position = new Vector3(GameManager.Instance.trackList[_car.currentLane].position.x,
                GameManager.Instance.trackList[_car.currentLane].position.y,
                transform.position.z + posZChange);
    }

    private void ChangingLaneAnimation()
    {
        if (_playingChangeLaneAnim)
        {
            _cntChangeLaneAnim += Time.deltaTime;
            // t = elapsed / 0.1 s from a fixed start: at 0.02 s frames, t is 0.2, 0.4 … 1.0,
            // reaching the lane after five frames.
            transform.position = Vector3.Lerp(_posStartChangeLane
                , new Vector3(GameManager.Instance.trackList[_car.currentLane].position.x,
                GameManager.Instance.trackList[_car.currentLane].position.y,
                transform.position.z),
                _cntChangeLaneAnim / _changeLaneTime);
            // The wheels straighten once a quarter of the slide has passed (0.025 s).
            if (_cntChangeLaneAnim / _changeLaneTime >= .25f)
            {
                _animator.SetBool("straight", true);
            }
            if (_cntChangeLaneAnim / _changeLaneTime >= 1f)
            {
                _playingChangeLaneAnim = false;
                SetCurrentPosition();
                _boxCollider.enabled = true;
                // Completing the slide is the only restart point, because `CallMainFoundObstacle`
                // cleared `_needMove` before the change.
                MoveAgain();
            }
        }
    }

    private void CalculateNewLane(int currentLane)
    {
        Vector3 left = transform.TransformDirection(Vector3.left);
        Vector3 right = transform.TransformDirection(Vector3.right);
        Vector3 forward = transform.TransformDirection(Vector3.forward);

        // Five origins along world z, at offsets 0, ±1 and ±2 times `_posZPerRaycastSide` (0, ±3,
        // ±6 with the defaults), cover the car's length.
        Vector3 offsetMid = transform.position + new Vector3(0, 1.5f, _posZPerRaycastSide * 0f);
        Vector3 offsetPositive1 = transform.position + new Vector3(0, 1.5f, _posZPerRaycastSide * 1f);
        Vector3 offsetNegative1 = transform.position + new Vector3(0, 1.5f, _posZPerRaycastSide * -1f);
        Vector3 offsetPositive2 = transform.position + new Vector3(0, 1.5f, _posZPerRaycastSide * 2f);
        Vector3 offsetNegative2 = transform.position + new Vector3(0, 1.5f, _posZPerRaycastSide * -2f);

        float distanceRaycastSide = 4f;
        switch (currentLane)
        {
            case 3:
                _car.MoveRight();
                break;
            // A bus checks all five origins and other cars check the middle three; each ray
            // reaches 4 units to the left.
            case 4:
                if (_car.typeCar == Car.TypeCar.BUS)
                {
                    RaycastHit[] hits1 = Physics.RaycastAll(offsetMid, left, distanceRaycastSide);
                    RaycastHit[] hits2 = Physics.RaycastAll(offsetPositive1, left, distanceRaycastSide);
                    RaycastHit[] hits3 = Physics.RaycastAll(offsetNegative1, left, distanceRaycastSide);
                    RaycastHit[] hits4 = Physics.RaycastAll(offsetPositive2, left, distanceRaycastSide);
                    RaycastHit[] hits5 = Physics.RaycastAll(offsetNegative2, left, distanceRaycastSide);
                    if (!HaveObstacle(hits1) && !HaveObstacle(hits2) && !HaveObstacle(hits3) && !HaveObstacle(hits4) && !HaveObstacle(hits5))
                    {
                    _car.MoveLeft();
                    }
                    else
                    {
                        // If blocked, the car steps forward and `MoveAgain` makes the next
                        // `Update` try again.
                        _car.MoveForward();
                        MoveAgain();
                    }
                }
                else
                {
                    RaycastHit[] hits1 = Physics.RaycastAll(offsetMid, left, distanceRaycastSide);
                    RaycastHit[] hits2 = Physics.RaycastAll(offsetPositive1, left, distanceRaycastSide);
                    RaycastHit[] hits3 = Physics.RaycastAll(offsetNegative1, left, distanceRaycastSide);
                    if (!HaveObstacle(hits1) && !HaveObstacle(hits2) && !HaveObstacle(hits3))
                    {
                        _car.MoveLeft();
                    }
                    else
                    {
                        _car.MoveForward();
                        MoveAgain();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns true on the first hit whose tag is listed; an empty array gives false.
    /// </summary>
    private bool HaveObstacle(RaycastHit[] hitList)
    {
        foreach (RaycastHit hit in hitList)
        {
            if (_tagCalculateNewLane.Contains(hit.transform.tag))
                return true;
        }
        return false;
    }
}
