/*
 * Declares the game's shared enums: music track, building and obstacle kinds, the direction of a
 * fatal hit, menu tabs, sound effects and lane side.
 */
using UnityEngine;
using UnityEngine.UI;
using NorriLix;
using Firebase.Database;
using Firebase;
using Footpath;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;
using UnityEngine.Networking;

public enum BGMType
{
    NONE = 0,
    TITLE = 1,
    GAMEPLAY = 2,
}

public enum BuildingType
{
    NORMAL,
    MRT,
    MINIMART1,
    MINIMART2,
    MINIMART3,
    BRIDGE1,
    SIMPLEWALL,
}

public enum DeadFrom
{
    BEHIND,
    FRONT
}

public enum Menu
{
    HOME,
    CHARACTER,
    RANKING,
    SHOP,
    ETC,
}

/// <summary>
/// Values are implicit from 0 in declaration order, so inserting an entry shifts every later value,
/// including any that are stored as integers.
/// </summary>
public enum ObstacleType
{
    NORMAL,
    BROKE,
    ELECTRICPOLE,
    FRUITCARTMALE,
    PAPAYACARTMALE,
    GRILLEDPORKCARTMALE,
    NORMALOBSTACLE,
    TRASH,
    POSTBOX,
    CARMOVING,
    COINFOOTPATH,
    COIN,
    TIMEFOOTPATH,
    TIME,
    PUDDLE,
    WATERFOOTPATH,
    MAINTAINFOOTPATH,
    MOTORCYCLE,
    DRAIN,
    CAR,
    HUMANCROSS,
    BUSSTOPCHAIRS,
    BUSSTOPSIGN,
    FRUITCARTFEMALE,
    PAPAYACARTFEMALE,
    GRILLEDPORKCARTFEMALE
}

public enum SFXType
{
    BUTTON,
    CHANGELANE,
    COLLECTCLOCK,
    COLLECTCOIN,
    FALLOUT,
    FALLOUT2,
    HITOBJECT,
    HITPERSON,
    LOSE,
    TILEBREAK,
    WATERSPLASH
}

public enum Side
{
    LEFT,
    RIGHT
}
