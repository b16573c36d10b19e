/*
 * Makes a puddle splash when a moving car reaches it. OnTriggerEnter calls the puddle's own
 * BaseObstacle.Interect when a CARMOVING object enters, and Start subscribes the OnInterect event
 * to Interect. Interect plays the sound and particles and turns on the splash obstacle, which
 * Start hides.
 */
using UnityEngine;

public class PuddleObstacleView : MonoBehaviour
{
    [SerializeField]
    private BaseObstacle _splash;
    [SerializeField]
    private ParticleSystem _particle;

    private BaseObstacle _baseObstacle;

    // Use this for initialization
    void Start()
    {
        _baseObstacle = GetComponent<BaseObstacle>();
        _baseObstacle.OnInterect += Interect;

        _splash.gameObject.SetActive(false);
    }

    private void Interect()
    {
        SoundManager.Instance.PlaySFX(SFXType.WATERSPLASH);
        _particle.Play(true);
        _splash.gameObject.SetActive(true);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.CompareTag("ObstacleMoving"))
        {
            BaseObstacle baseObstacle = other.gameObject.GetComponent<BaseObstacle>();
            // Only car-type moving obstacles set off the splash; other ObstacleMoving objects pass
            // through without effect.
            if (baseObstacle.type == ObstacleType.CARMOVING)
            {
                _baseObstacle.Interect();
            }
        }
    }
}
