using UnityEngine;

/// <summary>
/// Robot monkey. Beams aim at the neck joint under modelRoot (c_chest_jt/c_neck_jt).
/// </summary>
public class EnemyMonkey : EnemyController
{
	public GameObject modelRoot;
}
