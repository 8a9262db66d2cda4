using UnityEngine;

/// <summary>
/// Enemy vehicle. Its own collider takes the hits (it has no EnemyInput children).
/// </summary>
public class VehicleEnemy : EnemyController
{
}
