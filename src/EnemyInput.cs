using UnityEngine;

/// <summary>
/// Marks a collider child of an enemy: whatever hits it is meant for rootObject, the enemy itself.
/// </summary>
public class EnemyInput : MonoBehaviour
{
	public GameObject rootObject;
}
