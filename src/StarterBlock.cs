/*
 * Fills the opening stretch of track after Init. It draws random buildings until their gaps use up
 * _maxBuildingDistance, keeps each in _buildingList and raises OnGenerateBuilding for it, one
 * building per frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class StarterBlock : MonoBehaviour
{
    public UnityAction<Building> OnGenerateBuilding;
    [SerializeField] int _maxBuildingDistance = 36;
    [SerializeField] List<Building> _buildingList = new List<Building>();

    public void Init()
    {
        StartCoroutine(InitCoroutine());
    }

    IEnumerator InitCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        var distance = _maxBuildingDistance;
        while (distance > 0)
        {
            var building = GameManager.Instance.obstacleListManager.RandomBuilding(distance);
            // The gap is cut to an int: from 36, a gap of 10.5 leaves 26, and the loop ends once
            // distance reaches 0 or less.
            distance -= (int)building.gap;
            _buildingList.Add(building);
            OnGenerateBuilding?.Invoke(building);
            yield return null;
        }
    }
}
