/*
 * Fills one block of the level with 33 rows of four columns of obstacles, coins and time pickups,
 * then adds bar footpaths, roads and buildings. Each piece comes from
 * GameManager.Instance.obstacleListManager and is announced through an event carrying its index,
 * or its column and row. The pattern state (randomObstacle, randomCoinColumn and the countdowns)
 * lives on that shared manager, so spacing carries on from one block into the next. Init starts
 * CoroutineInit, which starts four spawning coroutines a frame apart; each yields once per item,
 * spreading the work over frames. Destroy hands every spawned object back to the manager and
 * empties the lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(BlockView))]
public class Block : MonoBehaviour
{
    public UnityAction<int, int, BaseObstacle> OnGenerateObstacle;
    public UnityAction<int, Transform> OnGenerateRoad;
    public UnityAction<int, Transform> OnGenerateBarfootpath;
    public UnityAction<Building> OnGenerateBuilding;

    /// <summary>
    /// Everything spawned here is recorded in these lists, so Destroy can return it to the manager
    /// and CheckAndInactiveTime can search it.
    /// </summary>
    [SerializeField] private List<BaseObstacle> _obstacleList = new List<BaseObstacle>();
    [SerializeField] private List<Transform> _roadList = new List<Transform>();
    [SerializeField] private List<Transform> _barfootpathList = new List<Transform>();
    [SerializeField] private List<Building> _buildingList = new List<Building>();

    /// <summary>
    /// Rows per block; CoroutineSpawnFootpath spawns one row per frame.
    /// </summary>
    [Space(10)] [SerializeField] private int _maxFootpathRow = 33;

    public int maxFootpathRow
    {
        get { return _maxFootpathRow; }
    }

    [Space(10)] [SerializeField] private int _maxRoad = 11;
    [Space(10)] [SerializeField] private int _maxBarfootpath = 4;
    /// <summary>
    /// Length budget that CoroutineBuilding uses up, one building's gap at a time.
    /// </summary>
    [SerializeField] private int _maxBuildingDistance = 36;
    /// <summary>
    /// Row index that becomes the time row when Init is given genTime.
    /// </summary>
    [SerializeField] private int _genTimeFootpath = 20;
    /// <summary>
    /// Values the shared countdowns are reset to. Bus-stop chairs wait 40 rows and poles wait 20. A
    /// fourth-column obstacle keeps that column out of the obstacle roll for 40 to 80 rows.
    /// </summary>
    private readonly int _delayBusStop = 40;
    private readonly int _delayPole = 20;
    private readonly int _delayMinGenObstacleRoad = 40;
    private readonly int _delayMaxGenObstacleRoad = 80;

    /// <summary>
    /// What a row asks of one column; NONE gives columns 0 to 2 a NORMAL tile but leaves column 3
    /// empty.
    /// </summary>
    enum GenType
    {
        NONE,
        OBSTACLE,
        COIN,
        TIME
    }

    /// <summary>
    /// Does nothing unless useCoroutine is true. rowCoin is the row of this block, counted from 0,
    /// that gets a coin: 3 puts it in row 3, while a negative value or one of 33 or more gives no
    /// coin row.
    /// </summary>
    public void Init(bool genTime, int rowCoin, bool useCoroutine = false)
    {
        if (useCoroutine)
        {
            StartCoroutine(CoroutineInit(genTime, rowCoin));
        }
    }

    /// <summary>
    /// StartCoroutine does not wait, so the four spawners run side by side; the one-frame yields
    /// only offset their starts.
    /// </summary>
    IEnumerator CoroutineInit(bool genTime, int rowCoin)
    {
        // Spawn footpath and obstacles
        StartCoroutine(CoroutineSpawnFootpath(genTime, rowCoin));
        yield return null;

        // Spawn bar footpath
        StartCoroutine(CoroutineSpawnBarfootpath());
        yield return null;

        // Spawn road
        StartCoroutine(CoroutineSpawnRoad());
        yield return null;

        // Spawn building
        StartCoroutine(CoroutineBuilding());
        yield return null;
    }

    IEnumerator CoroutineSpawnFootpath(bool genTime, int rowCoin)
    {
        for (int row = 0; row < _maxFootpathRow; row++)
        {
            // The post-decrement reaches 0 on exactly one row. That row's coin goes in a random
            // column from 0 to 3 unless a bus stop sign is pending; in that case the block gets no
            // coin row at all. Every other row sets the coin column to -1.
            if (rowCoin-- == 0 && !GameManager.Instance.obstacleListManager.needGenBusStopSign)
            {
                GameManager.Instance.obstacleListManager.randomCoinColumn = Random.Range(0, 4);
            }
            else
            {
                GameManager.Instance.obstacleListManager.randomCoinColumn = -1;
            }

            GenType genType;
            // For each column, the coin column wins over the obstacle column, and on the time row
            // every column becomes TIME. randomObstacle holds the column that takes an obstacle
            // this row, or a negative wait value that matches no column.
            if (!genTime || row != _genTimeFootpath)
            {
                if (GameManager.Instance.obstacleListManager.randomObstacle == 0 &&
                    GameManager.Instance.obstacleListManager.randomCoinColumn != 0)
                {
                    genType = GenType.OBSTACLE;
                }
                else if (GameManager.Instance.obstacleListManager.randomCoinColumn == 0)
                {
                    genType = GenType.COIN;
                }
                else
                {
                    genType = GenType.NONE;
                }
            }
            else
            {
                genType = GenType.TIME;
            }

            RandomColumnOne(genType, row);

            if (!genTime || row != _genTimeFootpath)
            {
                if (GameManager.Instance.obstacleListManager.randomObstacle == 1 &&
                    GameManager.Instance.obstacleListManager.randomCoinColumn != 1)
                {
                    genType = GenType.OBSTACLE;
                }
                else if (GameManager.Instance.obstacleListManager.randomCoinColumn == 1)
                {
                    genType = GenType.COIN;
                }
                else
                {
                    genType = GenType.NONE;
                }
            }
            else
            {
                genType = GenType.TIME;
            }

            RandomColumnTwo(genType, row, out bool gensuccess);
            // When column 1 could not supply an obstacle, a NORMAL tile was placed instead.
            // Setting -1 then keeps columns 2 and 3 free of obstacles and makes the end of the row
            // roll a new column.
            if (!gensuccess)
            {
                GameManager.Instance.obstacleListManager.randomObstacle = -1;
            }

            if (!genTime || row != _genTimeFootpath)
            {
                if (GameManager.Instance.obstacleListManager.randomObstacle == 2 &&
                    GameManager.Instance.obstacleListManager.randomCoinColumn != 2)
                {
                    genType = GenType.OBSTACLE;
                }
                else if (GameManager.Instance.obstacleListManager.randomCoinColumn == 2)
                {
                    genType = GenType.COIN;
                }
                else
                {
                    genType = GenType.NONE;
                }
            }
            else
            {
                genType = GenType.TIME;
            }

            RandomColumnThree(genType, row);

            if (!genTime || row != _genTimeFootpath)
            {
                if (GameManager.Instance.obstacleListManager.randomObstacle == 3 &&
                    GameManager.Instance.obstacleListManager.randomCoinColumn != 3)
                {
                    genType = GenType.OBSTACLE;
                }
                else if (GameManager.Instance.obstacleListManager.randomCoinColumn == 3)
                {
                    genType = GenType.COIN;
                }
                else
                {
                    genType = GenType.NONE;
                }
            }
            else
            {
                genType = GenType.TIME;
            }

            // Column 3 replaces randomObstacle with a longer wait of -6 or -5 after a car.
            GameManager.Instance.obstacleListManager.randomObstacle =
                RandomColumnFour(genType, row, GameManager.Instance.obstacleListManager.randomObstacle);

            // End-of-row update of randomObstacle. After an obstacle it becomes -4, -3 or -2 and
            // counts up by one per row, and at -1 the next row rolls a column. For example -4, -3,
            // -2, -1 gives four empty rows before the new column is used. The roll leaves column 3
            // out while cntDelayGenObstacleRoad is still positive.
            if (!GameManager.Instance.obstacleListManager.needGenBusStopSign)
            {
                // The counter is set to 1 by a cart and decremented to 0 at the start of the next
                // row. At the end of that row the wait restarts at -4 or -3 and the counter is
                // parked at -1.
                if (GameManager.Instance.obstacleListManager.genCntSpecialColumnOne == 0)
                {
                    GameManager.Instance.obstacleListManager.genCntSpecialColumnOne = -1;
                    GameManager.Instance.obstacleListManager.randomObstacle = Random.Range(-4, -2);
                }
                else if (GameManager.Instance.obstacleListManager.randomObstacle == -1)
                {
                    if (GameManager.Instance.obstacleListManager.cntDelayGenObstacleRoad <= 0)
                    {
                        GameManager.Instance.obstacleListManager.randomObstacle = Random.Range(0, 4);
                    }
                    else
                    {
                        GameManager.Instance.obstacleListManager.randomObstacle = Random.Range(0, 3);
                    }
                }
                else if (GameManager.Instance.obstacleListManager.randomObstacle < -1)
                {
                    GameManager.Instance.obstacleListManager.randomObstacle++;
                }
                else
                {
                    GameManager.Instance.obstacleListManager.randomObstacle = Random.Range(-4, -1);
                }
            }
            else
            {
                // While a bus stop sign is pending, the next row is forced into column 2, where
                // RandomColumnThree places the sign, and forced again after a time row that took
                // its place; otherwise the wait holds at -4.
                if (GameManager.Instance.obstacleListManager.genCntSpecialColumnOne <= 0)
                {
                    GameManager.Instance.obstacleListManager.genCntSpecialColumnOne = -1;
                    GameManager.Instance.obstacleListManager.randomObstacle = 2;
                }
                else
                {
                    GameManager.Instance.obstacleListManager.randomObstacle = -4;
                }
            }

            // One row per frame.
            yield return null;
        }
    }

    IEnumerator CoroutineSpawnBarfootpath()
    {
        for (int i = 0; i < _maxBarfootpath; i++)
        {
            Transform barfootpath = GameManager.Instance.obstacleListManager.RandomBarfootpath();
            _barfootpathList.Add(barfootpath);
            OnGenerateBarfootpath?.Invoke(i, barfootpath);
            yield return null;
        }
    }

    IEnumerator CoroutineSpawnRoad()
    {
        for (int i = 0; i < _maxRoad; i++)
        {
            Transform road = GameManager.Instance.obstacleListManager.RandomRoad();
            OnGenerateRoad?.Invoke(i, road);
            _roadList.Add(road);
            yield return null;
        }
    }

    IEnumerator CoroutineBuilding()
    {
        // Each building's gap, truncated to int, is subtracted from the remaining distance, which
        // RandomBuilding also receives. For example, 36 with gaps of 12 yields three buildings;
        // the last one may take the distance below zero.
        int distance = _maxBuildingDistance;
        while (distance > 0)
        {
            Building building = GameManager.Instance.obstacleListManager.RandomBuilding(distance);
            distance -= (int) building.gap;
            _buildingList.Add(building);
            OnGenerateBuilding?.Invoke(building);
            yield return null;
        }
    }

    /// <summary>
    /// Column 0 also ticks the bus-stop and special-column countdowns once per row, because the
    /// footpath loop calls it first in every row.
    /// </summary>
    void RandomColumnOne(GenType genType, int row)
    {
        int column = 0;
        BaseObstacle baseObstacle = null;
        if (GameManager.Instance.obstacleListManager.cntDelayBusStop > 0)
            GameManager.Instance.obstacleListManager.cntDelayBusStop--;
        if (GameManager.Instance.obstacleListManager.genCntSpecialColumnOne > 0)
            GameManager.Instance.obstacleListManager.genCntSpecialColumnOne--;
        if (genType == GenType.OBSTACLE)
        {
            baseObstacle =
                GameManager.Instance.obstacleListManager.GetRandomObstacleByColumn(column,
                    GameManager.Instance.obstacleListManager.cntDelayBusStop <= 0);
            // A cart in column 0 sets the special counter to 1, which makes the end of the next
            // row restart the obstacle wait.
            if (baseObstacle.type == ObstacleType.FRUITCARTMALE ||
                baseObstacle.type == ObstacleType.GRILLEDPORKCARTMALE ||
                baseObstacle.type == ObstacleType.PAPAYACARTMALE ||
                baseObstacle.type == ObstacleType.FRUITCARTFEMALE ||
                baseObstacle.type == ObstacleType.GRILLEDPORKCARTFEMALE ||
                baseObstacle.type == ObstacleType.PAPAYACARTFEMALE)
                GameManager.Instance.obstacleListManager.genCntSpecialColumnOne = 1;

            // Chairs start the bus-stop sequence. The flag passed to GetRandomObstacleByColumn
            // above stays false for 40 rows, the next four rows stay free of obstacles, and the
            // fifth row after places the sign in column 2.
            if (baseObstacle.type == ObstacleType.BUSSTOPCHAIRS)
            {
                GameManager.Instance.obstacleListManager.cntDelayBusStop = _delayBusStop;
                GameManager.Instance.obstacleListManager.genCntSpecialColumnOne = 4;
                GameManager.Instance.obstacleListManager.needGenBusStopSign = true;
            }
        }
        else if (genType == GenType.COIN)
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.COINFOOTPATH);
        }
        else if (genType == GenType.TIME)
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.TIMEFOOTPATH);
        }
        else
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.NORMAL);
        }

        if (baseObstacle != null)
        {
            OnGenerateObstacle?.Invoke(column, row, baseObstacle);
            _obstacleList.Add(baseObstacle);
        }
    }

    /// <summary>
    /// genSuccess is false only when an obstacle was asked for and the manager returned null; a
    /// NORMAL tile then fills the slot.
    /// </summary>
    void RandomColumnTwo(GenType genType, int row, out bool genSuccess)
    {
        int column = 1;
        BaseObstacle baseObstacle = null;
        if (genType == GenType.OBSTACLE)
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetRandomObstacleByColumn(column, false);
        }
        else if (genType == GenType.COIN)
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.COINFOOTPATH);
        }
        else if (genType == GenType.TIME)
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.TIMEFOOTPATH);
        }
        else
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.NORMAL);
        }

        if (genType == GenType.OBSTACLE)
        {
            genSuccess = baseObstacle != null;
            if (baseObstacle == null)
            {
                baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.NORMAL);
            }
            else
            {
                // A column 1 obstacle raises the fourth-column countdown to at least 3, so a roll
                // in the next rows leaves column 3 out.
                if (GameManager.Instance.obstacleListManager.cntDelayGenObstacleRoad < 3)
                {
                    GameManager.Instance.obstacleListManager.cntDelayGenObstacleRoad = 3;
                }
            }
        }
        else
        {
            genSuccess = true;
        }

        if (baseObstacle != null)
        {
            OnGenerateObstacle?.Invoke(column, row, baseObstacle);
            _obstacleList.Add(baseObstacle);
        }
    }

    void RandomColumnThree(GenType genType, int row)
    {
        int column = 2;
        // The pole countdown ticks every row and ELECTRICPOLE resets it to 20. The second argument
        // below is true only once the countdown has run out.
        GameManager.Instance.obstacleListManager.cntDelayPole--;
        BaseObstacle baseObstacle = null;
        if (genType == GenType.OBSTACLE)
        {
            // A pending bus stop sign replaces the random pick and is cleared as soon as it is
            // placed.
            baseObstacle = GameManager.Instance.obstacleListManager.needGenBusStopSign
                ? GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.BUSSTOPSIGN)
                : GameManager.Instance.obstacleListManager.GetRandomObstacleByColumn(column,
                    GameManager.Instance.obstacleListManager.cntDelayPole <= 0);

            if (GameManager.Instance.obstacleListManager.needGenBusStopSign)
            {
                GameManager.Instance.obstacleListManager.needGenBusStopSign = false;
            }

            if (baseObstacle.type == ObstacleType.ELECTRICPOLE)
            {
                GameManager.Instance.obstacleListManager.cntDelayPole = _delayPole;
            }
        }
        else if (genType == GenType.COIN)
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.COINFOOTPATH);
        }
        else if (genType == GenType.TIME)
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.TIMEFOOTPATH);
        }
        else
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.NORMAL);
        }

        if (baseObstacle != null)
        {
            OnGenerateObstacle?.Invoke(column, row, baseObstacle);
            _obstacleList.Add(baseObstacle);
        }
    }

    /// <summary>
    /// Unlike the other columns, NONE spawns nothing here, COIN uses COIN rather than COINFOOTPATH,
    /// and TIME uses TIME. It returns randomObstacle, changed only after a car.
    /// </summary>
    int RandomColumnFour(GenType genType, int row, int randomObstacle)
    {
        int column = 3;
        BaseObstacle baseObstacle = null;
        // Ticked every row. Any obstacle here resets it to 40 to 80; Random.Range with int bounds
        // excludes the maximum, hence the +1.
        GameManager.Instance.obstacleListManager.cntDelayGenObstacleRoad--;
        if (genType == GenType.TIME)
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.TIME);
        }
        else if (genType == GenType.OBSTACLE)
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetRandomObstacleColumnFour(column);
            if (baseObstacle.type == ObstacleType.CAR)
            {
                randomObstacle = Random.Range(-6, -4);
            }

            GameManager.Instance.obstacleListManager.cntDelayGenObstacleRoad =
                Random.Range(_delayMinGenObstacleRoad, _delayMaxGenObstacleRoad + 1);
        }
        else if (genType == GenType.COIN)
        {
            baseObstacle = GameManager.Instance.obstacleListManager.GetObstacleByType(column, ObstacleType.COIN);
        }

        if (baseObstacle != null)
        {
            OnGenerateObstacle?.Invoke(column, row, baseObstacle);
            _obstacleList.Add(baseObstacle);
        }

        return randomObstacle;
    }

    /// <summary>
    /// Runs only for an item spawned by this block. It then calls Inactive on every other TIME or
    /// TIMEFOOTPATH obstacle in the block, which requires each of those to be an Item.
    /// </summary>
    public void CheckAndInactiveTime(Item item)
    {
        if (_obstacleList.Contains(item))
        {
            Debug.Log("CheckAndInactiveTime");
            foreach (BaseObstacle baseObstacle in _obstacleList)
            {
                if ((baseObstacle.type == ObstacleType.TIME) ||
                    (baseObstacle.type == ObstacleType.TIMEFOOTPATH))
                {
                    if (baseObstacle != item)
                    {
                        Item timeItem = baseObstacle as Item;
                        timeItem.Inactive();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hands each spawned object back to the manager by kind and clears each list, so a repeated
    /// call inactivates nothing twice.
    /// </summary>
    public void Destroy()
    {
        foreach (BaseObstacle baseObstacle in _obstacleList)
        {
            GameManager.Instance.obstacleListManager.InactiveObstacle(baseObstacle);
        }

        _obstacleList.Clear();
        foreach (Transform road in _roadList)
        {
            GameManager.Instance.obstacleListManager.InactiveRoad(road);
        }

        _roadList.Clear();

        foreach (Transform barfootpath in _barfootpathList)
        {
            GameManager.Instance.obstacleListManager.InactiveBarfootpath(barfootpath);
        }

        _barfootpathList.Clear();

        foreach (Building building in _buildingList)
        {
            GameManager.Instance.obstacleListManager.InactiveBuilding(building);
        }

        _buildingList.Clear();
    }
}
