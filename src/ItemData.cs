/*
 * Serializable pair of an item kind, coin or time, and its amount.
 */
using UnityEngine;

[System.Serializable]
public class ItemData {
    public enum Type { COIN, TIME }

    public Type type;
    public int amount;

}
