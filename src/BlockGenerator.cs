/*
 * Keeps the track growing ahead of the player. Init seeds two countdowns and subscribes to the
 * player's OnMoveForward event. Each time the player passes the z of the current end block, a
 * block is taken from the inactive pool or instantiated, placed _distanceBetweenBlock ahead, and
 * becomes the new end. The coin countdown is counted in footpath rows and the delay countdown in
 * blocks. Only the three newest blocks are kept; the oldest goes back to the pool. Init must run
 * before any movement, or both countdowns start from their serialized values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class BlockGenerator : MonoBehaviour
{
    [SerializeField] Block _blockPrefab;
    [SerializeField] GameObject _endBlockObj;
    [SerializeField] List<Block> _inactiveBlockList = new List<Block>();
    [SerializeField] List<Block> _blockList = new List<Block>();
    [SerializeField] float _distanceBetweenBlock = 49.5f;
    [SerializeField] int _delayGenTime = 5;
    [SerializeField] int _minRowGenCoin = 10;
    [SerializeField] int _maxRowGenCoin = 30;
    [SerializeField] int _cntDelayGenCoin = -1;
    private int _cntDelayGenTime;

    public List<Block> blockList => _blockList;

    public void Init()
    {
        _cntDelayGenTime = _delayGenTime;
        // Integer Random.Range excludes its maximum, so with the defaults the first coin row falls
        // 10 to 29 rows ahead.
        _cntDelayGenCoin = Random.Range(_minRowGenCoin, _maxRowGenCoin);
        GameManager.Instance.player.OnMoveForward += CheckBlockGenerate;
    }

    private void CheckBlockGenerate()
    {
        if (GameManager.Instance.player.transform.position.z > _endBlockObj.transform.position.z)
        {
            GenerateBlock();
        }
    }

    private void GenerateBlock()
    {
        Block block = null;
        if (_inactiveBlockList.Count > 0)
        {
            block = _inactiveBlockList[0];
            _inactiveBlockList.Remove(block);
        }
        else
        {
            block = GameObject.Instantiate(_blockPrefab);
        }

        block.transform.position = _endBlockObj.transform.position + Vector3.forward * _distanceBetweenBlock;
        _endBlockObj = block.gameObject;
        int genCoinRow = -1;
        // Example: a countdown of 12 and blocks of 8 rows leave 4 after the first block. On the
        // next block 4 - 8 <= 0, so coins go on row 4 of that block and the countdown is
        // re-rolled.
        if (_cntDelayGenCoin - block.maxFootpathRow <= 0)
        {
            genCoinRow = _cntDelayGenCoin;
            _cntDelayGenCoin = Random.Range(_minRowGenCoin, _maxRowGenCoin);
        }
        else
        {
            _cntDelayGenCoin -= block.maxFootpathRow;
        }

        // The pre-decrement means that with _delayGenTime 5 only every fifth generated block
        // receives true.
        block.Init(--_cntDelayGenTime == 0, genCoinRow, true);
        // Using <= rather than == also resets the counter when _delayGenTime is zero or less, so
        // it never keeps falling below zero.
        if (_cntDelayGenTime <= 0)
        {
            _cntDelayGenTime = _delayGenTime;
        }

        _blockList.Add(block);
        // The oldest block is recycled into the pool rather than lost, so GenerateBlock can reuse
        // it before instantiating a new one.
        if (_blockList.Count > 3)
        {
            var blockDestroy = _blockList[0];
            _blockList.Remove(blockDestroy);
            _inactiveBlockList.Add(blockDestroy);
            blockDestroy.Destroy();
        }
    }
}
