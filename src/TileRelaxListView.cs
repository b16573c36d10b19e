/*
 * Turns mouse clicks into tile actions. On a left-button press, Update raycasts from the main
 * camera and passes a hit tile to TileRelax. The outcome TileRelax sends back is then applied by
 * changing the tile's model or removing it.
 */
using UnityEngine;

[RequireComponent(typeof(TileRelax))]
public class TileRelaxListView : MonoBehaviour
{

    TileRelax _main;

    private void Awake()
    {
        _main = GetComponent<TileRelax>();
        _main.OnClickTile += AffectedTile;
    }

    private void AffectedTile(TileRelaxInfoView tile, TileRelax.Affected affected)
    {
        // Only the two enum values exist, so one branch always runs.
        if (affected == TileRelax.Affected.CHANGEMODEL)
        {
            tile.RandomTileModel();
        }
        else if (affected == TileRelax.Affected.REMOVE)
        {
            tile.Inactive();
        }
    }
        
    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;


            // Only hits within 10000 units count. TileRelaxInfoView must be on the hit transform
            // itself, not on a parent.
            if (Physics.Raycast(mouseRay, out hit, 10000))
            {
                var tileInfo = hit.transform.GetComponent<TileRelaxInfoView>();

                if (tileInfo != null)
                {
                    _main.ClickTile(tileInfo);
                    Debug.Log("Click Tile : " + hit.transform.gameObject);
                }
            }
        }
    }
}
