/*
 * Turns the events raised by the ObstacleGenerator on the same GameObject into live obstacles, and
 * keeps a pool of inactive instances for each prefab so objects are reused rather than created
 * again. Awake attaches one handler to each of the generator's four events. Each spawn handler
 * takes the first pooled instance of its kind or instantiates the prefab, places it at a lane
 * spawn point and starts it moving. When the generator's DestroyObstacle raises
 * WillDestroyMovingObstacle, DestroyMovingObstacle stops the object, parks it under an inactive
 * root, and returns it to the pool chosen by its runtime view type and its reported type. The
 * generator picks lanes with Random.Range(0, 3), giving 0 to 2, so the top spawn list needs three
 * entries, while the bottom list needs a fourth because cars always use index 3.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity adds an ObstacleGenerator when this component is added, so the GetComponent call in Awake
/// always has a generator to subscribe to.
/// </summary>
[RequireComponent(typeof(ObstacleGenerator))]
public class ObstacleGeneratorView : MonoBehaviour
{
    /// <summary>
    /// Main behind ObstacleGenerator
    /// </summary>
    private ObstacleGenerator _obstacleGenerator;

    #region Transform Generate
    [Header("Transform Generate")]
    [SerializeField] private List<Transform> _generateTrfTopList;
    /// <summary>
    /// Spawn points for same-direction humans by lane, plus the car spawn point at index 3, so this
    /// list needs at least four entries.
    /// </summary>
    [SerializeField] private List<Transform> _generateTrfBottomList;
    /// <summary>
    /// Pooled objects wait here while inactive; the SetParent(null) call on spawn takes them back
    /// out to the scene root.
    /// </summary>
    [SerializeField] private Transform _rootInactiveObstacles;
    #endregion
    #region Prefabs
    [Header("Prefabs")]
    [SerializeField] private PrefabsData _prefabs;
    /// <summary>
    /// Serializable so the whole prefab set can be filled in the Inspector as one nested block.
    /// </summary>
    [System.Serializable]
    public class PrefabsData
    {
        /// <summary>
        /// Also used for HUMANINSTANTMOVE same-direction humans, which get this same prefab with
        /// instantMove set true.
        /// </summary>
        public HumanMoveSameDirection humanMoveSameDirect;
        public HumanMoveSameDirection humanPlayMobileSameDirect;
        public Motorcycle motorcycle;
        public Bicycle bicycle;
        /// <summary>
        /// One prefab for each Car.TypeCar, looked up by GetPrefabCarByType.
        /// </summary>
        public CarPrefabs carPF;
        /// <summary>
        /// Also used for HUMANINSTANTMOVE crossers, which get this prefab with instantMove set
        /// true.
        /// </summary>
        public HumanCross humanCross;
        public HumanCross humanPlayMobileCross;
        public ConsiderateHumanCross considerateHumanCross;
    }

    [System.Serializable]
    public class CarPrefabs
    {
        public Car blueCar;
        public Car redCar;
        public Car whiteCar;
        public Car greyCar;
        public Car blackCar;
        public Car taxi;
        public Car bus;
    }
    #endregion

    #region List Objects Unused
    /// <summary>
    /// Pools of inactive instances, one list per prefab. Spawns take element 0 and
    /// DestroyMovingObstacle appends, so instances come back into use in the order they were
    /// returned.
    /// </summary>
    private List<HumanMoveSameDirection> _humanMoveSameDirectUnuseList = new List<HumanMoveSameDirection>();
    private List<HumanMoveSameDirection> _humanPlayMobileSameDirectUnuseList = new List<HumanMoveSameDirection>();

    /// <summary>
    /// One car pool per TypeCar, chosen by GetListCarUnuseByType both when a car spawns and when it
    /// is returned.
    /// </summary>
    private List<Car> _blueCarsUnuseList = new List<Car>();
    private List<Car> _redCarsUnuseList = new List<Car>();
    private List<Car> _blackCarsUnuseList = new List<Car>();
    private List<Car> _whiteCarsUnuseList = new List<Car>();
    private List<Car> _greyCarsUnuseList = new List<Car>();
    private List<Car> _busUnuseList = new List<Car>();
    private List<Car> _taxiUnuseList = new List<Car>();


    private List<Motorcycle> _motorcycleUnuseList = new List<Motorcycle>();
    private List<Bicycle> _bicycleUnuseList = new List<Bicycle>();

    private List<HumanCross> _humanCrossUnuseList = new List<HumanCross>();
    private List<HumanCross> _humanPlayMobileCrossUnuseList = new List<HumanCross>();
    private List<ConsiderateHumanCross> _considerateHumanCrossUnuseList = new List<ConsiderateHumanCross>();
    #endregion

    private void Awake()
    {
        // Events the generator raises before these handlers are attached are skipped by its null
        // checks, so nothing is spawned for them.
        _obstacleGenerator = GetComponent<ObstacleGenerator>();

        _obstacleGenerator.WillGenHumanSameDirection += SpawnObstacleSameDirection;
        _obstacleGenerator.WillDestroyMovingObstacle += DestroyMovingObstacle;
        _obstacleGenerator.WillGenCar += SpawnCar;
        _obstacleGenerator.WillGenObstacleCross += SpawnObstacleCross;
    }

    #region Spawn Same Direction
    /// <summary>
    /// Spawn obstacle move same direction
    /// </summary>
    /// <param name="obstacle"></param>
    /// <param name="indexLane"></param>
    /// <param name="instantMove"></param>
    private void SpawnObstacleSameDirection(ObstacleGenerator.ObstacleSameDirection obstacle, int indexLane, bool instantMove)
    {
        // All three same-direction kinds are handled. For example, the generator sends
        // (HUMANINSTANTMOVE, 1, true), which spawns a plain human at bottom lane 1 with
        // instantMove true.
        switch (obstacle)
        {
            case ObstacleGenerator.ObstacleSameDirection.HUMAN:
            case ObstacleGenerator.ObstacleSameDirection.HUMANINSTANTMOVE:
                SpawnHumanSameDirection(indexLane, instantMove);
                break;
            case ObstacleGenerator.ObstacleSameDirection.HUMANPLAYMOBILE:
                SpawnHumanPlayMobileSameDirection(indexLane, instantMove);
                break;
        }
    }

    /// <summary>
    /// Spawn obstacle move to lane 
    /// </summary>
    /// <param name="obstacle"></param>
    /// <param name="indexLane"></param>
    /// <param name="instantMove"></param>
    private void SpawnObstacleCross(ObstacleGenerator.ObstacleCross obstacle, int indexLane, bool instantMove)
    {
        // Each of the six ObstacleCross values maps to one spawn method. Motorcycles, bicycles and
        // considerate humans take no instantMove flag. For HUMANPLAYMOBILE the generator always
        // sends false, because it sets the flag only for HUMANINSTANTMOVE.
        switch (obstacle)
        {
            // Instant-move crossers use the plain human-cross prefab. When destroyed they go back
            // by typeObstacle, so that prefab must report HUMAN.
            case ObstacleGenerator.ObstacleCross.HUMAN:
            case ObstacleGenerator.ObstacleCross.HUMANINSTANTMOVE:
                SpawnHumanCross(indexLane, instantMove);
                break;
            case ObstacleGenerator.ObstacleCross.MOTORCYCLE:
                SpawnMotorcycle(indexLane);
                break;
            case ObstacleGenerator.ObstacleCross.BICYCLE:
                SpawnBicycle(indexLane);
                break;
            case ObstacleGenerator.ObstacleCross.HUMANPLAYMOBILE:
                SpawnHumanPlayMobileCross(indexLane, instantMove);
                break;
            case ObstacleGenerator.ObstacleCross.CONSIDERATEHUMAN:
                SpawnConsiderateHuman(indexLane);
                break;
        }
    }

    /// <summary>
    /// Spawn consiederate human
    /// </summary>
    /// <param name="lane"></param>
    private void SpawnConsiderateHuman(int lane)
    {
        // The pool comes first: element 0 is taken and removed, and only an empty pool leads to a
        // new instance.
        ConsiderateHumanCross considerateHumanCross;
        if (_considerateHumanCrossUnuseList.Count > 0)
        {
            considerateHumanCross = _considerateHumanCrossUnuseList[0];
            _considerateHumanCrossUnuseList.Remove(considerateHumanCross);
        }
        else
        {
            considerateHumanCross = Instantiate(_prefabs.considerateHumanCross);
            // Only a new instance's view is given the generator; a pooled instance keeps the
            // reference it received when it was first created.
            ConsiderateHumanCrossView considerateHumanCrossView = considerateHumanCross.GetComponent<ConsiderateHumanCrossView>();
            considerateHumanCrossView.SetMainObstacleGenerator(_obstacleGenerator);
        }

        // Crossing obstacles start at the top spawn point of their lane. The world position set
        // here survives the SetParent(null) below, because that overload keeps world position.
        considerateHumanCross.transform.position = _generateTrfTopList[lane].position;
        considerateHumanCross.transform.rotation = new Quaternion(0, 180, 0, 0);
        // Lifts a reused instance out of the inactive root and back to the scene root.
        considerateHumanCross.transform.SetParent(null);
        considerateHumanCross.currentLane = lane;
        // Activation comes before RandomModel, SetAlive and Move. In Unity an inactive object runs
        // no Update and cannot start coroutines.
        considerateHumanCross.gameObject.SetActive(true);
        // These calls run on every spawn, whether the instance is new or taken from the pool.
        considerateHumanCross.RandomModel();
        considerateHumanCross.SetAlive();
        considerateHumanCross.Move();
    }

    /// <summary>
    /// Spawn bicyclce
    /// </summary>
    /// <param name="lane"></param>
    private void SpawnBicycle(int lane)
    {
        // Same pool-or-create steps as SpawnConsiderateHuman, but with no RandomModel call and no
        // instantMove flag.
        Bicycle bicycle;
        if (_bicycleUnuseList.Count > 0)
        {
            bicycle = _bicycleUnuseList[0];
            _bicycleUnuseList.Remove(bicycle);
        }
        else
        {
            bicycle = Instantiate(_prefabs.bicycle);
            BicycleView bicycleView = bicycle.GetComponent<BicycleView>();
            bicycleView.SetMainObstacleGenerator(_obstacleGenerator);
        }

        bicycle.transform.position = _generateTrfTopList[lane].position;
        bicycle.transform.rotation = new Quaternion(0, 180, 0, 0);
        bicycle.transform.SetParent(null);
        bicycle.currentLane = lane;
        bicycle.gameObject.SetActive(true);
        bicycle.SetAlive();
        bicycle.Move();
    }

    /// <summary>
    /// Spawn motorcyle
    /// </summary>
    /// <param name="lane"></param>
    private void SpawnMotorcycle(int lane)
    {
        // Same steps as SpawnBicycle, using the motorcycle prefab and pool.
        Motorcycle motorcycle;
        if (_motorcycleUnuseList.Count > 0)
        {
            motorcycle = _motorcycleUnuseList[0];
            _motorcycleUnuseList.Remove(motorcycle);
        }
        else
        {
            motorcycle = Instantiate(_prefabs.motorcycle);
            MotorcycleView motorcycleView = motorcycle.GetComponent<MotorcycleView>();
            motorcycleView.SetMainObstacleGenerator(_obstacleGenerator);
        }

        motorcycle.transform.position = _generateTrfTopList[lane].position;
        motorcycle.transform.rotation = new Quaternion(0, 180, 0, 0);
        motorcycle.transform.SetParent(null);
        motorcycle.currentLane = lane;
        motorcycle.gameObject.SetActive(true);
        motorcycle.SetAlive();
        motorcycle.Move();
    }

    /// <summary>
    /// Spawn human cross
    /// </summary>
    /// <param name="lane"></param>
    private void SpawnHumanCross(int lane, bool instantMove)
    {
        // Serves both HUMAN and HUMANINSTANTMOVE crossers; the flag passed in is the only
        // difference between them here.
        HumanCross humanCross;
        if (_humanCrossUnuseList.Count > 0)
        {
            humanCross = _humanCrossUnuseList[0];
            _humanCrossUnuseList.Remove(humanCross);
        }
        else
        {
            humanCross = Instantiate(_prefabs.humanCross);
            HumanCrossView humanCrossView = humanCross.GetComponent<HumanCrossView>();
            humanCrossView.SetMainObstacleGenerator(_obstacleGenerator);
        }

        humanCross.transform.position = _generateTrfTopList[lane].position;
        humanCross.transform.rotation = new Quaternion(0, 180, 0, 0);
        humanCross.transform.SetParent(null);
        // The flag is set on every spawn, so a pooled instance that last crossed as instant-move
        // is set back to false when it is reused as a plain crosser.
        humanCross.instantMove = instantMove;
        humanCross.currentLane = lane;
        humanCross.gameObject.SetActive(true);
        humanCross.RandomModel();
        humanCross.SetAlive();
        humanCross.Move();
    }

    /// <summary>
    /// Spawn human play mobile cross
    /// </summary>
    /// <param name="lane"></param>
    private void SpawnHumanPlayMobileCross(int lane, bool instantMove)
    {
        // Same steps as SpawnHumanCross, but with the play mobile prefab and pool.
        // DestroyMovingObstacle sends every HumanCross that does not report HUMAN to this pool, so
        // this prefab must not report HUMAN.
        HumanCross humanCross;
        if (_humanPlayMobileCrossUnuseList.Count > 0)
        {
            humanCross = _humanPlayMobileCrossUnuseList[0];
            _humanPlayMobileCrossUnuseList.Remove(humanCross);
        }
        else
        {
            humanCross = Instantiate(_prefabs.humanPlayMobileCross);
            HumanCrossView humanCrossView = humanCross.GetComponent<HumanCrossView>();
            humanCrossView.SetMainObstacleGenerator(_obstacleGenerator);
        }

        humanCross.transform.position = _generateTrfTopList[lane].position;
        humanCross.transform.rotation = new Quaternion(0, 180, 0, 0);
        humanCross.transform.SetParent(null);
        humanCross.instantMove = instantMove;
        humanCross.currentLane = lane;
        humanCross.gameObject.SetActive(true);
        humanCross.RandomModel();
        humanCross.SetAlive();
        humanCross.Move();
    }

    /// <summary>
    /// Spawn human move same direction
    /// </summary>
    /// <param name="lane"></param>
    private void SpawnHumanSameDirection(int lane, bool instantMove)
    {
        // Same-direction humans start at the bottom spawn point of their lane. Unlike crossers,
        // they are given no rotation here.
        HumanMoveSameDirection human;
        if (_humanMoveSameDirectUnuseList.Count > 0)
        {
            human = _humanMoveSameDirectUnuseList[0];
            _humanMoveSameDirectUnuseList.Remove(human);
        }
        else
        {
            human = Instantiate(_prefabs.humanMoveSameDirect);
            HumanMoveSameDirectionView humanView = human.GetComponent<HumanMoveSameDirectionView>();
            humanView.SetMainObstacleGenerator(_obstacleGenerator);
        }

        human.transform.position = _generateTrfBottomList[lane].position;
        human.currentLane = lane;
        human.instantMove = instantMove;
        human.transform.SetParent(null);
        human.gameObject.SetActive(true);
        human.RandomModel();
        human.SetAlive();
        human.Move();
    }

    /// <summary>
    /// Spawn human play mobile move same direction
    /// </summary>
    /// <param name="lane"></param>
    private void SpawnHumanPlayMobileSameDirection(int lane, bool instantMove)
    {
        // DestroyMovingObstacle sends any HumanMoveSameDirection whose typeObstacle is not HUMAN
        // to this pool. The plain prefab must therefore report HUMAN, and this one must not.
        HumanMoveSameDirection human;
        if (_humanPlayMobileSameDirectUnuseList.Count > 0)
        {
            human = _humanPlayMobileSameDirectUnuseList[0];
            _humanPlayMobileSameDirectUnuseList.Remove(human);
        }
        else
        {
            human = Instantiate(_prefabs.humanPlayMobileSameDirect);
            HumanMoveSameDirectionView humanView = human.GetComponent<HumanMoveSameDirectionView>();
            humanView.SetMainObstacleGenerator(_obstacleGenerator);
        }

        human.transform.position = _generateTrfBottomList[lane].position;
        human.currentLane = lane;
        human.transform.SetParent(null);
        human.instantMove = instantMove;
        human.gameObject.SetActive(true);
        human.RandomModel();
        human.SetAlive();
        human.Move();
    }
    #endregion

    #region Car
    /// <summary>
    /// Spawn car same direction
    /// </summary>
    /// <param name="type"></param>
    private void SpawnCar(Car.TypeCar type)
    {
        Car car;
        // On spawn the pool is picked by the requested type, but on return it is picked by
        // car.Car.typeCar. Each car prefab's typeCar must match its slot in CarPrefabs, or its
        // instances end up in another type's pool.
        List<Car> carUnuseList = GetListCarUnuseByType(type);

        if (carUnuseList.Count > 0)
        {
            car = carUnuseList[0];
            carUnuseList.Remove(car);
        }
        else
        {
            car = Instantiate(GetPrefabCarByType(type));
            CarView carView = car.GetComponent<CarView>();
            carView.SetMainObstacleGenerator(_obstacleGenerator);
        }

        // Cars ignore lanes 0 to 2: they always start at bottom spawn index 3 with currentLane 3.
        // Unlike the other obstacles, they get no RandomModel or SetAlive call.
        car.transform.position = _generateTrfBottomList[3].position;
        car.currentLane = 3;
        car.transform.SetParent(null);
        car.gameObject.SetActive(true);
        car.Move();
    }

    /// <summary>
    /// Get prefab of Car with TypeCar
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private Car GetPrefabCarByType(Car.TypeCar type)
    {
        // Covers all seven types held in the generator's car list; an unmatched value logs an
        // error and returns null.
        switch (type)
        {
            case Car.TypeCar.BLUE:
                return _prefabs.carPF.blueCar;
            case Car.TypeCar.RED:
                return _prefabs.carPF.redCar;
            case Car.TypeCar.WHITE:
                return _prefabs.carPF.whiteCar;
            case Car.TypeCar.GREY:
                return _prefabs.carPF.greyCar;
            case Car.TypeCar.BLACK:
                return _prefabs.carPF.blackCar;
            case Car.TypeCar.BUS:
                return _prefabs.carPF.bus;
            case Car.TypeCar.TAXI:
                return _prefabs.carPF.taxi;
        }
        Debug.LogError("Not found type in cases : " + type);
        return null;
    }

    /// <summary>
    /// Get list unuse of car with TypeCar
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private List<Car> GetListCarUnuseByType(Car.TypeCar type)
    {
        // Same mapping as GetPrefabCarByType, but to the pool list; an unmatched value logs an
        // error and returns null.
        switch (type)
        {
            case Car.TypeCar.BLUE:
                return _blueCarsUnuseList;
            case Car.TypeCar.RED:
                return _redCarsUnuseList;
            case Car.TypeCar.WHITE:
                return _whiteCarsUnuseList;
            case Car.TypeCar.GREY:
                return _greyCarsUnuseList;
            case Car.TypeCar.BLACK:
                return _blackCarsUnuseList;
            case Car.TypeCar.BUS:
                return _busUnuseList;
            case Car.TypeCar.TAXI:
                return _taxiUnuseList;
        }
        Debug.LogError("Not found type in cases : " + type);
        return null;
    }
    #endregion

    #region Destroy
    /// <summary>
    /// Destroy moving Obstacle
    /// </summary>
    /// <param name="baseMovingObstacle"></param>
    private void DestroyMovingObstacle(BaseMovingObstacle baseMovingObstacle)
    {
        // Dispatch compares the exact runtime type, not an is-check. An object whose view is a
        // subclass of one of these six views matches no branch, so it is neither deactivated nor
        // pooled.
        var typeObject = baseMovingObstacle.GetType();
        if (typeObject == typeof(HumanMoveSameDirectionView))
        {
            // The view passed in is cast back to its concrete class, and the model it holds is
            // what goes into the pool, because the spawn methods work on models. StopMove runs
            // first. The SetParent overload with true keeps the world position while the object is
            // parked under the inactive root.
            HumanMoveSameDirectionView human = (HumanMoveSameDirectionView)baseMovingObstacle;
            human.humanMoveSameDirection.StopMove();
            human.transform.SetParent(_rootInactiveObstacles, true);
            human.gameObject.SetActive(false);
            // HUMANINSTANTMOVE humans also came from the plain prefab, so that prefab must report
            // HUMAN whatever flag it was spawned with, or it is pooled with the play mobile
            // humans.
            if (human.humanMoveSameDirection.typeObstacle == ObstacleGenerator.ObstacleSameDirection.HUMAN)
            {
                _humanMoveSameDirectUnuseList.Add(human.humanMoveSameDirection);
            }
            else
            {
                _humanPlayMobileSameDirectUnuseList.Add(human.humanMoveSameDirection);
            }
        }
        else if (typeObject == typeof(CarView))
        {
            CarView car = (CarView)baseMovingObstacle;
            car.Car.StopMove();
            car.transform.SetParent(_rootInactiveObstacles, true);
            car.gameObject.SetActive(false);
            // The pool is chosen by the car's own typeCar, not by the type that was requested when
            // it spawned.
            GetListCarUnuseByType(car.Car.typeCar).Add(car.Car);
        }
        else if (typeObject == typeof(MotorcycleView))
        {
            // Motorcycles, bicycles and considerate humans each have one prefab and one pool, so
            // their branches need no type check before pooling.
            MotorcycleView motorcycle = (MotorcycleView)baseMovingObstacle;
            motorcycle.Motorcycle.StopMove();
            motorcycle.transform.SetParent(_rootInactiveObstacles, true);
            motorcycle.gameObject.SetActive(false);
            _motorcycleUnuseList.Add(motorcycle.Motorcycle);
        }
        else if (typeObject == typeof(HumanCrossView))
        {
            HumanCrossView humanCross = (HumanCrossView)baseMovingObstacle;
            humanCross.HumanCross.StopMove();
            humanCross.transform.SetParent(_rootInactiveObstacles, true);
            humanCross.gameObject.SetActive(false);
            // Only HUMAN returns to the plain human-cross pool, and every other type goes to the
            // play mobile pool. This split has to match which prefab each type comes from.
            if (humanCross.HumanCross.typeObstacle == ObstacleGenerator.ObstacleCross.HUMAN)
            {
                _humanCrossUnuseList.Add(humanCross.HumanCross);
            }
            else
            {
                _humanPlayMobileCrossUnuseList.Add(humanCross.HumanCross);
            }
        }
        else if (typeObject == typeof(BicycleView))
        {
            BicycleView bicycle = (BicycleView)baseMovingObstacle;
            bicycle.Bicycle.StopMove();
            bicycle.transform.SetParent(_rootInactiveObstacles, true);
            bicycle.gameObject.SetActive(false);
            _bicycleUnuseList.Add(bicycle.Bicycle);
        }
        else if (typeObject == typeof(ConsiderateHumanCrossView))
        {
            ConsiderateHumanCrossView considerateHumanCross = (ConsiderateHumanCrossView)baseMovingObstacle;
            considerateHumanCross.ConsiderateHumanCross.StopMove();
            considerateHumanCross.transform.SetParent(_rootInactiveObstacles, true);
            considerateHumanCross.gameObject.SetActive(false);
            _considerateHumanCrossUnuseList.Add(considerateHumanCross.ConsiderateHumanCross);
        }
    }
    #endregion
}
