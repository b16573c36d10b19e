/*
 * Base component for anything placed on the track. It holds its ObstacleType, spawn row, damage
 * settings and interaction settings, and it lets other components react to Init and Interect calls
 * through two events.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class BaseObstacle : MonoBehaviour
{
    public UnityAction OnInterect;
    public UnityAction<int> OnInit;
    
    public ObstacleType type;
    public int startRow;
    public DamageData damageData;
    public InterectData interectData;
    /// <summary>
    /// Sets startRow before raising OnInit, so listeners can already read it when the event fires.
    /// </summary>
    public virtual void Init(int row)
    {
        startRow = row;
        OnInit?.Invoke(row);
    }

    public void Interect()
    {
        OnInterect?.Invoke();
    }
}

[Serializable]
public class DamageData
{
    public enum Type
    {
        NONE,
        STOP,
        DIE,
        STUN,
        SLOW
    }

    public Type type;
    public int time;
    public bool enable = true;

    /// <summary>
    /// Whether the player can run forward, hit the obstacle or not
    /// </summary>
    public bool CanMoveForward => type == Type.NONE || type == Type.SLOW;
}

[Serializable]
public class InterectData
{
    public enum Type
    {
        NONE,
        SPLASH
    }

    public Type type;
}
