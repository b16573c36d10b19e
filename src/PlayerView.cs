/*
 * Drives the runner's visible body from events raised by the Player component on the same
 * GameObject. Start subscribes handlers for moving, lane changes, status effects, death, timeout,
 * reset and character swaps; those handlers set Animator parameters, move transforms, toggle the
 * box collider and swap material shaders. Each frame, Update casts a forward ray and tells Player
 * about the obstacle ahead only when it changes. It also reports distance walked while the game is
 * playing and advances any lane-change slide. After a character swap, _anim and _materialsList are
 * rebuilt for the new model, so later death and reset effects act on the model that is showing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerView : MonoBehaviour
{
    /// <summary>
    /// Animator parameter names. Each must match a parameter in the character animator controllers,
    /// or SetBool, SetFloat and SetTrigger on it have no effect.
    /// </summary>
    private const string WALKING = "walking";
    private const string JUMPL = "jumpL";
    private const string JUMPR = "jumpR";
    private const string FALLSIT = "fallSit";
    private const string FALLBACK = "fallBack";
    private const string FALLFRONT = "fallFront";

    private const string STUMBLE = "stumble";
    private const string STRANGEWALK = "strangeWalk";
    /// <summary>
    /// Float parameter. MoveForward sets it to the square of speedBonus, and StopMove puts it back
    /// to 1.
    /// </summary>
    private const string WALKSPEED = "walkSpeed";

    private const string LOSE = "lose";
    private const string FALLPIPE = "fallPipe";

    /// <summary>
    /// Trigger fired by ResetPlayer after a death, once the animator is enabled again.
    /// </summary>
    private const string RESET = "reset";

    /// <summary>
    /// Origins of the two sideways rays in CheckRaycastSideDir. Casting from both the front and
    /// back points catches an obstacle that overlaps either end of the body.
    /// </summary>
    [SerializeField]
    private Transform _frontPosTrf;
    [SerializeField]
    private Transform _backPosTrf;
    /// <summary>
    /// Transform that slides between lanes. Its x and y are taken from the target track, and its
    /// own z is kept, so a slide does not change forward progress.
    /// </summary>
    [SerializeField]
    private Transform _playerGroupTrf;
    /// <summary>
    /// Lane anchors ordered left to right, since MoveLeft lowers and MoveRight raises the index
    /// into this list. Only x and y of each anchor are used.
    /// </summary>
    [SerializeField]
    private List<Transform> _trackList = new List<Transform>();

    private float _raycastDistanceNormal = 1.25f;
    private float _raycastDistanceFromRoad = 3f;
    /// <summary>
    /// Reach of the side rays: 3 units on the last track and 1.25 on every other track. For
    /// example, with 4 tracks, index 3 gives 3 and index 1 gives 1.25.
    /// </summary>
    private float _raycastDistance
    {
        get
        {
            if (_currentTrackIndex == _trackList.Count - 1)
                return _raycastDistanceFromRoad;
            return _raycastDistanceNormal;
        }
    }

    /// <summary>
    /// Lane being walked, or being slid to. It changes when a slide starts, not when it ends, so
    /// the slide's Lerp target and the side-ray reach already use the new lane.
    /// </summary>
    [SerializeField]
    private int _currentTrackIndex = 1;
    public int CurrentTrackIndex
    {
        get
        {
            return _currentTrackIndex;
        }
    }

    /// <summary>
    /// Row spacing. Distance sent to Player is z travelled divided by twice this value, so every 3
    /// units of z count as 1.
    /// </summary>
    private float _gapRow = 1.5f;
    /// <summary>
    /// Fixed start point of the slide's Lerp, captured when a lane move begins.
    /// </summary>
    private Vector3 _posStartChangeLane;
    [SerializeField]
    private Animator _anim;
    [SerializeField]
    private BoxCollider _boxCollider;
    [Space(10)]
    [SerializeField]
    private float _speed = 4f;

    private Player.Character _currentCharacterActive;

    private Player _player;

    [Header("Debug")]
    [SerializeField]
    private GameObject _lastRayCastObj;
    [SerializeField]
    private GameObject _currentRayCastObj;

    /// <summary>
    /// z position at Start, used as the zero point for reported distance.
    /// </summary>
    private float _startZ;
    private bool _playingChangeLaneAnim = false;
    /// <summary>
    /// Slide duration in seconds; at 60 frames per second that is about six frames.
    /// </summary>
    private const float _changeLaneTime = 0.1f;
    private float _cntChangeLaneAnim = 0f;
    /// <summary>
    /// Local y of the active model, captured in ChangeCharacter. ResetPlayer compares against it to
    /// undo the 1.5-unit drop of the drain and broke deaths.
    /// </summary>
    private float _defaultPosY;

    [Header("Characters")]
    [SerializeField]
    private CharacterAnimators _characterAnims;
    /// <summary>
    /// One Animator per character enum value. GetAnimatorByCharacter and SetActiveCharacter map
    /// enum values to these fields, so adding a character needs a field here and a case in both
    /// switches.
    /// </summary>
    [System.Serializable]
    public class CharacterAnimators {
        public Animator derekAnim;
        public Animator tidaAnim;
        public Animator leeAnim;
        public Animator tomAnim;
        public Animator georgeAnim;
        public Animator janeAnim;
        public Animator elleAnim;
        public Animator benjaminAnim;
        public Animator paulaAnim;
        public Animator peteAnim;
        public Animator sandyAnim;
        public Animator cloudAnim;
        public Animator kidAnim;
        public Animator shampooAnim;
        public Animator elsaAnim;
        public Animator romeAnim;
        public Animator maneeAnim;
        public Animator manaAnim;
        public Animator sranPraphoomAnim;
    }
    [Header("Particles")]
    [SerializeField]
    private List<ParticleSystem> _particlesDeadByDrainList;

    //shaders
    private List<Material> _materialsList;

    /// <summary>
    /// Looked up by name in Start. The unlit shader replaces the standard one on car and motorcycle
    /// deaths; ResetPlayer and ChangeCharacter put the standard shader back.
    /// </summary>
    private Shader _standardShader;
    private Shader _unlitShader;


    void Start()
    {
        // GetComponent searches only this GameObject, so Player must sit on the same object as
        // this view.
        _player = GetComponent<Player>();
        _player.OnMoveLeft += MoveLeft;
        _player.OnMoveRight += MoveRight;
        _player.OnMoveForward += MoveForward;
        _player.OnMoveStop += StopMove;
        _player.OnGotStatus += GotStatus;
        _player.OnBackToNormal += BackToNormal;
        _player.OnDie += ShowDieAnimation;
        _player.OnChangeCharacter += ChangeCharacter;
        _player.OnTimeOut += PlayAnimationTimeOut;
        _player.OnReset += ResetPlayer;

        // Captured once, so later distance counts from where the player stood when the scene
        // started.
        _startZ = transform.position.z;

        //shaders
        _standardShader = Shader.Find("Standard");
        _unlitShader = Shader.Find("Mobile/Unlit (Supports Lightmap)");

        // Renderer.materials hands back per-renderer material instances, so the shader swaps touch
        // only this model's copies and not the shared assets.
        SkinnedMeshRenderer[] list = _anim.GetComponentsInChildren<SkinnedMeshRenderer>();
        _materialsList = new List<Material>();
        foreach (SkinnedMeshRenderer mesh in list) {
            _materialsList.AddRange(mesh.materials);
        }
        foreach (var material in _materialsList) {
            material.shader = _standardShader;
        }
    }

    private void ChangeCharacter(Player.Character character)
    {
        // Choosing the character that is already active does nothing.
        if (character != _currentCharacterActive)
        {
            SetActiveCharacter(_currentCharacterActive, false);
            SetActiveCharacter(character, true);
            _currentCharacterActive = character;
            // _anim must be repointed before _defaultPosY and the material list are read, or both
            // would describe the hidden model.
            _anim = GetAnimatorByCharacter(_currentCharacterActive);
            _defaultPosY = _anim.transform.localPosition.y;

            // Same collection and shader reset as in Start, redone for the newly shown model.
            SkinnedMeshRenderer[] list = _anim.GetComponentsInChildren<SkinnedMeshRenderer>();
            _materialsList = new List<Material>();
            foreach (SkinnedMeshRenderer mesh in list) {
                _materialsList.AddRange(mesh.materials);
            }
            foreach (var material in _materialsList) {
                material.shader = _standardShader;
            }
        }
    }

    private Animator GetAnimatorByCharacter(Player.Character character)
    {
        switch (character)
        {
            case Player.Character.DEREK:
                return _characterAnims.derekAnim;
            case Player.Character.TIDA:
                return _characterAnims.tidaAnim;
            case Player.Character.LEE:
                return _characterAnims.leeAnim;
            case Player.Character.TOM:
                return _characterAnims.tomAnim;
            case Player.Character.GEORGE:
                return _characterAnims.georgeAnim;
            case Player.Character.JANE:
                return _characterAnims.janeAnim;
            case Player.Character.ELLE:
                return _characterAnims.elleAnim;
            case Player.Character.BENJAMIN:
                return _characterAnims.benjaminAnim;
            case Player.Character.PAULA:
                return _characterAnims.paulaAnim;
            case Player.Character.PETE:
                return _characterAnims.peteAnim;
            case Player.Character.SANDY:
                return _characterAnims.sandyAnim;
            case Player.Character.CLOUD:
                return _characterAnims.cloudAnim;
            case Player.Character.KID:
                return _characterAnims.kidAnim;
            case Player.Character.SHAMPOO:
                return _characterAnims.shampooAnim;
            case Player.Character.ELSA:
                return _characterAnims.elsaAnim;
            case Player.Character.ROME:
                return _characterAnims.romeAnim;
            case Player.Character.MANEE:
                return _characterAnims.maneeAnim;
            case Player.Character.MANA:
                return _characterAnims.manaAnim;
            case Player.Character.SRANPRAPHOOM:
                return _characterAnims.sranPraphoomAnim;
        }
        // An enum value with no case logs an error and yields null.
        Debug.LogError("Character Enum not found in cases : " + character);
        return null;
    }

    /// <summary>
    /// Uses the same enum-to-field mapping as GetAnimatorByCharacter, but shows or hides the
    /// model's GameObject. An unknown value only logs an error.
    /// </summary>
    private void SetActiveCharacter(Player.Character character, bool isActive)
    {
        switch (character)
        {
            case Player.Character.DEREK:
                _characterAnims.derekAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.TIDA:
                _characterAnims.tidaAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.LEE:
                _characterAnims.leeAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.TOM:
                _characterAnims.tomAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.GEORGE:
                _characterAnims.georgeAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.JANE:
                _characterAnims.janeAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.ELLE:
                _characterAnims.elleAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.BENJAMIN:
                _characterAnims.benjaminAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.PAULA:
                _characterAnims.paulaAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.PETE:
                _characterAnims.peteAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.SANDY:
                _characterAnims.sandyAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.CLOUD:
                _characterAnims.cloudAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.KID:
                _characterAnims.kidAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.SHAMPOO:
                _characterAnims.shampooAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.ELSA:
                _characterAnims.elsaAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.ROME:
                _characterAnims.romeAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.MANEE:
                _characterAnims.maneeAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.MANA:
                _characterAnims.manaAnim.gameObject.SetActive(isActive);
                break;
            case Player.Character.SRANPRAPHOOM:
                _characterAnims.sranPraphoomAnim.gameObject.SetActive(isActive);
                break;
            default:
                Debug.LogError("Character Enum not found in cases : " + character);
                break;
        }
    }

    void Update()
    {
        // Comparing with last frame's hit makes CheckTrigger fire once per change. Reaching an
        // obstacle passes its damage data and type; losing all obstacles ahead passes null with
        // NORMAL.
        _currentRayCastObj = CheckRaycastForward();
        if (_currentRayCastObj != _lastRayCastObj)
        {
            _lastRayCastObj = _currentRayCastObj;
            if (_currentRayCastObj != null)
            {
                // Anything tagged Obstacle that the forward ray can hit is expected to carry a
                // BaseObstacle.
                BaseObstacle baseObs = _currentRayCastObj.GetComponent<BaseObstacle>();
                _player.CheckTrigger(baseObs.damageData, baseObs.type);
            }
            else
            {
                _player.CheckTrigger(null, ObstacleType.NORMAL);
            }
        }

        // The results are discarded here; these calls only draw the side debug rays every frame.
        CheckRaycastSideDir(Vector3.left);
        CheckRaycastSideDir(Vector3.right);

        if (GameManager.Instance.isPlaying)
        {
            // For example, 30 units ahead of _startZ reports 30 / 3 = 10.
            _player.UpdateDistance((transform.position.z - _startZ) / (_gapRow * 2));
        }

        ChangingLaneAnimation();
    }

    private void MoveLeft()
    {
        // A slide starts only if a lane exists on that side and neither side ray meets an Obstacle
        // or ObstacleMoving; otherwise the input is ignored.
        if ((_currentTrackIndex - 1) >= 0)
        {
            GameObject raycastObj = CheckRaycastSideDir(Vector3.left);
            if (raycastObj == null)
            {
                // The collider stays off for the whole slide and is turned back on when
                // ChangingLaneAnimation or MoveForward ends it.
                _boxCollider.enabled = false;
                _currentTrackIndex--;
                // The start point is the current position, so a move issued mid-slide begins from
                // wherever the group is at that moment.
                _posStartChangeLane = _playerGroupTrf.position;
                _anim.SetBool(WALKING, true);
                _playingChangeLaneAnim = true;
                _cntChangeLaneAnim = 0f;

                SoundManager.Instance.PlaySFX(SFXType.CHANGELANE);
            }
        }

    }

    private void MoveRight()
    {
        // Upper bound is the last valid index of _trackList.
        if ((_currentTrackIndex + 1) < (_trackList.Count))
        {
            GameObject raycastObj = CheckRaycastSideDir(Vector3.right);
            if (raycastObj == null)
            {
                _boxCollider.enabled = false;
                _currentTrackIndex++;
                _posStartChangeLane = _playerGroupTrf.position;
                _anim.SetBool(WALKING, true);
                _playingChangeLaneAnim = true;
                _cntChangeLaneAnim = 0f;

                SoundManager.Instance.PlaySFX(SFXType.CHANGELANE);
            }
        }
    }

    private void ChangingLaneAnimation()
    {
        if (_playingChangeLaneAnim)
        {
            // t is elapsed time divided by 0.1 s, so after 0.05 s the group is halfway to the
            // target lane. Vector3.Lerp clamps t at 1.
            _cntChangeLaneAnim += Time.deltaTime;
            _playerGroupTrf.position = Vector3.Lerp(_posStartChangeLane, new Vector3(_trackList[_currentTrackIndex].position.x, _trackList[_currentTrackIndex].position.y, _playerGroupTrf.position.z), _cntChangeLaneAnim / _changeLaneTime);
            if (_cntChangeLaneAnim / _changeLaneTime >= 1f)
            {
                _anim.SetBool(WALKING, false);
                _playingChangeLaneAnim = false;
                // Once t reaches 1, the group is set exactly on the target track, the walk flag is
                // cleared and collisions resume.
                _playerGroupTrf.transform.position = new Vector3(_trackList[_currentTrackIndex].position.x, _trackList[_currentTrackIndex].position.y, _playerGroupTrf.position.z);
                _boxCollider.enabled = true;
            }
        }
    }

    private void MoveForward()
    {
        // A forward step during a lane move snaps straight to the target track and ends the slide,
        // turning the collider back on as the slide's end does.
        if (_playingChangeLaneAnim)
        {
            _playingChangeLaneAnim = false;
            _playerGroupTrf.transform.position = new Vector3(_trackList[_currentTrackIndex].position.x, _trackList[_currentTrackIndex].position.y, _playerGroupTrf.position.z);
            _boxCollider.enabled = true;
        }
        // Animation speed grows with the square of speedBonus while movement grows linearly; for
        // example, a bonus of 1.5 plays the walk at 2.25 speed.
        _anim.SetFloat(WALKSPEED, _player.speedBonus * _player.speedBonus);
        _anim.SetBool(WALKING, true);
        // Translate uses local space by default, so this moves _speed * speedBonus units per
        // second along this object's forward axis.
        transform.Translate(Vector3.forward * Time.deltaTime * _speed * _player.speedBonus);
    }

    private void StopMove()
    {
        _anim.SetFloat(WALKSPEED, 1f);
        _anim.SetBool(WALKING, false);
    }

    private GameObject CheckRaycastForward()
    {
        // The ray starts 1 unit above the group and runs 1.25 units along world forward. Only hits
        // tagged Obstacle count here, so ObstacleMoving objects ahead are not reported, unlike in
        // the side check.
        Ray ray = new Ray(_playerGroupTrf.position + (Vector3.up * 1), Vector3.forward);
        Debug.DrawRay(ray.origin, ray.direction, Color.red, _raycastDistanceNormal);

        RaycastHit hitResult;
        if (Physics.Raycast(ray, out hitResult, _raycastDistanceNormal))
        {
            if (hitResult.transform.CompareTag("Obstacle"))
            {
                return hitResult.transform.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first Obstacle or ObstacleMoving hit by a sideways ray from the front point,
    /// then from the back point, and null if neither ray hits one.
    /// </summary>
    private GameObject CheckRaycastSideDir(Vector3 dir)
    {
        float raycastDistance = _raycastDistance;
        // A rightward ray from the second-to-last track also gets the long reach, matching the
        // reach used on the last track. With 4 tracks, index 2 casting right uses 3, while casting
        // left uses 1.25.
        if (dir.x > 0)
            if (_currentTrackIndex == (_trackList.Count - 2))
                raycastDistance = _raycastDistanceFromRoad;

        Ray ray = new Ray(_frontPosTrf.position + (Vector3.up * 1), dir);
        Debug.DrawRay(ray.origin, ray.direction, Color.blue, raycastDistance);

        RaycastHit hitResult;
        if (Physics.Raycast(ray, out hitResult, raycastDistance))
        {
            if (hitResult.transform.CompareTag("Obstacle") || hitResult.transform.CompareTag("ObstacleMoving"))
            {
                return hitResult.transform.gameObject;
            }
        }

        // The back ray is cast only when the front ray missed or hit something with another tag.
        ray = new Ray(_backPosTrf.position + (Vector3.up * 1), dir);
        Debug.DrawRay(ray.origin, ray.direction, Color.green, raycastDistance);
        if (Physics.Raycast(ray, out hitResult, raycastDistance))
        {
            if (hitResult.transform.CompareTag("Obstacle") || hitResult.transform.CompareTag("ObstacleMoving"))
            {
                return hitResult.transform.gameObject;
            }
        }

        return null;
    }

    public void TriggerItem(GameObject itemObj)
    {
        Item item = itemObj.GetComponent<Item>();
        // An item that is no longer active is ignored, so touching it again does nothing.
        if (item.active)
        {
            _player.TriggerItem(item.itemData);
            item.Inactive();
            if (item.itemData.type == ItemData.Type.COIN)
            {
                SoundManager.Instance.PlaySFX(SFXType.COLLECTCOIN);
            }
            // After Player receives the data, the item is deactivated and handed to
            // obstacleListManager.InactiveItem.
            GameManager.Instance.obstacleListManager.InactiveItem(item);
        }
    }

    public void TriggerObstacle(GameObject obstacleObj)
    {
        BaseObstacle baseObs = obstacleObj.GetComponent<BaseObstacle>();
        // On a DIE obstacle, the body is first moved to the obstacle's z so the death plays at the
        // obstacle; then Player checks the hit the same way the forward ray does.
        if (baseObs.damageData.type == DamageData.Type.DIE)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, baseObs.transform.position.z);
        }
        _player.CheckTrigger(baseObs.damageData, baseObs.type);
    }

    public void TriggerExitObstacle(GameObject obstacleObj)
    {
        BaseObstacle baseObs = obstacleObj.GetComponent<BaseObstacle>();
        _player.CheckTriggerExit(baseObs.damageData, baseObs.type);
    }

    /// <summary>
    /// SLOW fires a stumble and holds the strange walk. STUN shows the sitting fall only for
    /// HUMANCROSS. Any other pair changes nothing; BackToNormal clears both bools.
    /// </summary>
    private void GotStatus(DamageData.Type damageType, ObstacleType type)
    {
        if (damageType == DamageData.Type.SLOW)
        {
            _anim.SetTrigger(STUMBLE);
            _anim.SetBool(STRANGEWALK, true);
        }
        else if (damageType == DamageData.Type.STUN && type == ObstacleType.HUMANCROSS)
        {
            _anim.SetBool(FALLSIT, true);
            SoundManager.Instance.PlaySFX(SFXType.HITPERSON);
        }
    }

    private void BackToNormal()
    {
        _anim.SetBool(STRANGEWALK, false);
        _anim.SetBool(FALLSIT, false);
    }

    private void ShowDieAnimation(ObstacleType type)
    {
        Debug.Log("ShowDieAnimation type:" + type);
        // Every branch below ends with the collider turned off, so no further hits register until
        // ResetPlayer.
        GameManager.Instance.cameraShaker.Shake();

        switch (type)
        {
            case ObstacleType.CARMOVING:
                SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                _anim.SetTrigger(FALLFRONT);
                // The model is flattened to 0.1 height and stretched to 1.2 depth; ResetPlayer
                // sets the scale back to 1.
                _anim.transform.localScale = new Vector3(1, 0.1f, 1.2f);
                // The unlit shader stays on the model until ResetPlayer or a character change
                // restores the standard shader.
                foreach (var material in _materialsList)
                {
                    material.shader = _unlitShader;
                }
                break;
            case ObstacleType.MOTORCYCLE:
                SoundManager.Instance.PlaySFX(SFXType.HITOBJECT);
                _anim.SetTrigger(FALLBACK);
                _anim.transform.localScale = new Vector3(1, 0.1f, 1.2f);
                foreach (var material in _materialsList)
                {
                    material.shader = _unlitShader;
                }
                break;
            case ObstacleType.DRAIN:
                _anim.SetBool(WALKING, false);
                // The model drops 1.5 units below its usual height. ResetPlayer sees that its y
                // differs from _defaultPosY and moves the player 1.5 forward before restoring the
                // height.
                _anim.transform.localPosition = new Vector3(_anim.transform.localPosition.x, _anim.transform.localPosition.y - 1.5f, _anim.transform.localPosition.z);

                SoundManager.Instance.PlaySFX(SFXType.FALLOUT);
                SoundManager.Instance.PlaySFX(SFXType.FALLOUT2);

                foreach (var particle in _particlesDeadByDrainList)
                {
                    particle.Play();
                }
                _anim.SetTrigger(FALLPIPE);
                break;
            case ObstacleType.BROKE:
                _anim.SetBool(WALKING, false);
                _anim.transform.localPosition = new Vector3(_anim.transform.localPosition.x, _anim.transform.localPosition.y - 1.5f, _anim.transform.localPosition.z);
                // Same drop and animation as the drain, without sounds or particles.
                _anim.SetTrigger(FALLPIPE);
                break;
            default:
                // The animator stays disabled until ResetPlayer enables it again.
                _anim.enabled = false;
                break;

        }
        _boxCollider.enabled = false;
    }

    private void PlayAnimationTimeOut()
    {
        _anim.SetTrigger(LOSE);
    }

    private void ResetPlayer()
    {
        // Moves the player 1.5 units forward only when the model's height was changed, as the
        // drain and broke deaths do.
        if (_defaultPosY != _anim.transform.localPosition.y)
        {
            transform.position = transform.position + (Vector3.forward * 1.5f);
        }
        _anim.transform.localPosition = new Vector3(_anim.transform.localPosition.x, _defaultPosY, _anim.transform.localPosition.z);
        // Re-enabled before the trigger fires, so RESET reaches an animator that was disabled by
        // the default death branch.
        _anim.enabled = true;
        _anim.SetTrigger(RESET);
        _anim.transform.localScale = new Vector3(1,1,1);
        foreach (var material in _materialsList)
        {
            material.shader = _standardShader;
        }
        _boxCollider.enabled = true;
    }
}
