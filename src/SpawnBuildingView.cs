/*
 * Lines up each generated building along +Z. The first goes at the start marker, and each later
 * one sits one gap ahead of the last placed, which _endBuilding tracks.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpawnBuildingView : MonoBehaviour
{
    [SerializeField] Transform _buildingStartPos;
    [Header("Debug")]
    [SerializeField] Building _endBuilding;

    private void Start()
    {
        _endBuilding = null;
        GameManager.Instance.obstacleListManager.OnGenerateBuilding += SpawnBuilding;
    }

    private void SpawnBuilding(Building building)
    {
        if(_endBuilding == null)
        {
            building.transform.position = _buildingStartPos.position;
        }
        else
        {
            building.transform.position = _endBuilding.transform.position + Vector3.forward * _endBuilding.gap;
        }

        _endBuilding = building;
    }
}
