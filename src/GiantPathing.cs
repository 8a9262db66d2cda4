using UnityEngine;

/// <summary>
/// The frost giant's walking part.
/// </summary>
public class GiantPathing : EnemyPathing
{
}
