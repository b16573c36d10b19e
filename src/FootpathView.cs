/*
 * Applies one row-based material from the game's obstacle list manager to every listed mesh
 * renderer, at start and again whenever the sibling obstacle raises its init event.
 */
using System.Collections.Generic;
using UnityEngine;

public class FootpathView : MonoBehaviour
{
    [SerializeField] private List<MeshRenderer> _meshRenList;
    private BaseObstacle _baseObstacle;

    private void Start()
    {
        _baseObstacle = GetComponent<BaseObstacle>();

        Init(_baseObstacle.startRow);
        _baseObstacle.OnInit += Init;
    }

    private void Init(int row)
    {
        Material randomMaterials = GameManager.Instance.obstacleListManager.GetMaterialFromRow(row);

        // A null material leaves the renderers' current materials unchanged.
        if(randomMaterials != null)
        {
            foreach(var meshRen in _meshRenList)
            {
                meshRen.material = randomMaterials;
            }
        }
    }
}
