/*
 * Decides what a clicked tile should do. Each click draws a random value and raises OnClickTile
 * with the tile and either a model change or a removal, which listeners apply.
 */
using UnityEngine;
using UnityEngine.Events;

public class TileRelax : MonoBehaviour
{
    public UnityAction<TileRelaxInfoView, Affected> OnClickTile;

    [Header("Settings")]
    [SerializeField, Range(0f, 1f)] float _chanceChangeModel = 0.9f;

    public void ClickTile(TileRelaxInfoView info)
    {
        if (OnClickTile != null)
        {
            OnClickTile(info, GetAffected());
        }
    }

    private Affected GetAffected()
    {
        // With the default of 0.9, about 90% of clicks change the model. At 1, every click does,
        // since Random.value never exceeds 1.
        if(Random.value <= _chanceChangeModel)
            return Affected.CHANGEMODEL;
        
        return Affected.REMOVE;
    }

    public enum Affected{
        CHANGEMODEL,
        REMOVE
    }
}
