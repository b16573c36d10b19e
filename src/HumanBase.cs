/*
 * Keeps an alive flag that derived classes change through virtual setters.
 */
using UnityEngine;

public class HumanBase : MonoBehaviour
{
    public bool IsAlive { get; protected set; }

    public virtual void SetAlive() => IsAlive = true;
    public virtual void SetDead() => IsAlive = false;
}
