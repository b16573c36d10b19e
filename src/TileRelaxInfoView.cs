/*
 * Represents one clickable tile with several alternate models, only one of which,
 * _currentTileActive, is shown at a time. It plays a particle effect and break sound when changed
 * or removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileRelaxInfoView : MonoBehaviour
{
    [SerializeField] List<GameObject> _tileModelsList;

    private BoxCollider _boxCollider;


    [SerializeField] GameObject _currentTileActive;
    [SerializeField] ParticleSystem particle;

    private void Awake(){
        _boxCollider = GetComponent<BoxCollider>();
    }

    public void RandomTileModel()
    {
        particle.Play();
        SoundManager.Instance.PlaySFX(SFXType.TILEBREAK);
        // The draw can pick the model already shown. In that case nothing is swapped, but the
        // effect and sound have already played.
        var tileSelect = _tileModelsList[Random.Range(0, _tileModelsList.Count)];
        if (_currentTileActive != tileSelect)
        {
            _currentTileActive.SetActive(false);
            tileSelect.SetActive(true);
            _currentTileActive = tileSelect;
        }
    }

    /// <summary>
    /// Re-enables the collider so raycasts can hit the tile again.
    /// </summary>
    public void Active()
    {
        _currentTileActive.SetActive(true);
        _boxCollider.enabled = true;
    }

    public void Inactive()
    {
        // Disabling the collider keeps later clicks from reaching the removed tile.
        _currentTileActive.SetActive(false);
        _boxCollider.enabled = false;
        particle.Play();
        SoundManager.Instance.PlaySFX(SFXType.TILEBREAK);
    }

}
