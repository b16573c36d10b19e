/*
 * Lays out a block's spawned pieces in the block's local space. Awake subscribes to the Block
 * component's three generate events, so a Block must sit on the same GameObject. Obstacles are
 * placed by column index and row, and roads and barfootpaths by a row offset from their anchor
 * transforms. Every piece is parented to _tileGroup so it moves with the block when the block is
 * repositioned.
 */
using UnityEngine;

public class BlockView : MonoBehaviour
{
    [SerializeField] Transform _tileGroup;
    [SerializeField] Transform _columnOnePos;
    [SerializeField] Transform _columnTwoPos;
    [SerializeField] Transform _columnThreePos;
    [SerializeField] Transform _columnFourPos;
    [SerializeField] Transform _roadPos;
    [SerializeField] Transform _barfootpathPos;
    
    [SerializeField] float _gapRow = 1.5f;
    [SerializeField] float _roadGap = 4.5f;
    [SerializeField] float _barfootpathGap = 12.58f;
    
    
    Block _block;

    private void Awake()
    {
        _block = GetComponent<Block>();
        _block.OnGenerateObstacle += UpdateTilePos;
        _block.OnGenerateRoad += UpdateRoadPos;
        _block.OnGenerateBarfootpath += UpdateBarfootpathPos;
    }

    private void UpdateTilePos(int x, int y , BaseObstacle obstacle)
    {
        float columnPosX = 0.0f;
        float posY = 0;
        // Indices 0 to 2 pick the first three columns at height 0. Any other value, including
        // negatives, falls to column four and also takes that column's height.
        if (x == 0)
        {
           columnPosX = _columnOnePos.transform.localPosition.x;
        } else if (x == 1)
        {
           columnPosX = _columnTwoPos.transform.localPosition.x;
        } else if (x == 2)
        {
           columnPosX = _columnThreePos.transform.localPosition.x;
        }
        else
        {
            columnPosX = _columnFourPos.transform.localPosition.x;
            posY = _columnFourPos.transform.localPosition.y;
        }

        obstacle.transform.SetParent(_tileGroup);
        // Rows are spaced by _gapRow along z; with 1.5, row 3 sits at z 4.5.
        obstacle.transform.localPosition = new Vector3(columnPosX, posY,  y * _gapRow);
    }
    
    void UpdateRoadPos(int y, Transform road)
    {
        road.SetParent(_tileGroup);
        // Offsets are added to the anchor's z, so with _roadGap 4.5 road 2 sits 9 units past
        // _roadPos.
        road.localPosition = new Vector3(_roadPos.localPosition.x, _roadPos.localPosition.y, _roadPos.localPosition.z + (y * _roadGap));
    }
    
    void UpdateBarfootpathPos(int y, Transform barfootpath)
    {
        barfootpath.SetParent(_tileGroup);
        barfootpath.localPosition = new Vector3(_barfootpathPos.localPosition.x, _barfootpathPos.localPosition.y, _barfootpathPos.localPosition.z + (y * _barfootpathGap));
    }

    /// <summary>
    /// Passing true keeps the building's world position while it is re-parented under the tile
    /// group.
    /// </summary>
    void AddBlockParent(Building building)
    {
        building.transform.SetParent(_tileGroup, true);
    }
}
