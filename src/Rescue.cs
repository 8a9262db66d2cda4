using UnityEngine;

/// <summary>
/// Marks a rescued companion (not a hero): at the level end Evacuation walks it into the portal
/// with its own Walk and PortalIn clips.
/// </summary>
public class Rescue : MonoBehaviour
{
}
