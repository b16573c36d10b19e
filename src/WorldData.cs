/*
 * Serializable set of obstacle chance values, each defaulting to 0.2.
 */
using UnityEngine;

[System.Serializable]
public class WorldData {
    public float specialOneChance = 0.2f;
    public float specialThreeChance = 0.2f;
    public float specialFourChance = 0.2f;
    public float normalObstacleChance = 0.2f;
}
