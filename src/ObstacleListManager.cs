/*
 * Pools and hands out the level's pieces: obstacles, road segments, bar footpaths and buildings.
 * Init must run first, because it fills the lookup dictionaries that the getters index without
 * checks. Each getter scans its inactive list for a matching instance, removes and activates it,
 * and otherwise instantiates a prefab. The matching Inactive method deactivates a piece and
 * appends it back to that list, so callers return pieces there instead of destroying them. Random
 * choices use weighted thresholds, countdowns that make special roads and caged footpaths appear
 * every few calls, and per-type cooldowns that keep a building type from repeating soon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ObstacleListManager : MonoBehaviour
{

    /// <summary>
    /// Shared by every instance; when true, RandomBuilding only hands out SIMPLEWALL buildings of
    /// the very-small size and ignores the remaining gap and the cooldowns.
    /// </summary>
    public static bool lowPolyMode = false;
    /// <summary>
    /// Invoked with each building RandomBuilding returns, whether reused from the pool or newly
    /// instantiated.
    /// </summary>
    public UnityAction<Building> OnGenerateBuilding;

    [Header("Obstacle")]
    [SerializeField]
    private List<BaseObstacle> _prefabList = new List<BaseObstacle>();
    [SerializeField]
    private List<BaseObstacle> _normalObstaclePrefabList = new List<BaseObstacle>();
    [SerializeField]
    private List<Material> _obstacleMaterialList = new List<Material>();

    [SerializeField]
    private Transform _obstacleGroupTrf;
    /// <summary>
    /// Pool of deactivated obstacles; GetObstacleByType takes the first entry of the requested
    /// type, and InactiveObstacle adds entries back.
    /// </summary>
    [SerializeField]
    private List<BaseObstacle> _inactiveList = new List<BaseObstacle>();

    [SerializeField]
    private int _minDelayPuddle = 10;
    [SerializeField]
    private int _maxDelayPuddle = 20;


    [Space(20)]
    [Header("Road")]
    [SerializeField]
    private int _minRandomSpecialRoad = 5;
    [SerializeField]
    private int _maxRandomSpecialRoad = 11;
    /// <summary>
    /// Countdown to the next special road; starting at -1 makes the first RandomRoad call draw a
    /// fresh count.
    /// </summary>
    private int _cntRandomSpecialRoad = -1;
    [SerializeField]
    private List<Transform> _roadPrefabList = new List<Transform>();
    [SerializeField]
    private List<Transform> _inactiveRoadList = new List<Transform>();

    [Header("BarFootpath")]
    [SerializeField]
    private int _minRandomBarfootpathWithCage = 10;
    [SerializeField]
    private int _maxRandomBarfootpathWithCage = 21;
    /// <summary>
    /// Countdown to the next caged bar footpath, handled like _cntRandomSpecialRoad; -1 forces a
    /// draw on the first call.
    /// </summary>
    private int _cntRandomBarfootpathWithCage = -1;
    [SerializeField]
    private List<Transform> _barfootpathPrefabList = new List<Transform>();
    [SerializeField]
    private List<Transform> _barfootpathWithCagePrefabList = new List<Transform>();
    [SerializeField]
    private List<Transform> _inactiveBarfootpathList = new List<Transform>();
    [SerializeField]
    private List<Transform> _inactiveBarfootpathWithCageList = new List<Transform>();





    [Header("Building")]
    [SerializeField]
    private List<BuildingDelayData> _buildingDelayList = new List<BuildingDelayData>();

    [SerializeField]
    private List<Building> _buildingPrefabList = new List<Building>();
    [SerializeField]
    private List<Building> _inactiveBuildingList = new List<Building>();
    Dictionary<BuildingType, BuildingDelayData> _buildingTypToDelayDataDict = new Dictionary<BuildingType, BuildingDelayData>();
    /// <summary>
    /// Filled by Init: building gap cast to int, then building type, mapped to the prefabs of that
    /// size and type.
    /// </summary>
    Dictionary<int, Dictionary<BuildingType, List<Building>>> _sizeToBuildingTypeToPrefabDict = new Dictionary<int, Dictionary<BuildingType, List<Building>>>();
    /// <summary>
    /// Filled by Init: for each gap size, the distinct building types that have prefabs of that
    /// size; RandomSize picks from it.
    /// </summary>
    Dictionary<int, List<BuildingType>> _sizeToBuildingTypeList = new Dictionary<int, List<BuildingType>>();
    /// <summary>
    /// Gap sizes RandomBuilding chooses between; RandomSize needs prefabs whose gap casts to these
    /// exact values, or its dictionary lookups throw.
    /// </summary>
    readonly int _buildingLargeSize = 36;
    readonly int _buildingMediumSize = 18;
    readonly int _buildingSmallSize = 12;
    readonly int _buildingVerySmallSize = 6;

    Dictionary<ObstacleType, BaseObstacle> _typeToObstaclePrefabDict = new Dictionary<ObstacleType, BaseObstacle>();

    [Header("Settings")]
    [Header("Chance Footpath Lane")]
    [SerializeField]
    private float _chanceObstacleTypeStickFootpath = 0.7f;
    [SerializeField]
    private float _chanceObstacleTypeSlowFootpath = 0.2f;
    [SerializeField]
    private float _chanceObstacleTypeLethalFootpath = 0.1f;

    [Header("Obstacles By Type")]
    List<ObstacleType> _obstacleTypeStickForColumn0 = new List<ObstacleType>() { ObstacleType.BUSSTOPCHAIRS, ObstacleType.FRUITCARTMALE, ObstacleType.GRILLEDPORKCARTMALE, ObstacleType.PAPAYACARTMALE, ObstacleType.TRASH, ObstacleType.FRUITCARTFEMALE, ObstacleType.GRILLEDPORKCARTFEMALE, ObstacleType.PAPAYACARTFEMALE };
    List<ObstacleType> _obstacleTypeStickForColumn2 = new List<ObstacleType>() { ObstacleType.ELECTRICPOLE, ObstacleType.TRASH, ObstacleType.POSTBOX };
    List<ObstacleType> _obstacleTypeLethal = new List<ObstacleType>() { ObstacleType.BROKE, ObstacleType.DRAIN };
    List<ObstacleType> _obstacleTypeRoad = new List<ObstacleType>() { ObstacleType.CAR, ObstacleType.PUDDLE };

    List<Car.TypeCar> _typeCarList = new List<Car.TypeCar>() { Car.TypeCar.BLACK, Car.TypeCar.BLUE, Car.TypeCar.BUS, Car.TypeCar.GREY, Car.TypeCar.RED, Car.TypeCar.TAXI, Car.TypeCar.WHITE };


    [HideInInspector]
    public int genCntSpecialColumnOne;
    [HideInInspector]
    public bool genSpecialColumnOne = false;
    [HideInInspector]
    public int cntDelayPole;
    [HideInInspector]
    public int cntDelayBusStop;
    [HideInInspector]
    public bool needGenBusStopSign;
    [HideInInspector]
    public int randomObstacle = -2;
    [HideInInspector]
    public int randomCoinColumn = -1;
    [HideInInspector]
    public int cntDelayGenObstacleRoad;
    [HideInInspector]
    public int genCntSpecialColumnFour;

    public void Init()
    {
        // Dictionary.Add throws on a duplicate key, so each obstacle type may appear only once in
        // _prefabList; the same holds for building types in _buildingDelayList below.
        foreach (BaseObstacle item in _prefabList)
        {
            _typeToObstaclePrefabDict.Add(item.type, item);
        }
        int gap = 0;
        foreach (Building item in _buildingPrefabList)
        {
            // The gap value, cast to int, is the size key that is compared against the size
            // constants.
            gap = (int)item.gap;
            if (!_sizeToBuildingTypeToPrefabDict.ContainsKey(gap))
            {
                _sizeToBuildingTypeToPrefabDict.Add(gap, new Dictionary<BuildingType, List<Building>>());
            }
            if (!_sizeToBuildingTypeToPrefabDict[gap].ContainsKey(item.type))
            {
                _sizeToBuildingTypeToPrefabDict[gap].Add(item.type, new List<Building>());
            }

            if (!_sizeToBuildingTypeList.ContainsKey(gap))
            {
                _sizeToBuildingTypeList.Add(gap, new List<BuildingType>());
            }
            if (!_sizeToBuildingTypeList[gap].Contains(item.type))
            {
                _sizeToBuildingTypeList[gap].Add(item.type);
            }
            _sizeToBuildingTypeToPrefabDict[(int)item.gap][item.type].Add(item);
        }
        foreach (BuildingDelayData item in _buildingDelayList)
        {
            _buildingTypToDelayDataDict.Add(item.type, item);
        }
        _inactiveBuildingList.ShuffleList();
        _inactiveList.ShuffleList();
    }

    public BaseObstacle GetRandomCart(int row)
    {
        // Random.Range with int arguments excludes the upper bound, so each of the three male
        // carts has a one-in-three chance.
        int rand = Random.Range(0, 3);
        if (rand == 0)
        {
            return GetObstacleByType(row, ObstacleType.FRUITCARTMALE);
        }
        else if (rand == 1)
        {
            return GetObstacleByType(row, ObstacleType.GRILLEDPORKCARTMALE);

        }
        else
        {
            return GetObstacleByType(row, ObstacleType.PAPAYACARTMALE);
        }
    }

    public BaseObstacle GetRandomObstacleColumnFour(int row)
    {
        BaseObstacle obstacle;

        // CAR and PUDDLE are equally likely.
        int rand = Random.Range(0, _obstacleTypeRoad.Count);
        obstacle = GetObstacleByType(row, _obstacleTypeRoad[rand]);

        if (_obstacleTypeRoad[rand] == ObstacleType.CAR)
        {
            // A CAR obstacle is expected to carry a CarStill component; its model is set to one of
            // the seven car types, each equally likely.
            CarStill carStill = obstacle.GetComponent<CarStill>();
            int randCar = Random.Range(0, _typeCarList.Count);
            carStill.ChangeModelCar(_typeCarList[randCar]);
        }

        return obstacle;
    }

    public BaseObstacle GetObstacleByType(int row, ObstacleType type)
    {
        BaseObstacle obstacle = null;
        // First match wins; the loop returns right after removing the entry, so removing during
        // iteration skips nothing.
        for (int i = 0; i < _inactiveList.Count; i++)
        {
            obstacle = _inactiveList[i];
            if (obstacle.type == type)
            {
                _inactiveList.Remove(obstacle);
                obstacle.gameObject.SetActive(true);
                // Reused and new obstacles both go through Init with the row.
                obstacle.Init(row);
                return obstacle;
            }
        }
        // NORMALOBSTACLE skips the dictionary; a random prefab from _normalObstaclePrefabList is
        // instantiated instead.
        if (type == ObstacleType.NORMALOBSTACLE)
        {
            obstacle = Instantiate(_normalObstaclePrefabList[Random.Range(0, _normalObstaclePrefabList.Count)]);
        }
        else
        {
            // A type missing from _prefabList makes the dictionary indexer throw; the type and the
            // exception are logged, and obstacle is still null afterwards.
            try
            {
                obstacle = Instantiate(_typeToObstaclePrefabDict[type]);
            }
            catch (System.Exception e)
            {
                Debug.LogError("GenType:" + type);
                Debug.LogError(e);
            }
        }
        obstacle.gameObject.SetActive(true);
        obstacle.Init(row);
        return obstacle;
    }

    public Material GetMaterialFromRow(int row)
    {
        // Rows beyond the material list give null; with three materials, for example, row 3
        // returns null.
        return (row < _obstacleMaterialList.Count) ? _obstacleMaterialList[row] : null;
    }

    public void InactiveObstacle(BaseObstacle obstacle)
    {
        obstacle.transform.SetParent(_obstacleGroupTrf);
        // The piece is parented under the group and moved 10000 units up before it is deactivated
        // and pooled.
        obstacle.transform.position = Vector3.up * 10000;
        obstacle.gameObject.SetActive(false);
        _inactiveList.Add(obstacle);
    }

    public void InactiveItem(Item item)
    {
        // Only TIME and TIMEFOOTPATH items are handled, by asking every block in the block
        // generator's list to check them; other item types do nothing here.
        if (item.type == ObstacleType.TIME || item.type == ObstacleType.TIMEFOOTPATH)
        {
            foreach (Block block in GameManager.Instance.blockGenerator.blockList)
            {
                block.CheckAndInactiveTime(item);
            }
        }
    }

    public BaseObstacle GetRandomObstacleByColumn(int column, bool canGenSpecial = false)
    {
        // Random.value lies in 0 to 1. With the default chances the thresholds are 0.7 and 0.9, so
        // 0.65 gives a stick obstacle, 0.8 a slow one and 0.95 a lethal one. Anything above the
        // slow threshold is lethal, whatever the lethal chance.
        float rand = Random.value;
        float stick = _chanceObstacleTypeStickFootpath;
        float slow = _chanceObstacleTypeStickFootpath + _chanceObstacleTypeSlowFootpath;
        float lethal = _chanceObstacleTypeStickFootpath + _chanceObstacleTypeSlowFootpath + _chanceObstacleTypeLethalFootpath;

        if (rand <= stick)
        {
            return GetRandomObstacleStickFootpath(column, canGenSpecial);
        }
        if (rand <= slow)
        {
            return GetRandomObstacleSlowFootpath(column);
        }
        return GetRandomObstacleLethalFootpath(column);
    }

    private BaseObstacle GetRandomObstacleStickFootpath(int column, bool canGenSpecial)
    {
        int rand = 0;
        // Column 1, and any column other than 0 or 2, gives null, so callers must handle a null
        // obstacle.
        switch (column)
        {
            case 0:
                // Random.Range(1, Count) skips index 0, the entry kept for special generation.
                rand = canGenSpecial ? Random.Range(0, _obstacleTypeStickForColumn0.Count) : Random.Range(1, _obstacleTypeStickForColumn0.Count);
                return GetObstacleByType(column, _obstacleTypeStickForColumn0[rand]);
            case 1:
                return null;
            case 2:
                rand = canGenSpecial ? Random.Range(0, _obstacleTypeStickForColumn2.Count) : Random.Range(1, _obstacleTypeStickForColumn2.Count);
                return GetObstacleByType(column, _obstacleTypeStickForColumn2[rand]);

        }
        return null;
    }

    private BaseObstacle GetRandomObstacleLethalFootpath(int column)
    {
        // BROKE and DRAIN are equally likely.
        int rand = Random.Range(0, _obstacleTypeLethal.Count);
        return GetObstacleByType(column, _obstacleTypeLethal[rand]);
    }

    private BaseObstacle GetRandomObstacleSlowFootpath(int column)
    {
        // Slow obstacles are always WATERFOOTPATH.
        return GetObstacleByType(column, ObstacleType.WATERFOOTPATH);
    }

    public Transform RandomRoad()
    {
        // The counter is decremented before it is tested and redrawn only once it goes negative;
        // Random.Range(5, 11) gives 5 to 10. Drawing 5 yields five plain roads (at 5, 4, 3, 2, 1),
        // then the special road at 0, and the next call redraws.
        if (--_cntRandomSpecialRoad < 0)
        {
            _cntRandomSpecialRoad = Random.Range(_minRandomSpecialRoad, _maxRandomSpecialRoad);
        }
        if (_cntRandomSpecialRoad == 0)
        {
            // Special roads are drawn from "1" to "3", so a special turn can still yield road 1.
            return GetRoad(Random.Range(1, 4) + "");
        }
        else
        {
            return GetRoad("1");
        }
    }

    private Transform GetRoad(string roadNum)
    {
        Transform road = null;

        for (int i = 0; i < _inactiveRoadList.Count; i++)
        {
            road = _inactiveRoadList[i];
            // Pooled roads are matched by their name containing the number string, so road names
            // must carry their number.
            if (road.name.Contains(roadNum))
            {
                _inactiveRoadList.Remove(road);
                road.gameObject.SetActive(true);
                return road;
            }
        }
        // The number maps to a prefab index: "1" maps to index 0.
        road = Instantiate(_roadPrefabList[int.Parse(roadNum) - 1]);
        road.gameObject.SetActive(true);
        return road;
    }

    public void InactiveRoad(Transform road)
    {
        road.SetParent(_obstacleGroupTrf);
        road.position = Vector3.up * 10000;
        road.gameObject.SetActive(false);
        _inactiveRoadList.Add(road);
    }

    public Transform RandomBarfootpath()
    {
        // Same countdown as RandomRoad, with counts drawn from 10 to 20.
        if (--_cntRandomBarfootpathWithCage < 0)
        {
            _cntRandomBarfootpathWithCage = Random.Range(_minRandomBarfootpathWithCage, _maxRandomBarfootpathWithCage);
        }
        if (_cntRandomBarfootpathWithCage == 0)
        {
            return GetBarfootpathWithCage();
        }
        else
        {
            return GetBarfootpath();
        }
    }

    private Transform GetBarfootpath()
    {
        Transform barfootpath = null;

        if (_inactiveBarfootpathList.Count > 0)
        {
            // Plain footpaths are interchangeable, so the first pooled one is taken.
            barfootpath = _inactiveBarfootpathList[0];

            _inactiveBarfootpathList.Remove(barfootpath);
            barfootpath.gameObject.SetActive(true);
            return barfootpath;
        }
        else
        {
            barfootpath = Instantiate(_barfootpathPrefabList[0]);
            barfootpath.gameObject.SetActive(true);
            return barfootpath;
        }
    }

    private Transform GetBarfootpathWithCage()
    {
        Transform barfootpath = null;

        if (_inactiveBarfootpathWithCageList.Count > 0)
        {
            barfootpath = _inactiveBarfootpathWithCageList[0];

            _inactiveBarfootpathWithCageList.Remove(barfootpath);
            barfootpath.gameObject.SetActive(true);
            return barfootpath;
        }
        else
        {
            barfootpath = Instantiate(_barfootpathWithCagePrefabList[0]);
            barfootpath.gameObject.SetActive(true);
            return barfootpath;
        }
    }

    public void InactiveBarfootpath(Transform barfootpath)
    {
        barfootpath.SetParent(_obstacleGroupTrf);
        barfootpath.gameObject.SetActive(false);
        // Pooled footpaths are sorted by name, so a caged footpath's name, which Instantiate
        // copies from the prefab with a clone suffix, must contain "Cage"; unlike roads, the
        // position is left unchanged.
        if (barfootpath.name.Contains("Cage"))
        {
            _inactiveBarfootpathWithCageList.Add(barfootpath);
        }
        else
        {
            _inactiveBarfootpathList.Add(barfootpath);
        }
    }

    public Building RandomBuilding(int buildingGapLeft)
    {
        Building building = null;
        if (lowPolyMode)
        {
            // Low-poly mode reuses any pooled SIMPLEWALL, or else instantiates a random SIMPLEWALL
            // prefab of the very-small size; cooldowns are not ticked in this branch.
            building = _inactiveBuildingList.Find((Building b) => { return b.type == BuildingType.SIMPLEWALL; });
            if (building != null)
            {
                _inactiveBuildingList.Remove(building);
                building.gameObject.SetActive(true);
            }
            else
            {
                List<Building> listBuilding = _sizeToBuildingTypeToPrefabDict[_buildingVerySmallSize][BuildingType.SIMPLEWALL];
                building = Instantiate(listBuilding[Random.Range(0, listBuilding.Count)]);
            }
        }
        else
        {
            // Every non-low-poly call ticks every cooldown down once, before the size is chosen,
            // so delays count generated buildings.
            foreach (BuildingDelayData item in _buildingDelayList)
            {
                item.cntDelay--;
            }

            int randomIndex = 0;

            // Size choice by remaining gap: exactly 36 picks one of four sizes, 18 or more
            // (including above 36) one of three, 12 or more small or very small, and below 12 very
            // small only. A gap of 20 gives 18, 12 or 6, one third each.
            if (buildingGapLeft == _buildingLargeSize)
            {
                randomIndex = Random.Range(0, 4);
                if (randomIndex == 0)
                {
                    building = RandomSize(_buildingLargeSize);
                }
                else if (randomIndex == 1)
                {
                    building = RandomSize(_buildingMediumSize);
                }
                else if (randomIndex == 2)
                {
                    building = RandomSize(_buildingSmallSize);
                }
                else
                {
                    building = RandomSize(_buildingVerySmallSize);
                }
            }
            else if (buildingGapLeft >= _buildingMediumSize)
            {
                randomIndex = Random.Range(0, 3);
                if (randomIndex == 0)
                {
                    building = RandomSize(_buildingMediumSize);
                }
                else if (randomIndex == 1)
                {
                    building = RandomSize(_buildingSmallSize);
                }
                else
                {
                    building = RandomSize(_buildingVerySmallSize);
                }
            }
            else if (buildingGapLeft >= _buildingSmallSize)
            {
                if (Random.value > 0.5f)
                {
                    building = RandomSize(_buildingSmallSize);
                }
                else
                {
                    building = RandomSize(_buildingVerySmallSize);
                }
            }
            else
            {
                building = RandomSize(_buildingVerySmallSize);
            }
        }

        if (OnGenerateBuilding != null)
        {
            OnGenerateBuilding(building);
        }
        return building;
    }

    private Building RandomSize(int size)
    {
        // Copied so that removing cooled-down types leaves the shared list untouched; at least one
        // type of this size must be off cooldown for the draw below to have an entry.
        List<BuildingType> availableList = new List<BuildingType>(_sizeToBuildingTypeList[size]);
        foreach (BuildingDelayData item in _buildingDelayList)
        {
            if (item.cntDelay > 0 && availableList.Contains(item.type))
            {
                availableList.Remove(item.type);
            }
        }
        BuildingType type = availableList[Random.Range(0, availableList.Count)];
        if (_buildingTypToDelayDataDict.ContainsKey(type))
        {
            // The dictionary holds the same BuildingDelayData objects as _buildingDelayList, so
            // this reset is seen by the decrement loop. With delay 3, the type is picked, ticked
            // to 2 and then 1 in the next two calls (where it is skipped), and allowed again when
            // it reaches 0.
            _buildingTypToDelayDataDict[type].cntDelay = _buildingTypToDelayDataDict[type].delay;
        }
        Building building = null;
        for (int i = 0; i < _inactiveBuildingList.Count; i++)
        {
            building = _inactiveBuildingList[i];
            // A pooled building must match both type and size.
            if (building.type == type && (int)building.gap == size)
            {
                _inactiveBuildingList.Remove(building);
                building.gameObject.SetActive(true);
                return building;
            }
        }
        List<Building> listBuilding = _sizeToBuildingTypeToPrefabDict[size][type];
        // With no pooled match, a random prefab of that size and type is instantiated.
        return Instantiate(listBuilding[Random.Range(0, listBuilding.Count)]);
    }

    public void InactiveBuilding(Building building)
    {
        // The building is only deactivated and pooled; unlike obstacles and roads, it is neither
        // reparented nor moved.
        building.gameObject.SetActive(false);
        _inactiveBuildingList.Add(building);
    }

}
/// <summary>
/// Cooldown for one building type: delay is the count set when the type is picked, and cntDelay is
/// the remaining count. Both are serialized, so cntDelay's saved value is the starting countdown.
/// </summary>
[System.Serializable]
public class BuildingDelayData
{
    public BuildingType type;
    public int delay;

    public int cntDelay;
}
