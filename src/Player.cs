/*
 * Tracks a runner's speed bonus and timed damage status, and reports every change through public
 * UnityAction callbacks that other components subscribe to. Input calls MoveLeft, MoveRight,
 * MoveForward or StopMove. Obstacle and item hits arrive through CheckTrigger, CheckTriggerExit
 * and TriggerItem, which store the latest damage data and start a timed slow or stun. Update
 * decays the bonus while not moving and counts the status timer down, clearing the status when it
 * expires. Init reads the user profile and subscribes to the game manager's time-out event, so
 * both singletons must exist before it runs.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(PlayerView))]
public class Player : MonoBehaviour
{
    public enum Character 
    {
        DEREK, TIDA, LEE, TOM, GEORGE, JANE, ELLE, BENJAMIN, PAULA, 
        PETE, SANDY, CLOUD, KID, SHAMPOO, ELSA, ROME, MANEE, MANA,
        SRANPRAPHOOM
    }
    public UnityAction OnMoveLeft;
    public UnityAction OnMoveRight;
    public UnityAction OnMoveForward;
    public UnityAction OnMoveStop;
    public UnityAction<float, double> OnDistanceUpdate;
    public UnityAction<double> OnUpdateMoney;
    public UnityAction<DamageData.Type, ObstacleType> OnGotStatus;
    public UnityAction OnBackToNormal;
    public UnityAction<Character> OnChangeCharacter;
    public UnityAction<ObstacleType> OnDie;
    public UnityAction OnTimeOut;
    public UnityAction<int> OnUpdateSpeedBonus;
    public UnityAction OnReset;

    [SerializeField] DamageData _damageData;
    [SerializeField] float _distance;
    [SerializeField] DamageData.Type _dmgStatus;
    [SerializeField] float _statusCnt;

    [Header("Debug")]
    [SerializeField] float _speedBonus = 1f;
    [SerializeField] float _maxSpeedBonus = 2f;
    /// <summary>
    /// Set by MoveForward and cleared only by StopMove; Update decays the bonus only while this is
    /// false.
    /// </summary>
    bool _moving;
    [SerializeField] DamageData _debugDamageData;

    [Header("Settings")]
    [SerializeField] float _maxSpeedBonusOutOfStamina = 1.25f;

    public bool OutOfStamina { get; private set; }
    /// <summary>
    /// Maps the bonus from the range 1 to _maxSpeedBonus onto 0–100; with the defaults 1 and 2, a
    /// bonus of 1.5 gives (0.5 / 1) * 100 = 50.
    /// </summary>
    public int SpeedBonusPercent { get => (int)(((_speedBonus - 1f)/(_maxSpeedBonus - 1f)) * 100f); }
    public float speedBonus 
    {
        get
        {
            // While slowed, the reported speed is halved, so a stored bonus of 1.6 reads as 0.8.
            if (_dmgStatus == DamageData.Type.SLOW)
                return _speedBonus*0.5f;

            return _speedBonus;
        }
    }
    public float distance { get => _distance; }

    public void Init()
    {
        UpdateDistance(0f);
        UpdateMoney(UserData.Instance.PlayerProfile.money);
        GameManager.Instance.OnTimeOut += TimeOut;
        
        // Looks up the current character's record by ID and parses its keyName into the enum. The
        // dictionary indexer throws if the ID is missing, and Enum.Parse throws if the name
        // matches no member.
        Character characterEnum = (Character)System.Enum.Parse(typeof(Character), GameManager.Instance.CharacterDataDictByID[UserData.Instance.PlayerProfile.characterIDCurrent].keyName);
        ChangeCharacter(characterEnum);
    }

    public void SetOutOfStamina(bool input)
    {
        OutOfStamina = input;
    }

    public void MoveLeft()
    {
        // A stun blocks only sideways moves; forward movement is gated instead by the stored
        // damage data's CanMoveForward.
        if (_dmgStatus == DamageData.Type.STUN)
            return;

        if (OnMoveLeft != null)
            OnMoveLeft();
    }

    public void MoveRight()
    {
        if (_dmgStatus == DamageData.Type.STUN)
            return;

        if (OnMoveRight != null)
            OnMoveRight();
    }

    public void MoveForward()
    {
        // Forward movement goes ahead when no damage data is held or the held data allows it;
        // otherwise this call becomes a StopMove.
        if (_damageData == null || _damageData.CanMoveForward)
        {
            _moving = true;
            // A slowed player gets a fixed bonus of 1.1. Otherwise the bonus grows by 0.5 per
            // second of held input, about 0.0083 per frame at 60 fps.
            _speedBonus = _dmgStatus == DamageData.Type.SLOW ? 1.1f : _speedBonus + (Time.deltaTime * 0.5f);

            if (OnUpdateSpeedBonus != null)
                OnUpdateSpeedBonus(SpeedBonusPercent);

            // Running out of stamina lowers the ceiling to _maxSpeedBonusOutOfStamina, so with the
            // default of 1.25 a bonus of 1.8 is cut to 1.25.
            float maxSpeed = OutOfStamina ? _maxSpeedBonusOutOfStamina : _maxSpeedBonus;
            if(_speedBonus > maxSpeed)
                _speedBonus = maxSpeed;

            if (OnMoveForward != null)
                OnMoveForward();
        }
        else
        {
            StopMove();
        }
    }

    public void StopMove()
    {
        _moving = false;

        if (OnMoveStop != null)
            OnMoveStop();
    }

    public void CheckTrigger(DamageData damageData, ObstacleType type)
    {
        // The argument replaces the held data even when it is null or disabled, so MoveForward
        // always checks the latest trigger.
        _damageData = damageData;
        if (_damageData != null && _damageData.enable)
        {
            if (_damageData.type == DamageData.Type.DIE)
            {
                if(OnDie != null)
                    OnDie(type);

                if (OnUpdateSpeedBonus != null)
                    OnUpdateSpeedBonus(0);

                GameManager.Instance.GameOver(true);
            }
            else if (_damageData.type == DamageData.Type.SLOW)
            {
                // A new slow starts only when no status timer is running; a hit during an active
                // status keeps the current status and remaining time. A non-positive time is
                // reported as a configuration error.
                if (_statusCnt == 0f && _damageData.time > 0)
                {
                    _dmgStatus = _damageData.type;
                    _statusCnt = _damageData.time;
                }
                else if(_damageData.time <= 0)
                {
                    Debug.LogError("Settings damage data wrong!");
                }
            }
            else if (_damageData.type == DamageData.Type.STUN)
            {
                // Stun follows the same rule as slow: it starts only when the timer is idle and
                // the time is positive.
                if (_statusCnt == 0f && _damageData.time > 0)
                {
                    _dmgStatus = _damageData.type;
                    _statusCnt = _damageData.time;
                }
                else if (_damageData.time <= 0)
                {
                    Debug.LogError("Settings damage data wrong!");
                }
            }

            // Fires for every enabled damage data, including DIE and types without a branch above,
            // after that branch's work is done.
            if(OnGotStatus != null)
                OnGotStatus(_damageData.type, type);
        }
    }

    public void CheckTriggerExit(DamageData damageData, ObstacleType type)
    {
        // Only leaving a STOP obstacle clears the held data; for other types it stays until the
        // status timer ends. The argument must not be null.
        if (damageData.type == DamageData.Type.STOP)
        {
            _damageData = null;
        }
    }

    public void TriggerItem(ItemData itemData)
    {
        // Coins add to the profile's money, and the profile total is then re-reported. Time items
        // extend the game clock. Other item types are ignored.
        if (itemData.type == ItemData.Type.COIN)
        {
            Debug.Log("GetCoin " + itemData.amount);
            UserData.Instance.AddMoney(itemData.amount, false);
            UpdateMoney(UserData.Instance.PlayerProfile.money);
        }
        else if (itemData.type == ItemData.Type.TIME)
        {
            Debug.Log("GetTime " + itemData.amount);
            GameManager.Instance.AddTime(itemData.amount);
        }
    }

    public void TimeOut()
    {
        if(OnTimeOut != null)
            OnTimeOut();
    }

    // Update is called once per frame
    void Update()
    {
        _debugDamageData = _damageData;

        // Without forward input the bonus decays by 2 per second back to 1, so a bonus of 2.0
        // returns to 1.0 in half a second.
        if(_speedBonus > 1f && !_moving)
        {
            _speedBonus -= Time.deltaTime * 2f;
            if (_speedBonus < 1f)
            {
                _speedBonus = 1f;
            }

            if (OnUpdateSpeedBonus != null)
                OnUpdateSpeedBonus(SpeedBonusPercent);

        }
        // When the status timer runs out, slow or stun is cleared along with the stored damage
        // data, so forward movement is allowed again; a stop obstacle's data stays until it is left.
        if (_statusCnt > 0f)
        {
            _statusCnt -= Time.deltaTime;
            if (_statusCnt <= 0f)
            {
                // Setting the timer to exactly zero lets CheckTrigger's _statusCnt == 0 test start
                // a new status.
                _statusCnt = 0f;
                _dmgStatus = DamageData.Type.NONE;
                if (_damageData != null && _damageData.type != DamageData.Type.STOP)
                    _damageData = null;

                if (OnBackToNormal != null)
                    OnBackToNormal();

                Debug.Log("back to normal");
            }
        }
    }

    public void UpdateDistance(float distance)
    {
        _distance = distance;
        // Fires only while the game is playing, passing the run distance and the profile's total
        // distance plus that run distance.
        if (GameManager.Instance.isPlaying && OnDistanceUpdate != null)
            OnDistanceUpdate(_distance, UserData.Instance.PlayerProfile.totalDistance + _distance);
    }

    public void UpdateMoney(double money)
    {
        if (OnUpdateMoney != null)
            OnUpdateMoney(money);
    }

    public void ChangeCharacter(Character character)
    {
        if (OnChangeCharacter != null)
            OnChangeCharacter(character);
    }

    public void ChangeCharacterByID(string id)
    {
        // Uses the same lookup and parse as Init, but for a given ID, with the same exceptions on
        // unknown IDs or names.
        Character characterEnum = (Character)System.Enum.Parse(typeof(Character), GameManager.Instance.CharacterDataDictByID[id].keyName);
        ChangeCharacter(characterEnum);
    }

    public void ResetPlayer()
    {
        // Clears the held data and status, but leaves the speed bonus and _statusCnt unchanged, so
        // a running timer keeps counting down.
        _damageData = null;
        _dmgStatus = DamageData.Type.NONE;

        if(OnReset != null)
            OnReset();
    }
}
