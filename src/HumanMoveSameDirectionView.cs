/*
 * Drives a pedestrian obstacle that walks along a lane and sidesteps what blocks it, carrying out
 * the commands its HumanMoveSameDirection component raises through events bound in Awake. Each
 * frame Update casts a short ray ahead. A blocker leads through CallMainFoundObstacle to the
 * component's FoundObstacle, and lane choice happens in CalculateNewLane, bound to the component's
 * WillCalculateNewLane event. That method calls MoveLeft or MoveRight, or schedules WalkAgain to
 * try again. A lane change slides the body over 0.1 seconds, and walking resumes half a second
 * later. Hits from other moving obstacles end in a stun or a death pose, and a dead body goes back
 * to the obstacle generator after 20 seconds unless that countdown is stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class HumanMoveSameDirectionView : BaseMovingObstacle {
    private HumanMoveSameDirection _humanMoveSameDirection;
    /// <summary>
    /// While set, Update scans ahead and walks each frame. It is cleared while a lane is being
    /// chosen or changed, and WalkAgain sets it again.
    /// </summary>
    private bool _needMove;
    /// <summary>
    /// Master switch, set by Move and cleared by StopMove. While it is false Update returns at
    /// once, so even an unfinished lane slide stays frozen.
    /// </summary>
    private bool _canMove;
    [SerializeField] private float _speedMove;
    /// <summary>
    /// Seconds the fall-sit pose lasts in Stunned before walking resumes, cut short if the human
    /// dies meanwhile.
    /// </summary>
    [SerializeField] private float _secStun = 2f;
    [SerializeField] private Animator _animator;
    /// <summary>
    /// Candidate body models. RandomModelCharacter enables one of them and makes it the active
    /// _animator, so the list must hold at least one entry.
    /// </summary>
    [SerializeField] private List<Animator> _animatorModelList;
    private const string WALKING = "walking";
    private const string JUMPL = "jumpL";
    private const string JUMPR = "jumpR";
    private const string FALLSIT = "fallSit";
    private const string FALLBACK = "fallBack";
    private const string FALLFRONT = "fallFront";
    private const string STUMBLE = "stumble";
    private const string STRANGEWALK = "strangeWalk";
    private const string IDLE = "idle";
    /// <summary>
    /// Whether a lane slide is running, and the seconds elapsed in it. ChangingLaneAnimation
    /// divides the count by _changeLaneTime to get the blend factor.
    /// </summary>
    private bool _playingChangeLaneAnim;
    private float _cntChangeLaneAnim;
    private readonly float _changeLaneTime = 0.1f;
    /// <summary>
    /// Tags that block a side lane in CalculateNewLane. A side ray that hits anything with another
    /// tag counts as clear.
    /// </summary>
    private List<string> _tagCalculateNewLane = new List<string>() { "Obstacle", "ObstacleTrigger", "BotWall", "Player" };

    [Header("Settings Instant Move")]
    [SerializeField] private float _minSecInstantMove = 2f;
    [SerializeField]
    private float _maxSecInstantMove = 5f;

    /// <summary>
    /// Material of the first skinned mesh found under this object. Its shader is switched between
    /// Standard while alive and an unlit mobile shader while dead.
    /// </summary>
    private Material _material;
    private Shader _standardShader;
    private Shader _unlitShader;
    /// <summary>
    /// True while PlayAnimDead waits out its 20 seconds, so CheckCountingDestroyFromDead knows
    /// there is a countdown to stop.
    /// </summary>
    private bool _countingDestroyFromDead;
    private DeadFrom _lastDeadFrom;
    private Coroutine _deadCoroutine;
    private Coroutine _loopConfuseCoroutine;

    public HumanMoveSameDirection humanMoveSameDirection {
        get { return _humanMoveSameDirection; }
    }

    private void Awake() {
        _humanMoveSameDirection = GetComponent<HumanMoveSameDirection>();
        // Each command event of the component is bound here to the method that carries it out.
        _humanMoveSameDirection.WillCheckMove += Move;
        _humanMoveSameDirection.WillMoveForward += MoveForward;
        _humanMoveSameDirection.WillCalculateNewLane += CalculateNewLane;
        _humanMoveSameDirection.WillMoveRight += MoveRight;
        _humanMoveSameDirection.WillMoveLeft += MoveLeft;
        _humanMoveSameDirection.WillStopMove += StopMove;
        _humanMoveSameDirection.WillDead += Dead;
        _humanMoveSameDirection.WillStun += Stun;
        _humanMoveSameDirection.OnRandomModel += RandomModelCharacter;
        SkinnedMeshRenderer skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        // Reading .material gives this renderer its own material instance, so the shader swaps
        // below affect only this human.
        _material = skinnedMeshRenderer.material;
        _standardShader = Shader.Find("Standard");
        _unlitShader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
    }

    public void RandomModelCharacter() {
        // Random.Range with int arguments excludes the upper bound, so any index from 0 to Count -
        // 1 can be picked. If it picks the model already active, nothing changes.
        int random = Random.Range(0, _animatorModelList.Count);
        if (_animatorModelList[random] != _animator) {
            _animator.gameObject.SetActive(false);
            _animator = _animatorModelList[random];
            _animatorModelList[random].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Starts walking and undoes the death look: damage back on, scale back to 1, Standard shader,
    /// and the animator's reset trigger. When the component's instantMove is set, the forced
    /// lane-change loop starts as well.
    /// </summary>
    public void Move() {
        _needMove = true;
        _canMove = true;
        damageData.enable = true;
        _animator.transform.localScale = new Vector3(1, 1, 1);
        _material.shader = _standardShader;
        _animator.SetTrigger("reset");

        if (_humanMoveSameDirection.instantMove)
            _loopConfuseCoroutine = StartCoroutine(StartLoopConfuse());
    }

    /// <summary>
    /// While instantMove stays set, this forces a lane change every 2 to 5 seconds by default, even
    /// with nothing ahead. The flag is only rechecked after each wait, so clearing it can still let
    /// one more change happen. StopMove ends it; Move starts it again.
    /// </summary>
    private IEnumerator StartLoopConfuse() {
        while (_humanMoveSameDirection.instantMove) {
            float secRandom = Random.Range(_minSecInstantMove, _maxSecInstantMove);
            yield return new WaitForSeconds(secRandom);
            // Forward walking is paused before the lane request, just as in CallMainFoundObstacle.
            _needMove = false;
            _humanMoveSameDirection.FoundObstacle();
        }

        yield return null;
    }

    /// <summary>
    /// Gives up forward motion and asks the component for a lane choice. Other movers call this on
    /// this human when it is the one that must dodge.
    /// </summary>
    public override void CallMainFoundObstacle() {
        _needMove = false;
        _humanMoveSameDirection.FoundObstacle();
    }

    private void Update() {
        if (!_canMove) return;

        if (_needMove) {
            RaycastHit hit;
            Vector3 fwd = transform.TransformDirection(Vector3.forward);
            Debug.DrawRay(transform.position + Vector3.up, fwd, Color.blue, 1.5f);
            // The forward ray starts 1 unit above the pivot and reaches 1.5 units. In lane 3 the
            // ray is skipped entirely.
            if (_humanMoveSameDirection.currentLane != 3 &&
                Physics.Raycast(transform.position + Vector3.up, fwd, out hit, 1.5f)) {
                // Decides who dodges when two movers meet. If both go the same direction, this one
                // always dodges. Otherwise, if the other's dodgePriority is higher, this one
                // dodges; if equal, a coin flip decides; if lower, the other is told to dodge.
                // Example: this 1 and other 2 calls CallMainFoundObstacle here.
                if (hit.transform.tag == "ObstacleMoving") {
                    BaseMovingObstacle obstacle = hit.transform.GetComponent<BaseMovingObstacle>();
                    if (obstacle.directionMoving == directionMoving) {
                        CallMainFoundObstacle();
                    }
                    else if (obstacle.dodgePriority > dodgePriority) {
                        CallMainFoundObstacle();
                    }
                    else if (obstacle.dodgePriority == dodgePriority) {
                        if (Random.value > 0.5f) {
                            CallMainFoundObstacle();
                        }
                        else {
                            obstacle.CallMainFoundObstacle();
                        }
                    }
                    else {
                        obstacle.CallMainFoundObstacle();
                    }
                }
                else if (hit.transform.tag == "Obstacle" || hit.transform.tag == "Player" ||
                         hit.transform.tag == "ObstacleTrigger" || hit.transform.tag == "BotWall") {
                    CallMainFoundObstacle();
                }
                else {
                    _humanMoveSameDirection.MoveForward();
                }
            }
            else if (_humanMoveSameDirection.currentLane == 3) {
                CallMainFoundObstacle();
            }
            else {
                _humanMoveSameDirection.MoveForward();
            }
        }

        // Runs even while _needMove is false, because a lane request clears _needMove before the
        // slide starts.
        ChangingLaneAnimation();
    }

    private void MoveForward() {
        _animator.SetBool(WALKING, true);
        // smoothDeltaTime keeps the step frame-rate independent, so _speedMove is units per second
        // along local forward.
        transform.Translate(Vector3.forward * Time.smoothDeltaTime * _speedMove);
    }

    /// <summary>
    /// Lane moves change the lane index at once and start the slide. Damage stays off until the
    /// slide finishes.
    /// </summary>
    private void MoveRight() {
        _humanMoveSameDirection.currentLane++;
        _cntChangeLaneAnim = 0;
        _playingChangeLaneAnim = true;
        damageData.enable = false;
    }

    private void MoveLeft() {
        _humanMoveSameDirection.currentLane--;
        _cntChangeLaneAnim = 0;
        _playingChangeLaneAnim = true;
        damageData.enable = false;
    }

    private void ChangingLaneAnimation() {
        if (!_playingChangeLaneAnim) return;

        // The blend factor is elapsed time over 0.1 s, and it is applied from the current position
        // each frame, so the body closes in fast. At 60 fps the first frame uses about 0.17; after
        // about six frames the factor reaches 1 and the body snaps onto the lane.
        _cntChangeLaneAnim += Time.deltaTime;
        transform.position = Vector3.Lerp(transform.position,
            new Vector3(GameManager.Instance.trackList[_humanMoveSameDirection.currentLane].position.x,
                GameManager.Instance.trackList[_humanMoveSameDirection.currentLane].position.y,
                transform.position.z), _cntChangeLaneAnim / _changeLaneTime);
        // When the slide is done, damage comes back on and the walking animation stops. Any
        // pending WalkAgain is replaced by a single one half a second out, so back-to-back changes
        // queue only one restart.
        if (_cntChangeLaneAnim / _changeLaneTime >= 1) {
            _playingChangeLaneAnim = false;
            damageData.enable = true;
            SetCurrentPosition();
            _animator.SetBool(WALKING, false);
            if (IsInvoking("WalkAgain")) {
                CancelInvoke("WalkAgain");
            }

            Invoke("WalkAgain", 0.5f);
        }
    }

    /// <summary>
    /// Snaps to the x and y of the current lane's track point and keeps z. posZChange shifts along
    /// world z, which Stunned uses with -1.
    /// </summary>
    private void SetCurrentPosition(float posZChange = 0) {
        transform.position = new Vector3(
            GameManager.Instance.trackList[_humanMoveSameDirection.currentLane].position.x,
            GameManager.Instance.trackList[_humanMoveSameDirection.currentLane].position.y,
            transform.position.z + posZChange);
    }

    private void WalkAgain() {
        _needMove = true;
    }

    /// <summary>
    /// Two side rays test each side. Both start 1.5 units up, one 0.25 units ahead of the pivot and
    /// one 0.25 units behind it in world z, and both reach 1.5 units. If no side is free, WalkAgain
    /// in 0.01 s restarts the forward scan, which usually meets the blocker again and asks once
    /// more.
    /// </summary>
    private void CalculateNewLane(int currentLane) {
        RaycastHit hit;
        Vector3 leftDir = transform.TransformDirection(Vector3.left);
        Vector3 rightDir = transform.TransformDirection(Vector3.right);
        Vector3 forwardDir = transform.TransformDirection(Vector3.forward);
        Vector3 rayOriginFront = transform.position + new Vector3(0, 1.5f, 0.25f);
        Vector3 rayOriginBack = transform.position + new Vector3(0, 1.5f, -0.25f);

        float dist = 1.5f;

        switch (currentLane) {
            case 0:
                // && binds before ||, and && stops at the first hit. So the side is free when both
                // rays miss, or when the ray that hit first carries a tag outside
                // _tagCalculateNewLane.
                if (!Physics.Raycast(rayOriginFront, rightDir, out hit, dist) &&
                    !Physics.Raycast(rayOriginBack, rightDir, out hit, dist)
                    || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                    _humanMoveSameDirection.MoveRight();
                }
                else {
                    Invoke("WalkAgain", 0.01f);
                }

                break;
            case 1:
                // In the middle lane a coin flip picks which side is tried first, so dodges spread
                // over both neighbours.
                if (Random.value >= 0.5f) {
                    //Right Right!!!
                    if (!Physics.Raycast(rayOriginFront, rightDir, out hit, dist) &&
                        !Physics.Raycast(rayOriginBack, rightDir, out hit, dist)
                        || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                        _humanMoveSameDirection.MoveRight();
                    }
                    else if (!Physics.Raycast(rayOriginFront, leftDir, out hit, dist) &&
                             !Physics.Raycast(rayOriginBack, leftDir, out hit, dist)
                             || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                        _humanMoveSameDirection.MoveLeft();
                    }
                    else {
                        Invoke("WalkAgain", 0.01f);
                    }
                }
                else {
                    //Left Left!!!
                    if (!Physics.Raycast(rayOriginFront, leftDir, out hit, dist) &&
                        !Physics.Raycast(rayOriginBack, leftDir, out hit, dist)
                        || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                        _humanMoveSameDirection.MoveLeft();
                    }
                    else if (!Physics.Raycast(rayOriginFront, rightDir, out hit, dist) &&
                             !Physics.Raycast(rayOriginBack, rightDir, out hit, dist)
                             || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                        _humanMoveSameDirection.MoveRight();
                    }
                    else {
                        Invoke("WalkAgain", 0.01f);
                    }
                }

                break;
            case 2:
                if (!Physics.Raycast(rayOriginFront, leftDir, out hit, dist) &&
                    !Physics.Raycast(rayOriginBack, leftDir, out hit, dist)
                    || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                    _humanMoveSameDirection.MoveLeft();
                }
                else if (!Physics.Raycast(rayOriginFront, rightDir, out hit, dist) &&
                         !Physics.Raycast(rayOriginBack, rightDir, out hit, dist)
                         || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                    _humanMoveSameDirection.MoveRight();
                }
                else {
                    Invoke("WalkAgain", 0.01f);
                }

                break;
            case 3:
                // Lane 3 adds a forward ray from the x of track 2, 1 unit above this human, and
                // all three rays reach 2 units. The human moves left only when all three miss, or
                // when the first ray that hit carries an untracked tag. Otherwise it steps forward
                // once and retries in 0.01 s.
                Vector3 center = new Vector3(GameManager.Instance.trackList[2].position.x,
                    transform.position.y + 1, transform.position.z);

                if (!Physics.Raycast(rayOriginFront, leftDir, out hit, dist + 0.5f) &&
                    !Physics.Raycast(rayOriginBack, leftDir, out hit, dist + 0.5f)
                    && !Physics.Raycast(center, forwardDir, out hit, dist + 0.5f)
                    || !_tagCalculateNewLane.Contains(hit.transform.tag)) {
                    _humanMoveSameDirection.MoveLeft();
                }
                else {
                    _humanMoveSameDirection.MoveForward();
                    Invoke("WalkAgain", 0.01f);
                }

                break;
        }
    }

    /// <summary>
    /// Halts scanning and walking, and ends the forced lane-change loop if one was started.
    /// </summary>
    private void StopMove() {
        _needMove = false;
        _canMove = false;
        if (_loopConfuseCoroutine != null)
            StopCoroutine(_loopConfuseCoroutine);
    }

    /// <summary>
    /// Stops the pending 20-second destroy countdown, so the generator does not receive the body.
    /// </summary>
    public void CheckCountingDestroyFromDead() {
        if (_countingDestroyFromDead) {
            StopCoroutine(_deadCoroutine);
        }
    }

    protected override void OnTriggerEnter(Collider other) {
        base.OnTriggerEnter(other);

        // A collider carrying the tag held in the base class's _tag field stops the countdown,
        // whether this human is alive or dead.
        if (other.tag == _tag) {
            CheckCountingDestroyFromDead();
        }
        
        // Only a living human reacts to moving obstacles, and not while it is sliding between
        // lanes.
        if (!humanMoveSameDirection.IsAlive) return;
        if (other.gameObject.tag == "ObstacleMoving") {
            if (_playingChangeLaneAnim) return;

            BaseMovingObstacle obstacle = other.gameObject.GetComponent<BaseMovingObstacle>();
            if (obstacle != null) {
                // The exact runtime type decides the outcome, so subclasses of these views cause
                // no reaction. Motorcycles and bicycles kill from the front, cars kill from
                // behind, and both crossing-human kinds only stun.
                System.Type type = obstacle.GetType();
                Debug.Log(type);

                if (type == typeof(MotorcycleView)) {
                    Debug.Log(name + " : Dead by motorcycle");
                    SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                    _humanMoveSameDirection.Dead(DeadFrom.FRONT);
                }
                else if (type == typeof(BicycleView)) {
                    Debug.Log(name + " : Dead by bicycle");
                    SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                    _humanMoveSameDirection.Dead(DeadFrom.FRONT);
                }
                else if (type == typeof(HumanCrossView)) {
                    Debug.Log(name + " : Stunned by human cross");
                    _humanMoveSameDirection.Stun();
                }
                else if (type == typeof(CarView)) {
                    Debug.Log(name + " : Dead by car");
                    SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                    _humanMoveSameDirection.Dead(DeadFrom.BEHIND);
                }
                else if (type == typeof(ConsiderateHumanCrossView)) {
                    Debug.Log(name + " : Stunned by considerate human cross");
                    _humanMoveSameDirection.Stun();
                }
            }
        }
    }

    private void Stun() {
        StartCoroutine(Stunned());
    }

    /// <summary>
    /// Stops movement, steps back 1 unit in z, and retags the body as Obstacle so other movers'
    /// forward rays treat it as a static blocker. The sit pose lasts _secStun seconds unless death
    /// ends it early. A living human then waits 0.2 s and calls the component's Move. The tag is
    /// restored at the end even after a death.
    /// </summary>
    private IEnumerator Stunned() {
        SoundManager.Instance.PlaySFX(SFXType.HITPERSON);
        _humanMoveSameDirection.StopMove();
        SetCurrentPosition(-1f);
        gameObject.tag = "Obstacle";
        _animator.SetBool(FALLSIT, true);
        float sec = _secStun;
        while (sec > 0f && _humanMoveSameDirection.IsAlive) {
            sec -= Time.deltaTime;
            yield return null;
        }

        _animator.SetBool(FALLSIT, false);
        if (_humanMoveSameDirection.IsAlive) {
            _animator.SetBool(WALKING, false);
            yield return new WaitForSeconds(0.2f);
            _humanMoveSameDirection.Move();
        }

        gameObject.tag = "ObstacleMoving";
    }

    private void Dead(DeadFrom deadFrom) {
        _deadCoroutine = StartCoroutine(PlayAnimDead(deadFrom));
    }

    /// <summary>
    /// Turns damage off, stops movement and shows the death pose. The body then stays for 20
    /// seconds before the obstacle generator receives it. _lastDeadFrom keeps the side of the hit.
    /// </summary>
    private IEnumerator PlayAnimDead(DeadFrom deadFrom) {
        damageData.enable = false;
        _humanMoveSameDirection.StopMove();
        ShowDieAnimation(deadFrom);
        _lastDeadFrom = deadFrom;
        _countingDestroyFromDead = true;
        yield return new WaitForSeconds(20f);
        _countingDestroyFromDead = false;
        _obstacleGenerator.DestroyObstacle(this);
    }

    /// <summary>
    /// FRONT hits fire fallBack and BEHIND hits fire fallFront; any other DeadFrom value gets only
    /// the flattening. The body is squashed to scale (1, 0.1, 1.2) and given the unlit shader, and
    /// Move reverses both.
    /// </summary>
    private void ShowDieAnimation(DeadFrom deadFrom) {
        SetCurrentPosition();
        switch (deadFrom) {
            case DeadFrom.BEHIND:
                _animator.SetTrigger(FALLFRONT);
                break;
            case DeadFrom.FRONT:
                _animator.SetTrigger(FALLBACK);
                break;
        }

        _material.shader = _unlitShader;
        _animator.transform.localScale = new Vector3(1, 0.1f, 1.2f);
    }
}
