/*
 * Breaks the footpath tile when the player reaches it. A Player-tagged collider entering the
 * trigger calls BaseObstacle.Interect, which raises OnInterect back into Interect. Interect then
 * fires the "broke" animation trigger and the tile-break sound.
 */
using UnityEngine;

public class BrokeFootpathObstacleView : MonoBehaviour
{

    #region Variables

    private Animator _anim;
    private BaseObstacle _baseObstacle;

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        _anim = GetComponent<Animator>();
        _baseObstacle = GetComponent<BaseObstacle>();
        _baseObstacle.OnInterect += Interect;
    }

    #endregion

    private void Interect()
    {
        _anim.SetTrigger("broke");
        SoundManager.Instance.PlaySFX(SFXType.TILEBREAK);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.CompareTag("Player"))
        {
            _baseObstacle.Interect();
        }
    }
}
