/*
 * Relays a crossing human's actions to subscribed handlers through events, one public method per
 * action. Each method fires its event only if a handler is attached. `Dead` calls `SetDead` from
 * `HumanBase` before notifying, and the imitate methods update `foundPlayer` before firing, so
 * handlers see the new state. `FoundObstacle` forwards `currentLane`.
 */
using UnityEngine;
using UnityEngine.Events;

public class ConsiderateHumanCross : HumanBase
{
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
    public UnityAction WillImitatePlayer;
    public UnityAction WillCancelImitatePlayer;
    public UnityAction OnRandomModel;

    public ObstacleGenerator.ObstacleCross typeObstacle;
    /// <summary>
    /// Set true by `ImitatePlayer` and false by `CancelImitatePlayer`, before their events fire.
    /// </summary>
    public bool foundPlayer;

    private void Start()
    {
    }

    public void RandomModel()
    {
        if (OnRandomModel != null)
        {
            OnRandomModel();
        }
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

    /// <summary>
    /// `SetDead` runs before `WillDead`, so the base state is already marked dead when handlers
    /// run, even if none is attached.
    /// </summary>
    public void Dead(DeadFrom deadFrom)
    {
        SetDead();
        if (WillDead != null)
        {
            WillDead(deadFrom);
        }
    }

    public void Stun()
    {
        if (WillStun != null)
        {
            WillStun();
        }
    }

    public void Stand()
    {
        if (WillStand != null)
        {
            WillStand();
        }
    }

    public void ImitatePlayer()
    {
        foundPlayer = true;
        if (WillImitatePlayer != null)
        {
            WillImitatePlayer();
        }
    }

    public void CancelImitatePlayer()
    {
        foundPlayer = false;
        if (WillCancelImitatePlayer != null)
        {
            WillCancelImitatePlayer();
        }
    }
}
