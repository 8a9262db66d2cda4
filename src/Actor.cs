using UnityEngine;

/// <summary>
/// An interactive object in the level that reacts to touches through its InputManager.
/// </summary>
public class Actor : InteractiveObject
{
}
