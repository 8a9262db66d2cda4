/*
 * Base for weapons. It holds the target, the damage values, the firing flags, the muzzle objects
 * and a list of projectiles. Subclasses override Fire, CeaseFire and Update and can use
 * SpawnProjectile and MuzzleFlash. Start creates the projectile list, and OnDestroy cleans up
 * every projectile still in it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour
{
	public Transform target;
	public float damage;
	/// <summary>
	/// A copy of damage taken in Start, so the starting value stays known if damage is later
	/// changed.
	/// </summary>
	public float originalDamage;
	public float accuracy;
	public float range;
	public float fireRate;
	
	/// <summary>
	/// Set and cleared by subclasses and read through IsFiring.
	/// </summary>
	protected bool isFiring;
	protected bool isTrueFiring;
	
	public GameObject  muzzleJoint;
	public Animation    muzzleFlashAnim;
	public GameObject hitEffect;
	public bool isEnemy;
	
	public List<GameObject> m_Projectiles;
	public WeaponItem weaponInfo;

	/// <summary>
	/// Each live projectile that has a Projectiles component gets CleanUp before it is destroyed;
	/// null entries are skipped, and the list is then emptied and shrunk.
	/// </summary>
	void OnDestroy()
	{
		if(m_Projectiles != null)
		{
			for(int i = 0; i < m_Projectiles.Count; i++)
			{
				if(m_Projectiles[i] != null)
				{
					Projectiles projComponent = m_Projectiles[i].GetComponent<Projectiles>();
					
					if(projComponent != null)
					{
						m_Projectiles[i].GetComponent<Projectiles>().CleanUp();
					}
					
					GameObject.Destroy(m_Projectiles[i]);
					m_Projectiles[i].gameObject.SetActive(false);

				}
			}

			m_Projectiles.Clear();
			m_Projectiles.TrimExcess();
		}
	}
    
    protected virtual void Start()
    {
		// The list is only created here, so subclasses that override Start must call base.Start.
		m_Projectiles = new List<GameObject>();

		// The muzzle stays hidden until a weapon shows it while firing.
		if(muzzleJoint != null)
			muzzleJoint.SetActive(false);
		
		originalDamage = damage;
    }
    
	protected virtual void Update()
	{
	}
	
	public virtual bool IsFiring()
    {
     	return isFiring;
    }

	public virtual bool IsTrueFiring()
	{
		return isTrueFiring;
	}
	
	public virtual void SetTrueFire(bool state)
	{
		isTrueFiring = state;
	}

	// Overridable functions for all weapons
    public virtual void Fire()
    {
	}
	
	public virtual void CeaseFire()
	{
	}
	
	public virtual void SetForPlayer()
	{
	}

	public virtual void SetForEnemy(bool isTower, float damage, float rate)
	{
	}

	// Spawn the required bullet instance and return it
    protected virtual GameObject SpawnProjectile()
    {
		// Loads the prefab from Resources on every call and spawns it at the muzzle with no
		// rotation, so muzzleJoint must be set. The instance is returned to the caller and is not
		// added to m_Projectiles here.
		GameObject projectile = Resources.Load ("Weapons/Projectile") as GameObject;
		GameObject spawnedProjectile = Instantiate(projectile, muzzleJoint.transform.position, Quaternion.identity) as GameObject;
		return spawnedProjectile;
    }

    // Flash the muzzle
    protected virtual void MuzzleFlash()
    {
        if (muzzleJoint != null)
        {
            if (!muzzleJoint.activeSelf)
            {
                muzzleJoint.SetActive(true);
            }

            if (muzzleFlashAnim != null)
            {
                // Stopping first makes the flash restart from the beginning even if it is already
                // playing.
                muzzleFlashAnim.Stop();
                muzzleFlashAnim.Play();
            }

            if (muzzleJoint.GetComponentInChildren<ParticleSystem>() != null)
            {
                muzzleJoint.GetComponentInChildren<ParticleSystem>().Play();
            }
        }
    }
}
