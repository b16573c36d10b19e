using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes the camera briefly sideways and up and down, then puts it back.
/// </summary>
public class CameraShaker : MonoBehaviour
{
    [SerializeField] float _duration = 0.3f;
    [SerializeField] float _magnitude = 0.2f;

    private Coroutine _shaking;
    private Vector3 _origin;

    public void Shake()
    {
        // A shake during a shake starts over from the position held before the first one.
        if (_shaking != null)
            StopCoroutine(_shaking);
        else
            _origin = transform.localPosition;
        _shaking = StartCoroutine(ShakeCoroutine());
    }

    IEnumerator ShakeCoroutine()
    {
        // Unscaled time, so the shake also ends while the game is paused.
        float elapsed = 0;
        while (elapsed < _duration)
        {
            // Only X and Y move, so a follow on Z carries on during the shake.
            transform.localPosition = new Vector3(_origin.x + Random.Range(-1f, 1f) * _magnitude, _origin.y + Random.Range(-1f, 1f) * _magnitude, transform.localPosition.z);
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        transform.localPosition = new Vector3(_origin.x, _origin.y, transform.localPosition.z);
        _shaking = null;
    }
}
