/*
 * Drives a crossing pedestrian obstacle. Awake hooks this component's handlers to the events of
 * the HumanCross on the same object, so events raised there run movement, lane changes, stun and
 * death here. Each frame while moving, Update casts a short ray ahead, then steps forward, stands,
 * or clears _needMove and asks for a new lane. CalculateNewLane probes the neighbouring lanes with
 * side rays and picks one. ChangingLaneAnimation then slides the body over, and MoveAgain restarts
 * the forward scan half a second later. Trigger contacts with moving obstacles or the player start
 * stun or death coroutines, and death hands the object back to the obstacle generator after 20
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HumanCrossView : BaseMovingObstacle
{
    /// <summary>
    /// Gates the forward ray check in Update. It is cleared while a new lane is being chosen and
    /// set again by MoveAgain or Move.
    /// </summary>
    private bool _needMove;
    /// <summary>
    /// Gates all of Update, including the lane slide. In this class only Move sets it and only Stop
    /// clears it.
    /// </summary>
    private bool _canMove;
    [SerializeField] private float _speedMove;
    /// <summary>
    /// Seconds spent sitting in Stunned before getting up, counted down only while alive.
    /// </summary>
    [SerializeField] private float _secStun = 2f;
    private HumanCross _humanCross;
    public HumanCross HumanCross
    {
        get { return _humanCross; }
    }
    [SerializeField] private Animator _animator;
    /// <summary>
    /// Alternative character models; RandomModelCharacter activates one and makes it _animator. The
    /// list needs at least one entry, or the index lookup throws.
    /// </summary>
    [SerializeField] private List<Animator> _animatorModelList;

    #region ANIMATION_NAME
    private const string WALKING = "walking";
    private const string JUMPL = "jumpL";
    private const string JUMPR = "jumpR";
    private const string FALLSIT = "fallSit";
    private const string FALLBACK = "fallBack";
    private const string FALLFRONT = "fallFront";
    private const string STUMBLE = "stumble";
    private const string STRANGEWALK = "strangeWalk";
    private const string IDLE = "idle";
    #endregion
    private bool _playingChangeLaneAnim;
    private float _cntChangeLaneAnim;
    /// <summary>
    /// Duration in seconds of the sideways slide in ChangingLaneAnimation.
    /// </summary>
    private readonly float _changeLaneTime = 0.1f;
    /// <summary>
    /// Tags that block a lane in CalculateNewLane; a side ray that hits anything else leaves that
    /// side open.
    /// </summary>
    private List<string> _tagCalculateNewLane = new List<string>()
    {
        "Obstacle",
        "ObstacleTrigger",
        "BotWall",
        "Player"
    };

    [Header("Settings Instant Move")]
    [SerializeField] private float _minSecInstantMove = 2f;
    [SerializeField] private float _maxSecInstantMove = 5f;

    /// <summary>
    /// True during the 20 seconds PlayAnimDead waits, so CheckCountingDestroyFromDead knows
    /// _deadCoroutine is still running.
    /// </summary>
    private bool _countingDestroyFromDead;
    private DeadFrom _lastDeadFrom;
    private Coroutine _deadCoroutine;
    private Coroutine _loopConfuseCoroutine;

    private Material _material;
    private Shader _standardShader, _unlitShader;

    private void Awake()
    {
        _humanCross = GetComponent<HumanCross>();
        _humanCross.WillMoveForward += MoveForward;
        _humanCross.WillCheckMove += Move;
        _humanCross.WillStopMove += Stop;
        _humanCross.WillMoveLeft += MoveLeft;
        _humanCross.WillMoveRight += MoveRight;
        _humanCross.WillCalculateNewLane += CalculateNewLane;
        _humanCross.WillStun += Stun;
        _humanCross.WillDead += Dead;
        _humanCross.WillStand += Stand;
        _humanCross.OnRandomModel += RandomModelCharacter;

        var childrenSkinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        // Renderer.material gives this renderer its own material instance, so the shader swaps in
        // Move and ShowDieAnimation affect only this walker.
        _material = childrenSkinnedMeshRenderer.material;
        _standardShader = Shader.Find("Standard");
        _unlitShader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
    }

    public void RandomModelCharacter()
    {
        // The int overload of Random.Range excludes the maximum, so a list of 3 yields 0, 1 or 2;
        // picking the model already active changes nothing.
        var randomIndex = Random.Range(0, _animatorModelList.Count);
        if (_animatorModelList[randomIndex] != _animator)
        {
            _animator.gameObject.SetActive(false);
            _animator = _animatorModelList[randomIndex];
            _animatorModelList[randomIndex].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Restores what stun and death change: normal scale and shader after ShowDieAnimation, damage
    /// of type STUN, and the ObstacleMoving tag that other walkers' rays look for. It also restarts
    /// the forward scan and, with instantMove, the random lane-change loop.
    /// </summary>
    public void Move()
    {
        _canMove = true;
        _needMove = true;
        _animator.transform.localScale = new Vector3(1f, 1f, 1f);
        _animator.SetTrigger("reset");
        _material.shader = _standardShader;
        damageData.enable = true;
        damageData.type = DamageData.Type.STUN;
        gameObject.tag = "ObstacleMoving";
        if (_humanCross.instantMove)
        {
            _loopConfuseCoroutine = StartCoroutine(StartLoopConfuse());
        }
    }

    /// <summary>
    /// While instantMove holds, forces a lane change every 2 to 5 seconds by default, as if an
    /// obstacle had been found, even on a clear road. Stop ends it; Move starts it again.
    /// </summary>
    private IEnumerator StartLoopConfuse()
    {
        while (_humanCross.instantMove)
        {
            var secRandom = Random.Range(_minSecInstantMove, _maxSecInstantMove);
            yield return new WaitForSeconds(secRandom);
            // Pauses the forward scan the same way CallMainFoundObstacle does, so Update does not
            // act while the lane is recalculated.
            _needMove = false;
            _humanCross.FoundObstacle();
        }
        yield return null;
    }

    /// <summary>
    /// Freezes Update entirely, including any lane slide in progress, and ends the instantMove
    /// loop; Move has to run again to resume.
    /// </summary>
    public void Stop()
    {
        _needMove = false;
        _canMove = false;
        if (_loopConfuseCoroutine != null)
        {
            StopCoroutine(_loopConfuseCoroutine);
        }
    }

    /// <summary>
    /// Stops the running PlayAnimDead countdown, so it does not hand the walker back a second time.
    /// </summary>
    public void CheckCountingDestroyFromDead()
    {
        if (_countingDestroyFromDead)
        {
            StopCoroutine(_deadCoroutine);
        }
    }

    public override void CallMainFoundObstacle()
    {
        // Clearing _needMove first keeps the forward scan off until the lane change finishes and
        // MoveAgain runs.
        _needMove = false;
        _humanCross.FoundObstacle();
    }

    private void Update()
    {
        if (_canMove)
        {
            if (_needMove)
            {
                RaycastHit hit;
                Vector3 fwd = transform.TransformDirection(Vector3.forward);
                Debug.DrawRay(transform.position + Vector3.up, fwd, Color.blue, 1.5f);
                // The ray starts one unit above the pivot and reaches 1.5 units along the walker's
                // own forward axis.
                if (Physics.Raycast(transform.position + Vector3.up, fwd, out hit, 1.5f))
                {
                    // A moving obstacle heading the same way blocks the path, so a new lane is
                    // requested. One heading another way is walked into, and OnTriggerEnter
                    // decides the outcome.
                    if (hit.transform.tag == "ObstacleMoving")
                    {
                        var obstacle = hit.transform.GetComponent<BaseMovingObstacle>();
                        if (obstacle.directionMoving == directionMoving)
                        {
                            CallMainFoundObstacle();
                        }
                        else
                        {
                            _humanCross.MoveForward();
                        }
                    }
                    else if (hit.transform.tag == "Obstacle" || hit.transform.tag == "ObstacleTrigger")
                    {
                        _needMove = false;
                        _humanCross.FoundObstacle();
                    }
                    else if (hit.transform.tag == "Player")
                    {
                        // A player ahead makes the walker stand rather than change lane, and no
                        // forward step is taken this frame.
                        _humanCross.Stand();
                    }
                    else
                    {
                        _humanCross.MoveForward();
                    }
                }
                else
                {
                    _humanCross.MoveForward();
                }
            }
            // Runs even while _needMove is false, which is exactly when a lane slide is in
            // progress.
            ChangingLaneAnimation();
        }
    }

    public void Stand()
    {
        _animator.SetBool(WALKING, false);
    }

    public void MoveForward()
    {
        _animator.SetBool(WALKING, true);
        // Translate works in local space by default, so the step follows the walker's facing; e.g.
        // a speed of 2 at a smoothDeltaTime of 0.016 moves about 0.032 units this frame.
        gameObject.transform.Translate(Vector3.forward * Time.smoothDeltaTime * _speedMove);
    }

    private void MoveRight()
    {
        // MoveRight raises currentLane by one and MoveLeft lowers it, with no bounds check here.
        // The lane cases in CalculateNewLane only step lane 0 up and lane 3 down, which keeps the
        // index within 0 to 3.
        _humanCross.currentLane++;
        damageData.enable = false;
        _cntChangeLaneAnim = 0f;
        _playingChangeLaneAnim = true;
    }

    private void MoveLeft()
    {
        _humanCross.currentLane--;
        damageData.enable = false;
        _cntChangeLaneAnim = 0f;
        _playingChangeLaneAnim = true;
    }

    private void MoveAgain()
    {
        _needMove = true;
    }

    private void SetCurrentPosition(float posZChange = 0f)
    {
        // Snaps x and y to the current lane's track point, keeping z and adding posZChange along
        // world Z.
        transform.position = new Vector3(GameManager.Instance.trackList[_humanCross.currentLane].position.x,
            GameManager.Instance.trackList[_humanCross.currentLane].position.y,
            transform.position.z + posZChange);
    }

    private void ChangingLaneAnimation()
    {
        if (_playingChangeLaneAnim)
        {
            _cntChangeLaneAnim += Time.deltaTime;
            // Lerps from the current position with t = elapsed / 0.1, so each frame closes a
            // growing share of what remains. At about 60 fps t runs 0.17, 0.33, 0.5 and reaches 1
            // on the sixth frame, when the position is snapped exactly.
            transform.position = Vector3.Lerp(transform.position, new Vector3(GameManager.Instance.trackList[_humanCross.currentLane].position.x,
            GameManager.Instance.trackList[_humanCross.currentLane].position.y,
            transform.position.z), _cntChangeLaneAnim / _changeLaneTime);
            if (_cntChangeLaneAnim / _changeLaneTime >= 1)
            {
                _playingChangeLaneAnim = false;
                SetCurrentPosition();
                _animator.SetBool(WALKING, false);
                damageData.enable = true;
                // Cancelling first leaves a single pending MoveAgain, so a 0.01 s retry still
                // queued cannot restart scanning before the 0.5 s pause.
                if (IsInvoking("MoveAgain"))
                {
                    CancelInvoke("MoveAgain");
                }
                Invoke("MoveAgain", 0.5f);
            }
        }
    }

    /// <summary>
    /// Each side gets two rays from 1.5 units up, offset +0.25 and -0.25 along world Z. A side
    /// counts as open when both rays miss, or when the ray that hit found a tag outside
    /// _tagCalculateNewLane. Because &amp;&amp; stops at the first hit, hit is read only after a
    /// ray actually hit, and it holds that ray's result. If no side is open, MoveAgain runs after
    /// 0.01 s, so Update rescans and asks again.
    /// </summary>
    private void CalculateNewLane(int currentLane)
    {
        RaycastHit hit;
        Vector3 right = transform.TransformDirection(Vector3.right);
        Vector3 left = transform.TransformDirection(Vector3.left);
        Vector3 forward = transform.TransformDirection(Vector3.forward);

        Vector3 rayCastTopPosition = transform.position + new Vector3(0f, 1.5f, 0.25f);
        Vector3 rayCastBotPosition = transform.position + new Vector3(0f, 1.5f, -0.25f);
        var lengthRay = 1.5f;

        #region CHECK_CONDITION
        // Lane 0 can only move to 1 through MoveRight, and lane 3 only to 2 through MoveLeft. Lane
        // 1 picks its first try at random, and lane 2 tries MoveLeft first; both fall back to the
        // other side.
        switch (currentLane)
        {
            case 0:
                if (!Physics.Raycast(rayCastTopPosition, left, out hit, lengthRay) &&
                    !Physics.Raycast(rayCastBotPosition, left, out hit, lengthRay) || !_tagCalculateNewLane.Contains(hit.transform.tag))
                {
                    _humanCross.MoveRight();
                }
                else
                {
                    Debug.Log("Can't move right : " + hit.transform.gameObject.name);
                    Invoke("MoveAgain", 0.01f);
                }
                break;
            case 1:
                // Random.value lies in 0 to 1, so each order is taken about half the time.
                if (Random.value >= 0.5f)
                {
                    if ((!Physics.Raycast(rayCastTopPosition, left, out hit, lengthRay) && !Physics.Raycast(rayCastBotPosition, left, out hit, lengthRay)) || !_tagCalculateNewLane.Contains(hit.transform.tag))
                    {
                        _humanCross.MoveRight();
                    }
                    else if ((!Physics.Raycast(rayCastTopPosition, right, out hit, lengthRay) && !Physics.Raycast(rayCastBotPosition, right, out hit, lengthRay)) || !_tagCalculateNewLane.Contains(hit.transform.tag))
                    {
                        _humanCross.MoveLeft();
                    }
                    else
                    {
                        Invoke("MoveAgain", 0.01f);
                    }
                }
                else
                {
                    if ((!Physics.Raycast(rayCastTopPosition, right, out hit, lengthRay) && !Physics.Raycast(rayCastBotPosition, right, out hit, lengthRay)) || !_tagCalculateNewLane.Contains(hit.transform.tag))
                    {
                        _humanCross.MoveLeft();
                    }
                    else if ((!Physics.Raycast(rayCastTopPosition, left, out hit, lengthRay) && !Physics.Raycast(rayCastBotPosition, left, out hit, lengthRay)) || !_tagCalculateNewLane.Contains(hit.transform.tag))
                    {
                        _humanCross.MoveRight();
                    }
                    else
                    {
                        Invoke("MoveAgain", 0.01f);
                    }
                }
                break;
            case 2:
                if ((!Physics.Raycast(rayCastTopPosition, right, out hit, lengthRay) && !Physics.Raycast(rayCastBotPosition, right, out hit, lengthRay)) || !_tagCalculateNewLane.Contains(hit.transform.tag))
                {
                    _humanCross.MoveLeft();
                }
                else if ((!Physics.Raycast(rayCastTopPosition, left, out hit, lengthRay) && !Physics.Raycast(rayCastBotPosition, left, out hit, lengthRay)) || !_tagCalculateNewLane.Contains(hit.transform.tag))
                {
                    _humanCross.MoveRight();
                }
                else
                {
                    Invoke("MoveAgain", 0.01f);
                }
                break;
            case 3:
                // Lane 3 also casts forward from lane 2's x position, one unit above the walker,
                // to check the target lane ahead. All three rays here reach 2 units instead of
                // 1.5.
                var laneTwoPoint = new Vector3(GameManager.Instance.trackList[2].position.x, transform.position.y + 1f, transform.position.z);
                if ((!Physics.Raycast(rayCastTopPosition, right, out hit, lengthRay + 0.5f) && !Physics.Raycast(rayCastBotPosition, right, out hit, lengthRay + 0.5f) && !Physics.Raycast(laneTwoPoint, forward, out hit, lengthRay + 0.5f)) || !_tagCalculateNewLane.Contains(hit.transform.tag))
                {
                    _humanCross.MoveLeft();
                }
                else
                {
                    // When blocked, the walker takes one forward step instead of waiting in place,
                    // then rescans after 0.01 s.
                    _humanCross.MoveForward();
                    Invoke("MoveAgain", 0.01f);
                }
                break;
        }
        #endregion
    }

    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        #region INDICATIONS_COUNTING_DESTROY
        // Runs before the obstacle checks, so a pending 20 s countdown is stopped on this contact
        // whatever else follows.
        if (other.tag == _tag)
        {
            CheckCountingDestroyFromDead();
        }
        #endregion

        // Contacts are ignored mid-slide. Types are compared exactly, so a subclass of these views
        // matches no branch. Bicycles and motorcycles count as hits from behind and cars as hits
        // from the front, which picks the fall animation.
        if (_humanCross.IsAlive && other.gameObject.tag == "ObstacleMoving" && !_playingChangeLaneAnim)
        {
            var obstacle = other.gameObject.GetComponent<BaseMovingObstacle>();
            if (obstacle != null)
            {
                System.Type type = obstacle.GetType();
                Debug.Log(type);
                if (type == typeof(MotorcycleView))
                {
                    Debug.Log(name + " : Dead by motorcycle");
                    SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                    _humanCross.Dead(DeadFrom.BEHIND);
                }
                else if (type == typeof(BicycleView))
                {
                    Debug.Log(name + " : Dead by bicycle");
                    SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                    _humanCross.Dead(DeadFrom.BEHIND);
                }
                else if (type == typeof(HumanMoveSameDirectionView))
                {
                    Debug.Log(name + " : Stunned by human move same direction player");
                    _humanCross.Stun();
                }
                else if (type == typeof(CarView))
                {
                    Debug.Log(name + " : Dead by car");
                    SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                    _humanCross.Dead(DeadFrom.FRONT);
                }
            }
        }
        else if (other.gameObject.tag == "Player")
        {
            // Reached whenever the first test fails, so a Player contact stuns the walker also
            // while sliding or not alive.
            _humanCross.Stun();
        }
    }

    private void Stun()
    {
        StartCoroutine(Stunned());
    }

    /// <summary>
    /// Moves the walker 1 unit forward along world Z in its lane. The tag and damage change wait
    /// until frame end; while stunned, the tag Obstacle makes other walkers' forward rays steer
    /// around it. The countdown loops on deltaTime instead of WaitForSeconds, so a death ends it at
    /// once; at 60 fps a 2 s stun lasts about 120 frames. The tag returns to ObstacleMoving even
    /// after a death.
    /// </summary>
    private IEnumerator Stunned()
    {
        _humanCross.StopMove();
        SetCurrentPosition(1f);
        _animator.SetBool(FALLSIT, true);
        yield return new WaitForEndOfFrame();
        gameObject.tag = "Obstacle";
        damageData.type = DamageData.Type.STOP;
        var sec = _secStun;
        while (sec > 0f && _humanCross.IsAlive)
        {
            sec -= Time.deltaTime;
            yield return null;
        }
        _animator.SetBool(FALLSIT, false);
        if (_humanCross.IsAlive)
        {
            _humanCross.Stand();
            yield return new WaitForSeconds(0.2f);
            damageData.type = DamageData.Type.STUN;
            _humanCross.Move();
        }
        gameObject.tag = "ObstacleMoving";
    }

    private void Dead(DeadFrom deadFrom)
    {
        // The handle is kept so CheckCountingDestroyFromDead can stop this countdown.
        _deadCoroutine = StartCoroutine(PlayAnimDead(deadFrom));
    }

    /// <summary>
    /// Stops movement, shows the death pose and turns off damage, then waits 20 s before
    /// DestroyObstacle. If the coroutine is stopped early, DestroyObstacle is not reached here and
    /// _countingDestroyFromDead stays true.
    /// </summary>
    private IEnumerator PlayAnimDead(DeadFrom deadFrom)
    {
        _humanCross.StopMove();
        ShowDieAnimation(deadFrom);
        damageData.enable = false;

        #region INDICATIONS_COUNTING_DESTROY
        _lastDeadFrom = deadFrom;
        _countingDestroyFromDead = true;
        yield return new WaitForSeconds(20f);
        _countingDestroyFromDead = false;
        #endregion

        _obstacleGenerator.DestroyObstacle(this);
    }

    /// <summary>
    /// A DeadFrom other than BEHIND or FRONT fires no trigger but still gets the unlit shader and
    /// the flattened scale of 1, 0.1, 1.2, which Move reverts.
    /// </summary>
    private void ShowDieAnimation(DeadFrom deadFrom)
    {
        SetCurrentPosition();
        switch (deadFrom)
        {
            case DeadFrom.BEHIND:
                //Dead By Motorcycle
                _animator.SetTrigger(FALLFRONT);
                break;
            case DeadFrom.FRONT:
                //Dead By Car
                _animator.SetTrigger(FALLBACK);
                break;
        }
        _material.shader = _unlitShader;
        _animator.transform.localScale = new Vector3(1, 0.1f, 1.2f);
    }
}
