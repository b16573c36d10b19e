/*
 * Shows an Item's model in step with its state. Start subscribes to the item's OnActive and
 * OnInactive events. Activation shows the model with its rotation reset. Deactivation hides it at
 * once or, for time-type obstacles, first spins it and plays particles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using UnityEngine;

public class ItemView : MonoBehaviour {
    [SerializeField] GameObject _itemObj;
    Item _item;

    [Header("Time Effect")] [SerializeField] float _timeRotate;
    [SerializeField] float _speedRotate;
    [SerializeField] List<ParticleSystem> _particlesList;
    void Start()
    {
        _item = GetComponent<Item>();
        _item.OnActive += Active;
        _item.OnInactive += Inactive;
    }

    private void Active()
    {
        _itemObj.SetActive(true);
        _itemObj.transform.localEulerAngles = Vector3.zero;
    }

    private void Inactive()
    {
        if(_item.type == ObstacleType.TIME || _item.type == ObstacleType.TIMEFOOTPATH)
        {
            StartCoroutine(PlayAnimationTime());
        }
        else
        {
            _itemObj.SetActive(false);
        }
    }

    /// <summary>
    /// Spins the model about Y at _speedRotate degrees per second for _timeRotate seconds, then
    /// plays every listed particle system, hides the model and resets its rotation.
    /// </summary>
    IEnumerator PlayAnimationTime()
    {
        SoundManager.Instance.PlaySFX(SFXType.COLLECTCLOCK);
        float yRotate = 0;
        float time = _timeRotate;
        while(time > 0)
        {
            time -= Time.deltaTime;
            yRotate += Time.deltaTime * _speedRotate;
            _itemObj.transform.localEulerAngles = new Vector3(0, yRotate);
            yield return null;
        }

        foreach(var particle in _particlesList)
        {
            particle.Play();
        }

        _itemObj.SetActive(false);
        _itemObj.transform.localEulerAngles = Vector3.zero;
        yield return null;
    }
}
