using UnityEngine;

/// <summary>
/// The heroes' tank: its health, healed by health pickups and worn down by enemy fire and blasts.
/// Losing the tank loses the level.
/// </summary>
public class VehicleControl : MonoBehaviour
{
	public float maxHealth = 1000f;

	private float health;

	void Start ()
	{
		health = maxHealth;
	}

	/// <summary>
	/// healEffect is the heal effect placed on the tank by the pickup; it plays on its own.
	/// </summary>
	public void AddHealth (int amount, GameObject healEffect)
	{
		if(health > 0f)
			health = Mathf.Min(health + amount, maxHealth);
	}

	public void TakeDamage (float damage)
	{
		if(health <= 0f)
			return;
		health -= damage;
		if(health > 0f)
			return;

		GameObject combat = GameObject.Find("Combat Manager");
		if(combat != null)
			combat.GetComponent<CombatManager>().KillThisLevel();
	}

	public void TakeGrenadeDamage (float damage)
	{
		TakeDamage(damage);
	}
}
