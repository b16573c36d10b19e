/*
 * Each time the object is enabled, it slides from its parent's origin to _targetPos over _duration
 * seconds. Then it deactivates itself, so the next enable replays the move.
 */
using UnityEngine;

public class SplashObstacleView : MonoBehaviour
{
    [SerializeField] Vector3 _targetPos;
    [SerializeField] float _duration = 0.5f;
    float _cntTime;

    private void OnEnable()
    {
        StartMove();
    }

    private void StartMove()
    {
        _cntTime = 0;
        transform.localPosition = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        _cntTime += Time.deltaTime;
        transform.localPosition = Vector3.Lerp(Vector3.zero, _targetPos, _cntTime / _duration);

        if(_cntTime / _duration >= 1)
        {
            gameObject.SetActive(false);
        }
    }
}
