/*
 * Moving obstacle that asks its ObstacleGenerator to destroy it as soon as it enters a trigger
 * collider whose tag equals _tag. SetMainObstacleGenerator must run first, because OnTriggerEnter
 * uses that reference without a null check.
 */
using UnityEngine;

public class BaseMovingObstacle : BaseObstacle
{
    public enum DirectionMoving
    {
        SAMEPLAYER,
        CROSS
    }

    [Header("Dodge Priority")]
    [Range(0, 10)]
    public int dodgePriority;
    protected ObstacleGenerator _obstacleGenerator;
    public DirectionMoving directionMoving;

    [Header("Tag Destroy")]
    [SerializeField]
    protected string _tag = "DestroyObstacleArea";

    public void SetMainObstacleGenerator(ObstacleGenerator main)
    {
        _obstacleGenerator = main;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.tag == _tag)
        {
            _obstacleGenerator.DestroyObstacle(this);
        }
    }

    public virtual void CallMainFoundObstacle()
    {

    }
}
