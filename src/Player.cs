using UnityEngine;

/// <summary>
/// Hero slot ("Player" or "Companions"): the character's health, its weapon, which it turns on the
/// nearest hostile in range, and the status effects pickups give it (magnet, invincibility,
/// damage modifier, speed boost).
/// </summary>
public class Player : MonoBehaviour
{
	public SkinnedMeshRenderer model;
	public int slotID;
	public float health = 100f;

	private float maxHealth = 100f;
	private Weapon weapon;
	private bool magnet;
	private bool invincible;
	private bool stealthWeapon;
	private float damageModifier = 1f;
	private CombatManager cManager;

	void Start ()
	{
		GameObject combat = GameObject.Find("Combat Manager");
		if(combat != null)
			cManager = combat.GetComponent<CombatManager>();
	}

	void Update ()
	{
		if(health <= 0f || cManager == null)
			return;
		if(magnet)
			PullPickups();
		if(weapon == null)
			return;

		Transform best = null;
		float bestDistance = weapon.range;
		foreach(GameObject hostile in cManager.lvlEnemyContainer)
		{
			if(hostile == null || !hostile.activeInHierarchy)
				continue;
			float distance = Vector3.Distance(transform.position, hostile.transform.position);
			if(distance <= bestDistance)
			{
				best = hostile.transform;
				bestDistance = distance;
			}
		}

		if(best != null)
		{
			weapon.target = best;
			if(!weapon.IsFiring())
				weapon.Fire();
		}
		else if(weapon.target != null)
		{
			weapon.target = null;
			weapon.CeaseFire();
		}
	}

	/// <summary>
	/// The magnet draws resource pickups within 10 units to the hero.
	/// </summary>
	void PullPickups ()
	{
		foreach(Collider col in Physics.OverlapSphere(transform.position, 10f))
			if(col.GetComponent<ResourcePickup>() != null)
				col.transform.position = Vector3.MoveTowards(col.transform.position, transform.position, 8f * Time.deltaTime);
	}

	public void SetCharInfo (CharacterItem character)
	{
		maxHealth = character.maxHealth;
		health = maxHealth;
	}

	/// <summary>
	/// The weapon is carried at the slot's origin and takes its stats from its weaponInfo.
	/// </summary>
	public void AttachWeapon (Weapon newWeapon)
	{
		weapon = newWeapon;
		weapon.transform.parent = transform;
		weapon.transform.localPosition = Vector3.zero;
		weapon.transform.localRotation = Quaternion.identity;
		weapon.isEnemy = false;
		if(weapon.weaponInfo != null)
			weapon.SetForPlayer();
	}

	public void AddHealth (int amount)
	{
		if(health > 0f)
			health = Mathf.Min(health + amount, maxHealth);
	}

	public bool InVehicle ()
	{
		return GetComponentInParent<VehicleControl>() != null;
	}

	public void SetMagnet (bool state)
	{
		magnet = state;
	}

	public void SetInvincible (bool state)
	{
		invincible = state;
	}

	/// <summary>
	/// Damage taken is multiplied by this; 1 is normal.
	/// </summary>
	public void SetDamageModifier (float modifier)
	{
		damageModifier = modifier;
	}

	/// <summary>
	/// Boosts the hero's speed; a SpeedBoost effect under the hero ends it.
	/// </summary>
	public void SetSpeedBoost ()
	{
		AstarAI ai = GetComponent<AstarAI>();
		if(ai != null)
			ai.SetSpeedBoost(true);
		SpeedBoost turbo = GetComponentInChildren<SpeedBoost>();
		if(turbo != null)
			turbo.StartTurbo();
	}

	/// <summary>
	/// A hero carrying a stealth weapon is not seen by the enemies.
	/// </summary>
	public void SetStealthWeapon (bool state)
	{
		stealthWeapon = state;
	}

	public bool HasStealthWeapon ()
	{
		return stealthWeapon;
	}

	public void SetMuzzleInactive ()
	{
		if(weapon != null && weapon.muzzleJoint != null)
			weapon.muzzleJoint.SetActive(false);
	}

	public void TakeDamage (float damage)
	{
		if(health <= 0f || invincible)
			return;
		health -= damage * damageModifier;
		if(health > 0f)
			return;

		health = 0f;
		if(weapon != null)
		{
			weapon.target = null;
			weapon.CeaseFire();
		}
		// The last hero down loses the level.
		if(cManager != null && cManager.getNextPlayer() == null)
			cManager.KillThisLevel();
	}

	public void TakeGrenadeDamage (float damage)
	{
		TakeDamage(damage);
	}
}
