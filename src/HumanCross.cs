/*
 * Relays movement, lane, stun, death and model-swap requests to the handlers subscribed to its
 * UnityAction fields, and does nothing for a field with no subscriber. It also holds the lane
 * index that handlers read and change, plus an obstacle type and an instant-move flag.
 */
using UnityEngine;
using UnityEngine.Events;

public class HumanCross : HumanBase
{
    /// <summary>
    /// Lane index shared with handlers; FoundObstacle passes it to the lane calculation.
    /// </summary>
    public int currentLane;

    public UnityAction WillMoveForward;
    public UnityAction WillCheckMove;
    public UnityAction WillStopMove;
    public UnityAction WillMoveLeft;
    public UnityAction WillMoveRight;
    public UnityAction<int> WillCalculateNewLane;
    public UnityAction<DeadFrom> WillDead;
    public UnityAction WillStun;
    public UnityAction WillStand;
    public UnityAction OnRandomModel;

    public ObstacleGenerator.ObstacleCross typeObstacle;
    public bool instantMove;

    public void Move()
    {
        if (WillCheckMove != null) WillCheckMove();
    }

    public void MoveForward()
    {
        if (WillMoveForward != null) WillMoveForward();
    }

    public void FoundObstacle()
    {
        // Passes the current lane so the handler can decide which sides it may test.
        if (WillCalculateNewLane != null) WillCalculateNewLane(currentLane);
    }

    public void MoveLeft()
    {
        if (WillMoveLeft != null) WillMoveLeft();
    }

    public void MoveRight()
    {
        if (WillMoveRight != null) WillMoveRight();
    }

    public void StopMove()
    {
        if (WillStopMove != null) WillStopMove();
    }

    /// <summary>
    /// Marks the human dead before raising the event, so any handler that reads IsAlive already
    /// sees false.
    /// </summary>
    public void Dead(DeadFrom deadFrom)
    {
        SetDead();
        if (WillDead != null) WillDead(deadFrom);
    }

    public void Stun()
    {
        if (WillStun != null) WillStun();
    }

    public void Stand()
    {
        if (WillStand != null) WillStand();
    }

    public void RandomModel()
    {
        if (OnRandomModel != null) OnRandomModel();
    }
}
