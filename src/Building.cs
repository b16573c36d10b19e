/*
 * Holds a building's type and a serialized gap, read through the gap property.
 */
using UnityEngine;

public class Building : MonoBehaviour
{   
    public BuildingType type;
    [SerializeField] float _gap;

    public float gap => _gap;
}
