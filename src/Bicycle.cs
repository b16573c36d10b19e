/*
 * Bicycle raises events rather than acting itself: each public method invokes its matching
 * UnityAction only when something is subscribed, so the listeners decide how to check, move, turn,
 * stop or die. FoundObstacle hands the current lane to the new-lane listener, and Dead marks the
 * human dead before notifying.
 */
using UnityEngine;
using UnityEngine.Events;

public class Bicycle : HumanBase
{
    public UnityAction WillCheckMove;
    public UnityAction WillMoveForward;
    public UnityAction<int> WillCalculateNewLane;
    public UnityAction WillMoveLeft;
    public UnityAction WillMoveRight;
    public UnityAction WillStopMove;
    public UnityAction<DeadFrom> WillDead;

    public int currentLane;

    private void Start()
    {

    }

    public void Move()
    {
        if (WillCheckMove != null)
        {
            WillCheckMove();
        }
    }

    public void MoveForward()
    {
        if (WillMoveForward != null)
        {
            WillMoveForward();
        }
    }

    public void FoundObstacle()
    {
        if (WillCalculateNewLane != null)
        {
            WillCalculateNewLane(currentLane);
        }
    }

    public void MoveLeft()
    {
        if (WillMoveLeft != null)
        {
            WillMoveLeft();
        }
    }

    public void MoveRight()
    {
        if (WillMoveRight != null)
        {
            WillMoveRight();
        }
    }

    public void StopMove()
    {
        if (WillStopMove != null)
        {
            WillStopMove();
        }
    }

    public void Dead(DeadFrom deadFrom)
    {
        // SetDead runs even when no WillDead listener is attached.
        SetDead();
        if (WillDead != null)
        {
            WillDead(deadFrom);
        }
    }
}
