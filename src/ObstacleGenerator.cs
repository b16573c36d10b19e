using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Generate obstacles
/// </summary>
public class ObstacleGenerator : MonoBehaviour
{
    #region Action / Events
    /// <summary>
    /// Event will be called to generate a obstacle moving same direction
    /// </summary>
    public UnityAction<ObstacleSameDirection, int, bool> WillGenHumanSameDirection;
    /// <summary>
    /// Event will be called to destroy a obstacle
    /// </summary>
    public UnityAction<BaseMovingObstacle> WillDestroyMovingObstacle;
    /// <summary>
    /// Event will be called to generate a car
    /// </summary>
    public UnityAction<Car.TypeCar> WillGenCar;
    /// <summary>
    /// Event will be called to generate a obstacle cross
    /// </summary>
    public UnityAction<ObstacleCross, int, bool> WillGenObstacleCross;
    #endregion

    #region Fields
    /// <summary>
    /// The opportunity for generating human to go same direct
    /// </summary>
    private bool _needGenHumanSameDirect;
    /// <summary>
    /// The running loop that generates humans to go same direct
    /// </summary>
    private Coroutine _generateHumanSameDirectCoroutine;
    /// <summary>
    /// The opportunity for generating car to go same direct
    /// </summary>
    private bool _needGenCar;
    /// <summary>
    /// The opportunity for generating opportunity cross
    /// </summary>
    private bool _needGenObstacleCross;
    #endregion
    #region Serialized Fields
    #region Car
    [Header("Settings")]
    [Header("Car")]
    /// <summary>
    /// The min time for generate a car
    /// </summary>
    [SerializeField] private float _minTimeGenCar = 1;
    /// <summary>
    /// The max time for generate a car
    /// </summary>
    [SerializeField] private float _maxTimeGenCar = 10;
    #endregion
    #region HumanSameDirection
    [Space(1)]
    [Header("Human Same Direct")]
    /// <summary>
    /// The min time for generate a obstacle moving on same direction
    /// </summary>
    [SerializeField] private float _minTimeGenHumanSameDirect = 2;
    /// <summary>
    /// The max time for generate a obstacle moving on same direction
    /// </summary>
    [SerializeField] private float _maxTimeGenHumanSameDirect = 5;
    [Header("Opportunity for generating obstacles same direction")]
    /// <summary>
    /// The opportunity for generating humans move same direction
    /// </summary>
    [SerializeField] private float _chanceOfGenHumanSameDirect = 0.6f;
    /// <summary>
    /// The opportunity for generating human play moblie same direction
    /// </summary>
    [SerializeField] private float _chanceOfGenHumanPlayMobileSameDirect = 0.4f;
    /// <summary>
    /// The opportunity for generating human instant move same direction
    /// </summary>
    [SerializeField] private float _chanceOfGenHumanInstantMoveSameDirect = 0.2f;
    #endregion
    #region ObstacleCross
    [Space(1)]
    [Header("Obstacles Cross")]
    /// <summary>
    /// The min time for generate a obstacle forward across the road
    /// </summary>
    [SerializeField] private float _minTimeGenObstacleCross = 2;
    /// <summary>
    /// The max time for generate a obstacle forward across the road
    /// </summary>
    [SerializeField] private float _maxTimeGenObstacleCross = 5;
    [Space(5)]
    [Header("Opportunity for Random obstacles type")]
    /// <summary>
    /// The opportunity for generating a stun type obstacle cross
    /// </summary>
    [SerializeField] private float _chanceOfGenTypeStunCross;
    /// <summary>
    /// The opportunity for generating a lethal type obstacle cross
    /// </summary>
    [SerializeField] private float _chanceOfGenTypeLethalCross;

    #region Stun
    [Header("Opportunity for generating obstacles cross")]
    [Tooltip("The opportunity for generating obstacles cross then should be a total sum equal to 1 (100%)")]
    [Space(2)]
    [Header("Stun")]
    /// <summary>
    /// The opportunity for generating a human cross
    /// </summary>
    [SerializeField] private float _chanceOfGenHumanCross = 0.6f;
    /// <summary>
    /// The opportunity for generating play mobile human cross
    /// </summary>
    [SerializeField] private float _chanceOfGenHumanPlayMobileCross = 0.15f;
    /// <summary>
    /// The opportunity for generating a considerate human cross
    /// </summary>
    [SerializeField] private float _chanceOfGenConsiderateHumanCross = 0.15f;
    /// <summary>
    /// The opportunity for generating a instant move human cross
    /// </summary>
    [SerializeField] private float _chanceOfGenHumanInstantMoveCross = 0.1f;
    #endregion
    #region Lethal
    [Header("Lethal")]
    /// <summary>
    /// The opportunity for generating motorcycle
    /// </summary>
    [SerializeField] private float _chanceOfGenMotorcycle = 0.8f;
    /// <summary>
    /// The opportunity for generating bicycle
    /// </summary>
    [SerializeField] private float _chanceOfGenBicycle = 0.2f;
    #endregion
    #endregion

    #region Debugs
    [Header("Debugs")]
    [SerializeField] private float _minTimeGenHumanSameDirectDebug;
    [SerializeField] private float _maxTimeGenHumanSameDirectDebug;
    [Space(2)]
    [SerializeField] private float _minTimeGenHumanCrossDebug;
    [SerializeField] private float _maxTimeGenHumanCrossDebug;
    #endregion
    #endregion

    #region Class & enums
    /// <summary>
    /// The view's cross switch covers every value here. A new value needs a case there, otherwise
    /// nothing spawns for it.
    /// </summary>
    public enum ObstacleCross
    {
        HUMAN,
        MOTORCYCLE,
        BICYCLE,
        HUMANPLAYMOBILE,
        HUMANINSTANTMOVE,
        CONSIDERATEHUMAN
    }

    /// <summary>
    /// The enum type generate obstacle moving on same cross direction
    /// </summary>
    public enum ObstacleSameDirection
    {
        HUMAN,
        HUMANPLAYMOBILE,
        HUMANINSTANTMOVE
    }
    #endregion

    #region List type car
    /// <summary>
    /// The car picker draws uniformly from this list. Every entry also needs a case in the view's
    /// prefab and pool lookups.
    /// </summary>
    private List<Car.TypeCar> _typeCarList = new List<Car.TypeCar>() {
        Car.TypeCar.BLACK,
        Car.TypeCar.BLUE,
        Car.TypeCar.BUS,
        Car.TypeCar.GREY,
        Car.TypeCar.RED,
        Car.TypeCar.TAXI,
        Car.TypeCar.WHITE
    };
    #endregion

    /// <summary>
    /// Init
    /// </summary>
    public void Init()
    {
        // Each call starts one independent coroutine loop. Calling Init twice doubles the spawn
        // rate of every obstacle kind.
        GenerateHumanSameDirection();
        GenerateCar();
        GenerateObstacleCross();
    }

    #region ObstacleCross
    /// <summary>
    /// Start the generate obstacle cross
    /// </summary>
    private void GenerateObstacleCross()
    {
        _needGenObstacleCross = true;
        StartCoroutine(StartGenerateObstacleCross());
    }

    /// <summary>
    /// Start the generate obstacle cross
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartGenerateObstacleCross()
    {
        // The loop runs until _needGenObstacleCross is cleared. Init is the only place that sets
        // it here, and calling Init again starts a second coroutine alongside the first.
        while (_needGenObstacleCross)
        {
            // Interval bounds are divided by speedBonus, so a faster player gets crossing
            // obstacles more often. With min 2, max 5 and speedBonus 2, the wait is drawn from 1
            // to 2.5 seconds. A speedBonus of zero would make both bounds infinite.
            float minTimeGen = _minTimeGenObstacleCross / GameManager.Instance.player.speedBonus;
            float maxTimeGen = _maxTimeGenObstacleCross / GameManager.Instance.player.speedBonus;
            _minTimeGenHumanCrossDebug = minTimeGen;
            _maxTimeGenHumanCrossDebug = maxTimeGen;
            float timeNextGenerate = UnityEngine.Random.Range(minTimeGen, maxTimeGen);
            // The type and lane are drawn after the wait, so they use the chances as they stand
            // when the obstacle appears.
            yield return new WaitForSeconds(timeNextGenerate);
            var obstacleCross = GetRandomObstacleCross();
            bool instantMove = obstacleCross == ObstacleCross.HUMANINSTANTMOVE;
            // Lanes are drawn from 0 to 2, because the integer Range excludes its upper bound. The
            // view indexes its spawn point lists with this value, so those lists need at least
            // three entries.
            var lane = UnityEngine.Random.Range(0, 3);
            if (WillGenObstacleCross != null)
                WillGenObstacleCross(obstacleCross, lane, instantMove);
            // Yields one extra frame after each spawn before the next interval is computed.
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Get new obstacle cross with chance for generating a lethal and stun obstacle
    /// </summary>
    private ObstacleCross GetRandomObstacleCross()
    {
        var random = UnityEngine.Random.value;
        var sum = _chanceOfGenTypeStunCross;
        var typeLethalCross = _chanceOfGenTypeLethalCross + _chanceOfGenTypeStunCross;
        // Stun versus lethal uses only the stun chance. A roll at or below it picks a stun
        // obstacle, and anything above picks a lethal one, so the lethal chance only matters as
        // the remainder. Both chances default to 0, and Random.value can return exactly 0, so a
        // roll of 0 still picks stun.
        if (random <= sum)
            return GetRandomObstacleStunCross();
        else
            return GetRandomObstacleLethalCross();
    }

    /// <summary>
    /// Get new obstacle cross with type lethal base on opportunity for chance
    /// </summary>
    private ObstacleCross GetRandomObstacleLethalCross()
    {
        var random = UnityEngine.Random.value;
        var sumMoto = _chanceOfGenMotorcycle;
        var sumBike = _chanceOfGenMotorcycle + _chanceOfGenBicycle;

        // Only the motorcycle chance is compared. With the default 0.8, rolls up to 0.8 give a
        // motorcycle and the rest give a bicycle, whatever the bicycle chance is set to.
        if (random <= sumMoto)
            return ObstacleCross.MOTORCYCLE;
        else
            return ObstacleCross.BICYCLE;
    }

    /// <summary>
    /// Get new obstacle cross with type stun base on opportunity for chance
    /// </summary>
    private ObstacleCross GetRandomObstacleStunCross()
    {
        var random = UnityEngine.Random.value;
        var sumNormalHuman = _chanceOfGenHumanCross;
        var sumPlayMobile = _chanceOfGenHumanCross + _chanceOfGenHumanPlayMobileCross;
        var sumInstantMove = _chanceOfGenHumanCross + _chanceOfGenHumanPlayMobileCross + _chanceOfGenHumanInstantMoveCross;
        var sumConsiderate = _chanceOfGenHumanCross + _chanceOfGenHumanPlayMobileCross + _chanceOfGenHumanInstantMoveCross + _chanceOfGenConsiderateHumanCross;

        // The thresholds are cumulative in the order human, play mobile, instant move. With the
        // defaults they are 0.6, 0.75 and 0.85, so considerate takes the remaining 0.15.
        // Considerate is the fallback, so its own chance does not change the outcome.
        if (random <= sumNormalHuman)
            return ObstacleCross.HUMAN;
        else if (random <= sumPlayMobile)
            return ObstacleCross.HUMANPLAYMOBILE;
        else if (random <= sumInstantMove)
            return ObstacleCross.HUMANINSTANTMOVE;
        else
            return ObstacleCross.CONSIDERATEHUMAN;
    }
    #endregion

    #region Car
    /// <summary>
    /// Start the generate cars
    /// </summary>
    private void GenerateCar()
    {
        _needGenCar = true;
        StartCoroutine(StartGenerateCar());
    }

    /// <summary>
    /// Start generate car
    /// </summary>
    private IEnumerator StartGenerateCar()
    {
        while (_needGenCar)
        {
            // Car intervals are not scaled by speedBonus, unlike the two human loops.
            float timeNextGenerate = UnityEngine.Random.Range(_minTimeGenCar, _maxTimeGenCar);
            // The car type and interval are drawn before the wait, so the type is fixed for the
            // whole delay. The integer Range excludes Count, so every entry in _typeCarList can be
            // picked.
            var indexTypeCar = UnityEngine.Random.Range(0, _typeCarList.Count);
            var type = _typeCarList[indexTypeCar];
            yield return new WaitForSeconds(timeNextGenerate);
            if (WillGenCar != null)
                WillGenCar(type);
            yield return null;
        }
        yield return null;
    }
    #endregion

    #region Obstacle Same Direction
    /// <summary>
    /// Start generate humanSameDirection
    /// </summary>
    public void GenerateHumanSameDirection()
    {
        // Setting the flag before starting keeps the first loop check true. A loop that
        // StopGenerateHumanSameDirection has asked to end is stopped here, so it cannot see the
        // flag true again and keep running beside the new one.
        if (!_needGenHumanSameDirect && _generateHumanSameDirectCoroutine != null)
            StopCoroutine(_generateHumanSameDirectCoroutine);
        _needGenHumanSameDirect = true;
        _generateHumanSameDirectCoroutine = StartCoroutine(StartGenerateHumanSameDirection());
    }

    /// <summary>
    /// Stop generate human same direction
    /// </summary>
    public void StopGenerateHumanSameDirection()
    {
        // Only ends the loop at its next check, so an obstacle whose wait has already started is
        // still spawned.
        _needGenHumanSameDirect = false;
    }

    /// <summary>
    /// Start generate human same direction
    /// </summary>
    private IEnumerator StartGenerateHumanSameDirection()
    {
        while (_needGenHumanSameDirect)
        {
            // Here the bounds are multiplied by speedBonus, not divided as in the cross loop. With
            // min 2, max 5 and speedBonus 2, the wait is drawn from 4 to 10 seconds.
            float minTimeGen = _minTimeGenHumanSameDirect * GameManager.Instance.player.speedBonus;
            float maxTimeGen = _maxTimeGenHumanSameDirect * GameManager.Instance.player.speedBonus;
            _minTimeGenHumanSameDirectDebug = minTimeGen;
            _maxTimeGenHumanSameDirectDebug = maxTimeGen;
            float timeNextGenerate = UnityEngine.Random.Range(minTimeGen, maxTimeGen);
            var lane = UnityEngine.Random.Range(0, 3);
            ObstacleSameDirection obstacle = GetRandomObstacleSameDirection();
            bool instantMove = obstacle == ObstacleSameDirection.HUMANINSTANTMOVE;
            yield return new WaitForSeconds(timeNextGenerate);
            if (WillGenHumanSameDirection != null)
                WillGenHumanSameDirection(obstacle, lane, instantMove);
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Get new ObstacleSameDirection with a random type and chance base on setting
    /// </summary>
    private ObstacleSameDirection GetRandomObstacleSameDirection()
    {
        var random = UnityEngine.Random.value;
        var sumOfHuman = _chanceOfGenHumanSameDirect;
        var sumOfPlayMobile = _chanceOfGenHumanPlayMobileSameDirect + _chanceOfGenHumanSameDirect;
        var sumOfInstantMove = _chanceOfGenHumanInstantMoveSameDirect + _chanceOfGenHumanPlayMobileSameDirect + _chanceOfGenHumanSameDirect;
        // The thresholds are cumulative. With the defaults they are 0.6 and 1.0, so instant move
        // is only reached if the first two chances sum to less than 1. The comparisons here are
        // strict, while the cross pickers use <=.
        if (random < sumOfHuman)
            return ObstacleSameDirection.HUMAN;
        else if (random < sumOfPlayMobile)
            return ObstacleSameDirection.HUMANPLAYMOBILE;
        else
            return ObstacleSameDirection.HUMANINSTANTMOVE;
    }
    #endregion

    /// <summary>
    /// Active event destroy
    /// </summary>
    /// <param name="baseMovingObstacle"></param>
    public void DestroyObstacle(BaseMovingObstacle baseMovingObstacle)
    {
        // Handlers run synchronously. With no subscriber the obstacle is left as it is.
        if (WillDestroyMovingObstacle != null)
            WillDestroyMovingObstacle(baseMovingObstacle);
    }
}
