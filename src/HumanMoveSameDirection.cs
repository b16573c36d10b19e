/*
 * Exposes a walker's actions as public methods that each raise one UnityAction event and do
 * nothing when no handler is attached, leaving the actual movement to whichever component
 * subscribes. FoundObstacle passes currentLane to the lane handler. Dead marks the object dead
 * through SetDead before raising WillDead with the side of the hit.
 */
using UnityEngine;
using UnityEngine.Events;

public class HumanMoveSameDirection : HumanBase
{
    public UnityAction WillCheckMove;
    public UnityAction WillMoveForward;
    public UnityAction<int> WillCalculateNewLane;
    public UnityAction WillMoveLeft;
    public UnityAction WillMoveRight;
    public UnityAction WillStopMove;
    public UnityAction WillStun;
    public UnityAction<DeadFrom> WillDead;
    public UnityAction OnRandomModel;
    public ObstacleGenerator.ObstacleSameDirection typeObstacle;
    public int currentLane;
    public bool instantMove;

    private void Start()
    {
    }

    public void RandomModel()
    {
        OnRandomModel?.Invoke();
    }

    public void Move()
    {
        WillCheckMove?.Invoke();
    }

    public void MoveForward()
    {
        WillMoveForward?.Invoke();
    }

    public void FoundObstacle()
    {
        WillCalculateNewLane?.Invoke(currentLane);
    }

    public void MoveLeft()
    {
        WillMoveLeft?.Invoke();
    }

    public void MoveRight()
    {
        WillMoveRight?.Invoke();
    }

    public void StopMove()
    {
        WillStopMove?.Invoke();
    }

    public void Dead(DeadFrom deadFrom)
    {
        SetDead();
        WillDead?.Invoke(deadFrom);
    }

    public void Stun()
    {
        WillStun?.Invoke();
    }

}
