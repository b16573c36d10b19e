/*
 * Collectable obstacle: Init activates it, and Active and Inactive set the active flag, then raise
 * OnActive or OnInactive, which ItemView uses to show, hide or animate the model.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(ItemView))]
public class Item : BaseObstacle {
    public UnityAction OnActive;
    public UnityAction OnInactive;

    public ItemData itemData;
    public bool active { get; private set; }
    public override void Init(int row)
    {
        base.Init(row);
        Active();
    }

    public void Active()
    {
        active = true;

        if (OnActive != null)
        {
            OnActive();
        }
    }

    public void Inactive()
    {
        active = false;
        if (OnInactive != null)
        {
            OnInactive();
        }
    }
}
