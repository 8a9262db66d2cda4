using UnityEngine;

/// <summary>
/// An enemy's walking part; the cutscene events play their clips on its anim.
/// </summary>
public class EnemyPathing : MonoBehaviour
{
	public Animation anim;
}
