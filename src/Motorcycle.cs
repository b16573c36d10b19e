/*
 * Motorcycle state holding its current lane. Each command method raises the matching event, which
 * MotorcycleView binds in Awake, and does nothing when no handler is bound.
 */
using UnityEngine;
using UnityEngine.Events;

public class Motorcycle : HumanBase {
    public UnityEngine.Events.UnityAction WillCheckMove;
    public UnityEngine.Events.UnityAction WillMoveForward;
    public UnityEngine.Events.UnityAction<int> WillCalculateNewLane;
    public UnityEngine.Events.UnityAction WillMoveLeft;
    public UnityEngine.Events.UnityAction WillMoveRight;
    public UnityEngine.Events.UnityAction WillStopMove;
    public UnityEngine.Events.UnityAction<DeadFrom> WillDead;
    /// <summary>
    /// Lane index passed to WillCalculateNewLane by FoundObstacle. The view changes it by one per
    /// lane move.
    /// </summary>
    public int currentLane;

    private void Start() {
    }

    public void Move() {
        if (WillCheckMove != null) WillCheckMove();
    }

    public void MoveForward() {
        if (WillMoveForward != null) WillMoveForward();
    }

    public void FoundObstacle() {
        if (WillCalculateNewLane != null)
            WillCalculateNewLane(currentLane);
    }

    public void MoveLeft() {
        if (WillMoveLeft != null) WillMoveLeft();
    }

    public void MoveRight() {
        if (WillMoveRight != null) WillMoveRight();
    }

    public void StopMove() {
        if (WillStopMove != null) WillStopMove();
    }

    public void Dead(DeadFrom deadFrom) {
        // HumanBase's SetDead runs before WillDead is raised.
        SetDead();
        if (WillDead != null) WillDead(deadFrom);
    }
}
