/*
 * Splashes water when the player runs through it. A trigger hit by a collider tagged Player calls
 * Interect on the sibling BaseObstacle, and this component plays the particles and the splash
 * sound when that obstacle raises OnInterect.
 */
using UnityEngine;

public class WaterFootpathObstacleView : MonoBehaviour
{
    [SerializeField] ParticleSystem _particle;
    BaseObstacle _baseObstacle;
    private void Start()
    {
        _baseObstacle = GetComponent<BaseObstacle>();

        _baseObstacle.OnInterect += Interect;
    }

    private void Interect()
    {
        Debug.Log("Play Particle");
        _particle.Play();
        SoundManager.Instance.PlaySFX(SFXType.WATERSPLASH);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.CompareTag("Player"))
        {
            _baseObstacle.Interect();
            Debug.Log("Hit by player");
        }
    }
}
