using UnityEngine;

/// <summary>
/// Frost giant: its breath attack (the frost effect with its attack collider, under breath) is
/// switched on and off by the cutscene events.
/// </summary>
public class EnemyGiant : MonoBehaviour
{
	public GameObject breath;

	public void PlayBreath (bool enable)
	{
		if(breath == null)
			return;
		breath.SetActive(enable);
		ParticleSystem frost = breath.GetComponentInChildren<ParticleSystem>();
		if(frost != null && enable)
			frost.Play(true);
	}
}
