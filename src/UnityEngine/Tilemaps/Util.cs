using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Tilemaps {
    /// <summary>
    /// Declared without a modifier, so it is internal to this assembly despite the
    /// UnityEngine.Tilemaps namespace.
    /// </summary>
    [Serializable]
    enum GridInformationType {
        Integer,
        String,
        Float,
        Double,
        UnityObject,
        Color
    }
}

/// <summary>
/// Direction an entity or object is facing or heading to.
/// </summary>
public enum Orientation {
    /// <summary>Up or North</summary>
    UP,
    /// <summary>Right or East</summary>
    RIGHT,
    /// <summary>Left or West</summary>
    LEFT,
    /// <summary>Down or South</summary>
    DOWN,
    /// <summary>No orientation assigned (when idle).</summary>
    NONE
}

/// <summary>
/// Serializable so Unity can store the wrapped position list as a field of its owner.
/// </summary>
[Serializable]
public struct MDContainer {
    public List<Vector3> list;
}

/// <summary>
/// Data structure to represent a door and a trigger object for that door.
/// </summary>
[Serializable]
public struct Door {
    /// <summary>
    /// The position of the door.
    /// </summary>
    public Vector3 door;

    /// <summary>
    /// The position of the trigger.
    /// </summary>
    public Vector3 trigger;
}

/// <summary>
/// Each value is a separate bit so tags combine; bit 1 is unused and None means no tags.
/// </summary>
[Flags]
public enum DesignTags {
    None = 0,
    OO = 2,
    Doc2 = 4,
    Win = 8,
    Door = 16,
    Holo = 32,
    Rel = 64,
    DM = 128,
    TL = 256,
    PLS = 512,
    BOSS = 1024,
}

/// <summary>
/// Gives position and facing as a function of turn number.
/// </summary>
interface IPath { 
    Vector3 GetPosition(int turn);
    Orientation GetOrientation(int turn);
}
