/*
 * Turns physics trigger events into UnityEvents that carry the other object. Entering an "Item"
 * goes to OnTriggerItem, entering an "ObstacleTrigger" or "ObstacleMoving" goes to
 * OnTriggerObstalce, and only leaving an "ObstacleMoving" raises OnTriggerExitObstacle. Any other
 * tag is ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerTrigger : MonoBehaviour
{
    /// <summary>
    /// The non-generic serializable subclass lets Unity show and wire the GameObject event in the
    /// Inspector.
    /// </summary>
    [System.Serializable]
    public class TriggerEvent : UnityEvent<GameObject>{}
    public TriggerEvent OnTriggerItem;
    public TriggerEvent OnTriggerObstalce;
    public TriggerEvent OnTriggerExitObstacle;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Item"))
        {
            if (OnTriggerItem != null)
                OnTriggerItem.Invoke(other.gameObject);
        }
        else if (other.CompareTag("ObstacleTrigger") || other.CompareTag("ObstacleMoving"))
        {
            if (OnTriggerObstalce != null)
                OnTriggerObstalce.Invoke(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("ObstacleMoving"))
        {
            if (OnTriggerExitObstacle != null)
                OnTriggerExitObstacle.Invoke(other.gameObject);
        }
    }
}
