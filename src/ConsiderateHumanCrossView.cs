/*
 * Drives a pedestrian that walks forward across lanes, reacting to events raised by the
 * ConsiderateHumanCross component on the same object. Each frame while moving is allowed, Update
 * casts a long ray ahead to spot the player and a short one to choose between walking on,
 * standing, or asking for a new lane. A lane request comes back into CalculateNewLane, which tests
 * each side with raycasts and steps the lane index; ChangingLaneAnimation then slides the body
 * over before walking resumes after a delay. Trigger hits start stun or death coroutines that swap
 * tags, damage type, shader and animator state. A death hands the object to the obstacle generator
 * after 20 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConsiderateHumanCrossView : BaseMovingObstacle
{
    /// <summary>
    /// Cleared while a new lane is being chosen or reached; only when set does Update walk forward
    /// and scan ahead.
    /// </summary>
    private bool _needMove;
    /// <summary>
    /// Master gate for Update: only Move sets it and Stop clears it, so a stunned or dead human
    /// does nothing per frame.
    /// </summary>
    private bool _canMove;
    [SerializeField] private float _speedMove;
    /// <summary>
    /// Seconds Stunned keeps the human sitting before it may stand and walk again; a death ends the
    /// wait early.
    /// </summary>
    [SerializeField] private float _secStun = 2.0f;
    private ConsiderateHumanCross _considerateHumanCross;

    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private List<Animator> _animModelList;

    private const string WALKING = "walking";
    private const string JUMPL = "jumpL";
    private const string JUMPR = "jumpR";
    private const string FALLSIT = "fallSit";
    private const string FALLBACK = "fallBack";
    private const string FALLFRONT = "fallFront";
    private const string STUMBLE = "stumble";
    private const string STRANGEWALK = "strangeWalk";
    private const string IDLE = "idle";

    private bool _playingChangeLaneAnim = false;
    /// <summary>
    /// Seconds since a lane step began; divided by _changeLaneTime it gives the Lerp factor, which
    /// reaches 1 after 0.1 s.
    /// </summary>
    private float _cntChangeLaneAnim = 0;
    private readonly float _changeLaneTime = 0.1f;

    /// <summary>
    /// Tags that block a sideways step; a side ray that hits anything with another tag still counts
    /// as a clear side.
    /// </summary>
    List<string> _tagCalculateNewLane = new List<string>() 
    { 
        "Obstacle", 
        "ObstacleTrigger", 
        "BotWall", 
        "Player" 
    };

    [Header("Settings Instant Move")]
    [SerializeField] private float _minSecInstantMove = 2.0f;
    [SerializeField] private float _maxSecInstantMove = 5.0f;
    /// <summary>
    /// Cached from the first player hit in FoundPlayer; Update reads its track index only while
    /// imitating, which begins after such a hit.
    /// </summary>
    private PlayerView _playerView;
    /// <summary>
    /// While set, Update steers toward the player's track; the component's imitate events set and
    /// clear it.
    /// </summary>
    private bool _needImitatePlayer;
    /// <summary>
    /// Cleared for one second after TimeoutImitatePlayer, during which a player ahead is handled
    /// like an obstacle.
    /// </summary>
    private bool _canImitatePlayer;

    [Header("Settings Found Player")]
    [SerializeField] private float _rangeOfFoundPlayer = 8.0f;
    /// <summary>
    /// Seconds the human stands facing the player before it gives up imitating.
    /// </summary>
    private float _timeStayForCancelImitatePlayer = 1.0f;

    /// <summary>
    /// Instance material whose shader is Standard while walking and the unlit shader once dead.
    /// </summary>
    private Material _material;
    private Shader _standardShader;
    private Shader _unlitShader;

    /// <summary>
    /// True while the death coroutine waits to remove the object, which lets
    /// CheckCountingDestroyFromDead stop it.
    /// </summary>
    private bool _countingDestroyFromDead;
    private DeadFrom _lastDeadFrom;
    private Coroutine _deadCoroutine;

    public ConsiderateHumanCross ConsiderateHumanCross { get => _considerateHumanCross; }

    /// <summary>
    /// Subscribes each handler to the sibling component's events, so calls on that component are
    /// what drive this view; the component must sit on the same GameObject.
    /// </summary>
    private void Awake()
    {
        _considerateHumanCross = GetComponent<ConsiderateHumanCross>();
        _considerateHumanCross.WillMoveForward += MoveForward;
        _considerateHumanCross.WillCheckMove += Move;
        _considerateHumanCross.WillStopMove += Stop;
        _considerateHumanCross.WillMoveLeft += MoveLeft;
        _considerateHumanCross.WillMoveRight += MoveRight;
        _considerateHumanCross.WillCalculateNewLane += CalculateNewLane;
        _considerateHumanCross.WillStun += Stun;
        _considerateHumanCross.WillDead += Dead;
        _considerateHumanCross.WillStand += Stand;
        _considerateHumanCross.WillImitatePlayer += ImitatePlayer;
        _considerateHumanCross.OnRandomModel += RandomModelCharacter;
        _considerateHumanCross.WillCancelImitatePlayer += CancelImitatePlayer;

        // Renderer.material gives a per-renderer instance, so later shader swaps affect only this
        // human.
        SkinnedMeshRenderer skinned = GetComponentInChildren<SkinnedMeshRenderer>();
        _material = skinned.material;
        _standardShader = Shader.Find("Standard");
        _unlitShader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
    }

    /// <summary>
    /// Handlers for the component's imitate events; they only set the flag that Update reads.
    /// </summary>
    private void CancelImitatePlayer()
    {
        _needImitatePlayer = false;
    }

    private void ImitatePlayer()
    {
        _needImitatePlayer = true;
    }

    public void RandomModelCharacter()
    {
        // The int overload of Random.Range excludes the upper bound, so any index can be picked;
        // the list must not be empty. When the pick is already the active model, nothing changes.
        int indexModel = Random.Range(0, _animModelList.Count);
        if (_animModelList[indexModel] != _animator)
        {
            _animator.gameObject.SetActive(false);
            _animator = _animModelList[indexModel];
            _animModelList[indexModel].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Besides opening both gates, it undoes the death look (reset trigger, full scale, Standard
    /// shader) and re-arms stun damage and the moving tag, so a recovered human starts walking in
    /// its normal state.
    /// </summary>
    public void Move()
    {
        _canMove = true;
        _needMove = true;
        _animator.SetTrigger("reset");
        _animator.transform.localScale = new Vector3(1, 1, 1);
        _material.shader = _standardShader;
        damageData.enable = true;
        damageData.type = DamageData.Type.STUN;
        gameObject.tag = "ObstacleMoving";// Change to this tag for player scan obstacle
        _canImitatePlayer = true;
    }

    /// <summary>
    /// Clears both gates, so Update stops entirely until Move runs again.
    /// </summary>
    public void Stop()
    {
        _needMove = false;
        _canMove = false;
    }

    /// <summary>
    /// Stops the pending removal after death while one is counting; runs when a trigger tagged with
    /// the base class's _tag enters.
    /// </summary>
    public void CheckCountingDestroyFromDead()
    {
        if (_countingDestroyFromDead && _deadCoroutine != null)
        {
            StopCoroutine(_deadCoroutine);
        }
    }

    private void Update()
    {
        if (_canMove)
        {
            if (_needMove)
            {
                // Both rays start one unit above the pivot along the human's facing; the long one
                // gathers every hit within _rangeOfFoundPlayer.
                Vector3 fwd = transform.TransformDirection(Vector3.forward);
                RaycastHit[] hits = Physics.RaycastAll(transform.position + Vector3.up, fwd, _rangeOfFoundPlayer);

                // Imitation starts only when the cooldown is not running and the component has not
                // already marked the player found.
                if (_canImitatePlayer && !_considerateHumanCross.foundPlayer && FoundPlayer(hits))
                {
                    Debug.Log("Found Player");
                    _considerateHumanCross.ImitatePlayer();
                }

                // The 1.75-unit ray picks this frame's action from the nearest thing ahead; with
                // nothing ahead the human keeps walking.
                if (Physics.Raycast(transform.position + Vector3.up, fwd, out RaycastHit hit, 1.75f))
                {
                    if (hit.transform.tag == "ObstacleMoving")
                    {
                        // Set foundObstacle Recursive
                        BaseMovingObstacle baseMove = hit.transform.GetComponent<BaseMovingObstacle>();
                        // A mover going the same direction blocks the path, so a new lane is
                        // sought; any other direction lets the human keep walking.
                        if (baseMove.directionMoving == directionMoving) CallMainFoundObstacle();
                        else _considerateHumanCross.MoveForward();
                    }
                    else if (hit.transform.tag == "Obstacle" || hit.transform.tag == "ObstacleTrigger" || (!_canImitatePlayer && hit.transform.tag == "Player"))
                    {
                        // Look for a new way and found player
                        CallMainFoundObstacle();
                    }
                    else if (hit.transform.tag == "Player")
                    {
                        // Player ahead while imitation is allowed: stand and start one timeout;
                        // later frames do not restart it because of the IsInvoking check.
                        _considerateHumanCross.Stand();
                        if (!IsInvoking("TimeoutImitatePlayer")) Invoke("TimeoutImitatePlayer", _timeStayForCancelImitatePlayer);
                    }
                    else
                    {
                        _considerateHumanCross.MoveForward();
                    }
                }
                else _considerateHumanCross.MoveForward();
            }

            // Steps only while imitating and the lanes differ, so reaching the player's track ends
            // the stepping.
            if (_needImitatePlayer && _playerView.CurrentTrackIndex != _considerateHumanCross.currentLane)
            {
                CheckMoveImitatePlayer();
            }

            // Runs while _needMove is false too, so a lane slide finishes while forward walking is
            // paused.
            ChangingLaneAnimation();
        }
    }

    public override void CallMainFoundObstacle()
    {
        // Clearing _needMove first stops Update from walking or rescanning until the lane step
        // ends and MoveAgain runs.
        _needMove = false;
        _considerateHumanCross.CancelImitatePlayer();
        _considerateHumanCross.FoundObstacle(); // Recursive call for move when can't forward
    }

    /// <summary>
    /// After a second facing the player, imitation is cancelled and disabled, then re-enabled one
    /// second later; meanwhile a player ahead takes the obstacle branch in Update.
    /// </summary>
    private void TimeoutImitatePlayer()
    {
        _canImitatePlayer = false;
        _considerateHumanCross.CancelImitatePlayer();
        Debug.Log("Time out Imitate Player");
        if (!IsInvoking("SetCanImitatePlayerAgain")) Invoke("SetCanImitatePlayerAgain", 1.0f);
    }

    private void SetCanImitatePlayerAgain()
    {
        _canImitatePlayer = true;
        Debug.Log("Can imitate palyer again");
    }

    /// <summary>
    /// A player track index above the current lane calls for a step to a higher index; a blocked
    /// side cancels imitation rather than waiting.
    /// </summary>
    private void CheckMoveImitatePlayer()
    {
        if (_playerView.CurrentTrackIndex > _considerateHumanCross.currentLane) // Player is right side
        {
            if (CheckCanImitatePlayer(Side.RIGHT)) _considerateHumanCross.MoveRight();
            else _considerateHumanCross.CancelImitatePlayer();
        }
        else if (CheckCanImitatePlayer(Side.LEFT)) _considerateHumanCross.MoveLeft();
        else _considerateHumanCross.CancelImitatePlayer();

        // Restarts a running timeout so the one-second stand count begins again after each lane
        // step.
        if (IsInvoking("TimeoutImitatePlayer"))
        {
            CancelInvoke("TimeoutImitatePlayer");
            Invoke("TimeoutImitatePlayer", _timeStayForCancelImitatePlayer); // Reset invoke method
        }
    }

    /// <summary>
    /// Casts two rays from 1.5 units up, offset 0.25 forward and back in world z. LEFT, the lower
    /// lane, is tested along the transform's right and RIGHT along its left, as in
    /// CalculateNewLane. Returns true when both rays miss or the first ray that hit found a tag
    /// outside _tagCalculateNewLane.
    /// </summary>
    private bool CheckCanImitatePlayer(Side side)
    {
        Vector3 rightwardsTop = transform.TransformDirection(Vector3.right);
        Vector3 leftwardsTop = transform.TransformDirection(Vector3.left);
        Vector3 forwards = transform.TransformDirection(Vector3.forward);
        Vector3 pointTopA = transform.position + new Vector3(0, 1.5f, 0.25f);
        Vector3 pointTopB = transform.position + new Vector3(0, 1.5f, -0.25f);
        float rayLength = 1.5f;

        switch (side)
        {
            case Side.LEFT:
                // && binds tighter than ||: if ray A hits, ray B is skipped and hit holds A's
                // result; if both miss, the tag test is skipped, so hit is never read unset.
                // Example: A hits a BotWall, a listed tag, so the side is blocked.
                if (!Physics.Raycast(pointTopA, rightwardsTop, out RaycastHit hit, rayLength) &&
                    !Physics.Raycast(pointTopB, rightwardsTop, out hit, rayLength) ||
                    !_tagCalculateNewLane.Contains(hit.transform.tag))
                    return true;
                break;
            case Side.RIGHT:
                if (!Physics.Raycast(pointTopA, leftwardsTop, out hit, rayLength) &&
                    !Physics.Raycast(pointTopB, leftwardsTop, out hit, rayLength) ||
                    !_tagCalculateNewLane.Contains(hit.transform.tag))
                    return true;
                break;
            default:
                Debug.LogError("side is not found");
                return false;
        }

        return false;
    }

    /// <summary>
    /// Any Player-tagged hit counts, wherever it lies in the array; the PlayerView is fetched from
    /// that hit's parent once and kept.
    /// </summary>
    private bool FoundPlayer(RaycastHit[] hitList)
    {
        foreach (var hit in hitList)
        {
            if (hit.transform.tag == "Player")
            {
                if (_playerView == null)
                {
                    _playerView = hit.transform.parent.gameObject.GetComponent<PlayerView>(); 
                }
                return true;
            }
        }
        return false;
    }

    public void Stand()
    {
        _animator.SetBool(WALKING, false);
    }

    public void MoveForward()
    {
        _animator.SetBool(WALKING, true);
        // Translate works in local space, and smoothDeltaTime scaling makes the speed _speedMove
        // units per second when called every frame.
        gameObject.transform.Translate(Vector3.forward * Time.smoothDeltaTime * _speedMove);
    }

    private void MoveRight()
    {
        // The lane index changes at once while ChangingLaneAnimation moves the body over the next
        // frames; damage stays off for the slide and is restored when it ends.
        _considerateHumanCross.currentLane += 1;
        damageData.enable = false;
        _cntChangeLaneAnim = 0;
        _playingChangeLaneAnim = true;
    }

    private void MoveLeft()
    {
        // Mirror of MoveRight toward the lower lane index.
        _considerateHumanCross.currentLane -= 1;
        damageData.enable = false;
        _cntChangeLaneAnim = 0;
        _playingChangeLaneAnim = true;
    }

    /// <summary>
    /// Resumes forward walking and scanning; scheduled with Invoke after a lane slide or a blocked
    /// check.
    /// </summary>
    private void MoveAgain() => _needMove = true;

    /// <summary>
    /// Snaps x and y to the current lane's track and keeps z, pushed by posZChange world units;
    /// currentLane must be a valid trackList index.
    /// </summary>
    private void SetCurrentPosition(float posZChange = 0)
    {
        transform.position = new Vector3(GameManager.Instance.trackList[_considerateHumanCross.currentLane].position.x,
                                                          GameManager.Instance.trackList[_considerateHumanCross.currentLane].position.y,
                                                          transform.position.z + posZChange);
    }

    private void ChangingLaneAnimation()
    {
        if (_playingChangeLaneAnim)
        {
            _cntChangeLaneAnim += Time.deltaTime;

            // The Lerp starts from the current position each frame, so it closes the gap faster
            // than linearly. Example at 60 fps: t is about 0.17 after one frame and reaches 1
            // after about six frames, or 0.1 s.
            transform.position = Vector3.Lerp(transform.position,
                new Vector3(GameManager.Instance.trackList[_considerateHumanCross.currentLane].position.x,
                GameManager.Instance.trackList[_considerateHumanCross.currentLane].position.y,
                transform.position.z), _cntChangeLaneAnim / _changeLaneTime);

            if (_cntChangeLaneAnim / _changeLaneTime >= 1)
            {
                _playingChangeLaneAnim = false;
                // The snap removes any leftover gap, then walking waits 0.5 s; a pending MoveAgain
                // is cancelled first so only the latest delay counts.
                SetCurrentPosition();
                _animator.SetBool(WALKING, false);
                damageData.enable = true;


                if (IsInvoking("MoveAgain")) CancelInvoke("MoveAgain");
                Invoke("MoveAgain", 0.5f);
            }
        }
    }

    /// <summary>
    /// Picks a side step from the lane index: lane 0 can only go up, lane 3 only down, lanes 1 and
    /// 2 try one side and then the other. A higher index is tested along the transform's left, a
    /// lower one along its right. When no side is clear, MoveAgain after 0.01 s resumes forward
    /// scanning, which comes back here if still blocked. Other lane values do nothing and leave
    /// _needMove false.
    /// </summary>
    private void CalculateNewLane(int currentLane)
    {
        Vector3 rightwardsTop = transform.TransformDirection(Vector3.right);
        Vector3 leftwardsTop = transform.TransformDirection(Vector3.left);
        Vector3 forwards = transform.TransformDirection(Vector3.forward);
        Vector3 pointTopA = transform.position + new Vector3(0, 1.5f, 0.25f);
        Vector3 pointTopB = transform.position + new Vector3(0, 1.5f, -0.25f);
        float rayLength = 1.5f;

        switch (currentLane)
        {
            case 0:
                if (!Physics.Raycast(pointTopA, leftwardsTop, out RaycastHit hit, rayLength) &&
                    !Physics.Raycast(pointTopB, leftwardsTop, out hit, rayLength) ||
                    !_tagCalculateNewLane.Contains(hit.transform.tag))
                {
                    _considerateHumanCross.MoveRight();
                }
                else
                {
                    Debug.Log("Can't move right : " + hit.transform.gameObject.name);
                    _considerateHumanCross.Stand();
                    Invoke("MoveAgain", 0.01f);
                }
                break;

            case 1:
                // Coin flip: a value of 0.5 or more tries the higher lane first, anything lower
                // tries the lower lane first.
                if (Random.value >= 0.5f)
                {
                    if (!Physics.Raycast(pointTopA, leftwardsTop, out RaycastHit hitLeft, rayLength) &&
                        !Physics.Raycast(pointTopB, leftwardsTop, out hitLeft, rayLength) ||
                        !_tagCalculateNewLane.Contains(hitLeft.transform.tag))
                    {
                        _considerateHumanCross.MoveRight();
                    }
                    else if (!Physics.Raycast(pointTopA, rightwardsTop, out RaycastHit hitRight, rayLength) &&
                        !Physics.Raycast(pointTopB, rightwardsTop, out hitRight, rayLength) ||
                        !_tagCalculateNewLane.Contains(hitRight.transform.tag))
                    {
                        _considerateHumanCross.MoveLeft();
                    }
                    else
                    {
                        _considerateHumanCross.Stand();
                        Invoke("MoveAgain", 0.01f);
                    }
                }
                else
                {
                    Debug.Log("Left");
                    if (!Physics.Raycast(pointTopA, rightwardsTop, out RaycastHit hitRight, rayLength) &&
                        !Physics.Raycast(pointTopB, rightwardsTop, out hitRight, rayLength) ||
                        !_tagCalculateNewLane.Contains(hitRight.transform.tag))
                    {
                        _considerateHumanCross.MoveLeft();
                    }
                    else if (!Physics.Raycast(pointTopA, leftwardsTop, out RaycastHit hitLeft, rayLength) &&
                        !Physics.Raycast(pointTopB, leftwardsTop, out hitLeft, rayLength) ||
                        !_tagCalculateNewLane.Contains(hitLeft.transform.tag))
                    {
                        _considerateHumanCross.MoveRight();
                    }
                    else
                    {
                        _considerateHumanCross.Stand();
                        Invoke("MoveAgain", 0.01f);
                    }
                }
                break;

            case 2:
                // Lane 2 tries the lower lane first and the higher lane second.
                if (!Physics.Raycast(pointTopA, rightwardsTop, out RaycastHit hitLeft2, rayLength) &&
                    !Physics.Raycast(pointTopB, rightwardsTop, out hitLeft2, rayLength) ||
                    !_tagCalculateNewLane.Contains(hitLeft2.transform.tag))
                {
                    _considerateHumanCross.MoveLeft();
                }
                else if (!Physics.Raycast(pointTopA, leftwardsTop, out RaycastHit hitRight2, rayLength) &&
                    !Physics.Raycast(pointTopB, leftwardsTop, out hitRight2, rayLength) ||
                    !_tagCalculateNewLane.Contains(hitRight2.transform.tag))
                {
                    _considerateHumanCross.MoveRight();
                }
                else
                {
                    _considerateHumanCross.Stand();
                    Invoke("MoveAgain", 0.01f);
                }
                break;

            case 3:
                // An extra forward ray, one unit up from lane 2's x at the current z, makes
                // anything just ahead in the target lane block the step; all three rays reach 2.0
                // units.
                Vector3 pointFrontTemp = new Vector3(
                    GameManager.Instance.trackList[2].position.x,
                    transform.position.y + 1,
                    transform.position.z);

                if (!Physics.Raycast(pointTopA, rightwardsTop, out RaycastHit hitLeft3, rayLength + 0.5f) &&
                    !Physics.Raycast(pointTopB, rightwardsTop, out hitLeft3, rayLength + 0.5f) &&
                    !Physics.Raycast(pointFrontTemp, forwards, out hitLeft3, rayLength + 0.5f) ||
                    !_tagCalculateNewLane.Contains(hitLeft3.transform.tag))
                {
                    _considerateHumanCross.MoveLeft();
                }
                else
                {
                    // When blocked it takes one forward step instead of standing, then retries
                    // through MoveAgain.
                    _considerateHumanCross.MoveForward();
                    Invoke("MoveAgain", 0.01f);
                }

                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Hits from other movers count only while alive and not sliding: motorcycles and bicycles kill
    /// from behind, cars from the front, same-direction humans stun, and other mover types do
    /// nothing. A Player-tagged trigger leads to Stun.
    /// </summary>
    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        if (other.tag == _tag) CheckCountingDestroyFromDead();
        if (_considerateHumanCross.IsAlive && other.gameObject.tag == "ObstacleMoving" && !_playingChangeLaneAnim)
        {
            BaseMovingObstacle baseMoving = other.gameObject.GetComponent<BaseMovingObstacle>();
            if (baseMoving != null)
            {
                // Compares exact types, so a subclass of these views matches none of the branches.
                System.Type objectType = baseMoving.GetType();
                Debug.Log(objectType);
                if (objectType == typeof(MotorcycleView))
                {
                    Debug.Log(gameObject.name + " : Dead by motorcycle");
                    SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                    _considerateHumanCross.Dead(DeadFrom.BEHIND);
                }
                else if (objectType == typeof(BicycleView))
                {
                    Debug.Log(gameObject.name + " : Dead by bicycle");
                    SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                    _considerateHumanCross.Dead(DeadFrom.BEHIND);
                }
                else if (objectType == typeof(HumanMoveSameDirectionView))
                {
                    Debug.Log(gameObject.name + " : Stunned by human move same direction player");
                    _considerateHumanCross.Stun();
                }
                else if (objectType == typeof(CarView))
                {
                    Debug.Log(gameObject.name + " : Dead by car");
                    SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                    _considerateHumanCross.Dead(DeadFrom.FRONT);
                }
            }
        }
        else if (other.gameObject.tag == "Player")
        {
            _considerateHumanCross.Stun();
        }
    }

    private void Stun()
    {
        StartCoroutine(Stunned());
    }

    /// <summary>
    /// Stops, shifts one unit along world z, snaps to the lane and sits; the tag and damage change
    /// wait for the end of the frame. While stunned, the human is a plain Obstacle that deals STOP
    /// damage. If still alive after _secStun seconds, it stands for 0.2 s, restores STUN damage and
    /// asks the component to move.
    /// </summary>
    private IEnumerator Stunned()
    {
        _considerateHumanCross.StopMove();
        SetCurrentPosition(1);
        _animator.SetBool(FALLSIT, true);
        yield return new WaitForEndOfFrame();
        gameObject.tag = "Obstacle";
        damageData.type = DamageData.Type.STOP;
        float sec = _secStun;

        // Counts down by deltaTime once per frame; a death ends the loop early and skips the
        // standing-up steps.
        while (sec > 0 && _considerateHumanCross.IsAlive)
        {
            sec -= Time.deltaTime;
            yield return null;
        }

        _animator.SetBool(FALLSIT, false);
        if (_considerateHumanCross.IsAlive)
        {
            _considerateHumanCross.Stand();
            yield return new WaitForSeconds(0.2f);
            damageData.type = DamageData.Type.STUN;
            _considerateHumanCross.Move();
        }
        // The moving tag comes back whether or not the human survived.
        gameObject.tag = "ObstacleMoving";
    }

    private void Dead(DeadFrom deadFrom)
    {
        // The handle is kept so CheckCountingDestroyFromDead can stop the delayed removal.
        _deadCoroutine = StartCoroutine(PlayAnimDead(deadFrom));
    }

    private IEnumerator PlayAnimDead(DeadFrom deadFrom)
    {
        _considerateHumanCross.StopMove();
        ShowDieAnimation(deadFrom);
        damageData.enable = false;
        _lastDeadFrom = deadFrom;
        _countingDestroyFromDead = true;

        // The body stays for 20 seconds before it goes to the obstacle generator's
        // DestroyObstacle.
        yield return new WaitForSeconds(20);

        _countingDestroyFromDead = false;
        _obstacleGenerator.DestroyObstacle(this);
    }

    private void ShowDieAnimation(DeadFrom deadFrom)
    {
        SetCurrentPosition();

        // BEHIND plays the fall-forward trigger and FRONT the fall-back one; any other value plays
        // no trigger but still flattens.
        switch (deadFrom)
        {
            case DeadFrom.BEHIND:
                _animator.SetTrigger(FALLFRONT);
                break;
            case DeadFrom.FRONT:
                _animator.SetTrigger(FALLBACK);
                break;
        }

        // The unlit shader and a squashed scale of (1, 0.1, 1.2) give the flattened look that Move
        // later undoes.
        _material.shader = _unlitShader;
        _animator.transform.localScale = new Vector3(1, 0.1f, 1.2f);
    }
}
