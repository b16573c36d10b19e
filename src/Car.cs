/*
 * Relays movement requests for a car to whoever subscribes, in practice `CarView`. Each public
 * method fires its matching event only when a handler is attached, so calls before subscription do
 * nothing. `FoundObstacle` passes `currentLane` along, so the lane decision uses the car's current
 * index.
 */
using UnityEngine;
using UnityEngine.Events;

public class Car : MonoBehaviour
{
    public UnityAction WillMove;
    public UnityAction WillStopMove;
    public UnityAction<int> WillCalculateNewLane;
    public UnityAction WillMoveRight;
    public UnityAction WillMoveLeft;
    public UnityAction WillMoveForward;

    public int currentLane;

    /// <summary>
    /// `CarView` checks for `BUS` to use a wider side scan when changing lane.
    /// </summary>
    public TypeCar typeCar;
    public enum TypeCar
    {
        BLUE,
        RED,
        WHITE,
        GREY,
        BLACK,
        BUS,
        TAXI,
    }

    public void Move()
    {
        if (WillMove != null)
        {
            WillMove();
        }
    }

    public void StopMove()
    {
        if (WillStopMove != null)
        {
            WillStopMove();
        }
    }

    public void FoundObstacle()
    {
        if (WillCalculateNewLane != null)
        {
            WillCalculateNewLane(currentLane);
        }
    }

    public void MoveForward()
    {
        if (WillMoveForward != null)
        {
            WillMoveForward();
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

}
