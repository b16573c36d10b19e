/*
 * Each LateUpdate eases the camera toward a point 70 units behind the player on z, keeping its own
 * x and y, and moves a deltaTime-scaled fraction per frame.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform player;
    private float _offset = 70.0f;

    [SerializeField] float _speed = 1.0f;

    private void LateUpdate()
    {
        Vector3 target = new Vector3(transform.position.x, transform.position.y, player.position.z - _offset);
        transform.position  = Vector3.Lerp(transform.position, target, Time.deltaTime * _speed);
    }
}
