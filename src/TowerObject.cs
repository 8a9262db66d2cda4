using UnityEngine;

/// <summary>
/// Enemy building (tower, harvester, base). Hits and blasts wear its health down; at zero it is
/// destroyed and the soldiers posted on it (m_Enemies) fall with it. Its soldiers fire only while
/// the tower is enabled and not being upgraded or built.
/// </summary>
public class TowerObject : MonoBehaviour
{
	public float m_MaxHealth = 500f;
	public Enemy[] m_Enemies = new Enemy[0];
	public bool isDestroyed;

	private float health;
	private bool upgrading;
	private CombatManager cManager;

	void Awake ()
	{
		// Towers are among the level's hostiles the heroes pick their targets from.
		GameObject combat = GameObject.Find("Combat Manager");
		if(combat != null)
		{
			cManager = combat.GetComponent<CombatManager>();
			if(!cManager.lvlEnemyContainer.Contains(gameObject))
				cManager.lvlEnemyContainer.Add(gameObject);
		}
	}

	void Start ()
	{
		health = m_MaxHealth;
	}

	void OnEnable ()
	{
		SetSoldiers(!upgrading);
	}

	void OnDisable ()
	{
		SetSoldiers(false);
	}

	void SetSoldiers (bool active)
	{
		foreach(Enemy soldier in m_Enemies)
			if(soldier != null)
				soldier.enabled = active;
	}

	public float GetMaxHealth ()
	{
		return m_MaxHealth;
	}

	/// <summary>
	/// The building's level sets its health (multiplayer bases).
	/// </summary>
	public void SetHealthMP (float newHealth)
	{
		m_MaxHealth = newHealth;
		health = newHealth;
	}

	public void SetUpgradingorBuilding ()
	{
		upgrading = true;
		SetSoldiers(false);
	}

	public void TakeDamage (float damage)
	{
		if(isDestroyed)
			return;
		health -= damage;
		if(health > 0f)
			return;

		isDestroyed = true;
		if(cManager != null)
			cManager.lvlEnemyContainer.Remove(gameObject);
		foreach(Enemy soldier in m_Enemies)
			if(soldier != null)
				soldier.TakeDamage(soldier.GetMaxHealth());
	}

	public void TakeGrenadeDamage (float damage)
	{
		TakeDamage(damage);
	}

	public void TakeRocketDamage (float damage)
	{
		TakeDamage(damage);
	}

	public void Axed (float damage)
	{
		TakeDamage(damage);
	}

	/// <summary>
	/// The wrecking ball takes 70% of the building, as it does of an ordinary enemy.
	/// </summary>
	public void TakeWreckingBallDamage ()
	{
		TakeDamage(m_MaxHealth * 0.7f);
	}
}
