using UnityEngine;

/// <summary>
/// Shared part of the enemy roots (Enemy, EnemyMonkey, VehicleEnemy): health that the damage
/// messages wear down, stuns, shrinking, the weapon it turns on the nearest hero in range, and the
/// death report to the Combat Manager. KillType lists the resource kinds in ResourcePickup's order.
/// </summary>
public class EnemyController : MonoBehaviour
{
	public enum KillType { DARK_MATTER, GOLD, ARTIFACT, HOURGLASS }

	public float maxHealth = 100f;
	public bool isBoss;
	// Hit effects the abilities make for this enemy (SpiralAxe, LovePotion).
	public GameObject priv_axeFX;
	public GameObject priv_multiHeartFx;
	public GameObject priv_singleHeartFx;

	public float health;
	private bool isDead;
	private float stunnedUntil;
	private float minimizedUntil;
	private Vector3 normalScale;
	protected Weapon weapon;
	private CombatManager cManager;

	protected virtual void Awake ()
	{
		// Every enemy signs up with the level's Combat Manager, where the heroes find their targets.
		GameObject combat = GameObject.Find("Combat Manager");
		if(combat != null)
		{
			cManager = combat.GetComponent<CombatManager>();
			if(!cManager.lvlEnemyContainer.Contains(gameObject))
				cManager.lvlEnemyContainer.Add(gameObject);
		}
	}

	protected virtual void Start ()
	{
		health = maxHealth;
		normalScale = transform.localScale;
		weapon = GetComponentInChildren<Weapon>();
		if(weapon != null)
		{
			// A soldier posted on a tower fires with the tower's range.
			weapon.isEnemy = true;
			weapon.SetForEnemy(GetComponentInParent<TowerObject>() != null, weapon.damage, weapon.fireRate);
		}
	}

	protected virtual void Update ()
	{
		if(minimizedUntil > 0f && Time.time >= minimizedUntil)
		{
			minimizedUntil = 0f;
			transform.localScale = normalScale;
		}
		if(stunnedUntil > 0f && Time.time >= stunnedUntil)
		{
			stunnedUntil = 0f;
			ShowHearts(false);
		}
		if(weapon == null || cManager == null)
			return;

		GameObject hero = stunnedUntil > 0f ? null : NearestHero();
		if(hero != null)
		{
			weapon.target = hero.transform;
			if(!weapon.IsFiring() && !weapon.m_Projectiles.Exists(p => p.activeSelf))
				weapon.Fire();
		}
		else if(weapon.target != null)
		{
			StopFiring();
		}
	}

	void OnDisable ()
	{
		if(weapon != null)
			StopFiring();
	}

	/// <summary>
	/// The closest living hero within the weapon's range; heroes carrying a stealth weapon go
	/// unseen.
	/// </summary>
	GameObject NearestHero ()
	{
		GameObject best = null;
		float bestDistance = weapon.range;
		foreach(GameObject hero in cManager.GetPlayerArray())
		{
			Player player = hero.GetComponent<Player>();
			if(player != null && (player.health <= 0f || player.HasStealthWeapon()))
				continue;
			float distance = Vector3.Distance(transform.position, hero.transform.position);
			if(distance <= bestDistance)
			{
				best = hero;
				bestDistance = distance;
			}
		}
		return best;
	}

	protected virtual void StopFiring ()
	{
		weapon.target = null;
		weapon.CeaseFire();
	}

	public float GetMaxHealth ()
	{
		return maxHealth;
	}

	public void TakeDamage (float damage)
	{
		if(isDead)
			return;
		health -= damage;
		if(health <= 0f)
			Die();
	}

	public void TakeGrenadeDamage (float damage)
	{
		TakeDamage(damage);
	}

	public void TakeLightningDamage (float damage)
	{
		TakeDamage(damage);
	}

	public void Axed (float damage)
	{
		if(priv_axeFX != null)
		{
			priv_axeFX.transform.position = transform.position;
			priv_axeFX.SetActive(true);
		}
		TakeDamage(damage);
	}

	public void AxedDirection (Vector3 direction)
	{
		if(priv_axeFX != null)
			priv_axeFX.transform.forward = direction;
	}

	/// <summary>
	/// Smitten: the enemy holds its fire for the given seconds, hearts over its head.
	/// </summary>
	public void LoveStun (float seconds)
	{
		Stun(seconds);
		ShowHearts(true);
	}

	/// <summary>
	/// Caught in the black hole's pull: held for the given strength in seconds.
	/// </summary>
	public void Gravitate (float strength)
	{
		Stun(strength);
	}

	/// <summary>
	/// Frozen in time by the time bomb for the given seconds.
	/// </summary>
	public void TimeBombed (float seconds)
	{
		Stun(seconds);
	}

	/// <summary>
	/// Shrunk to half size for the given strength in seconds.
	/// </summary>
	public void Minimize (float strength)
	{
		if(strength <= 0f)
			return;
		transform.localScale = normalScale * 0.5f;
		minimizedUntil = Mathf.Max(minimizedUntil, Time.time + strength);
	}

	void Stun (float seconds)
	{
		if(seconds > 0f)
			stunnedUntil = Mathf.Max(stunnedUntil, Time.time + seconds);
	}

	void ShowHearts (bool show)
	{
		foreach(GameObject fx in new GameObject[] { priv_multiHeartFx, priv_singleHeartFx })
		{
			if(fx == null)
				continue;
			fx.transform.position = transform.position + Vector3.up * 2f;
			fx.SetActive(show);
		}
	}

	void Die ()
	{
		isDead = true;
		if(weapon != null)
			StopFiring();
		if(cManager != null)
			cManager.ReportDeath(gameObject);

		foreach(GameObject fx in new GameObject[] { priv_axeFX, priv_multiHeartFx, priv_singleHeartFx })
			if(fx != null)
				Destroy(fx);
		Destroy(gameObject);
	}
}
