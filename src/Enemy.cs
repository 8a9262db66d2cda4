using UnityEngine;

/// <summary>
/// Alien soldier. One posted on a tower (a TowerObject above it, listing it in m_Enemies) fires
/// with the tower's range and the damage the building's level gives it.
/// </summary>
public class Enemy : EnemyController
{
	public bool GetInTower ()
	{
		return GetComponentInParent<TowerObject>() != null;
	}

	public void SetDamage (int damage)
	{
		Weapon weapon = GetComponentInChildren<Weapon>();
		if(weapon != null)
			weapon.damage = damage;
	}
}
