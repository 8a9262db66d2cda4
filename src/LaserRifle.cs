/*
 * Fires bursts of pooled laser projectiles, leading the target and scattering shots sideways by
 * accuracy. Start fills the pool with inactive trigger projectiles and passes gunHitAudio to each
 * one when it is set. The stat setters fill accuracy, damage, fireRate and range. Fire schedules
 * ShootGun through InvokeRepeating, and each call launches the pooled projectile at index
 * bulletsFired until the count reaches (int)fireRate or the target is gone. CeaseFire cancels the
 * burst at once.
 */
using UnityEngine;

public class LaserRifle : Weapon {
	
	public AudioSource gunShotAudio;
	public AudioSource gunHitAudio;
	protected Vector3 lastPosition;
	public GameObject weaponProjectile;
	protected int bulletsFired;
	public float projectileSpeed = 5f;
	
	protected void Start () {
		base.Start();
		
		// This makes one projectile per whole unit of fireRate at this moment. ShootGun reads
		// slots 0 to (int)fireRate - 1, so fireRate must not grow past this size after Start.
		int amount = (int)fireRate;

		for(int i = 0; i < amount; i++)
		{
			GameObject go = Instantiate( weaponProjectile, new Vector3(0f, 1000f, 0f), Quaternion.identity) as GameObject;
			Rigidbody rb = go.AddComponent(typeof(Rigidbody)) as Rigidbody; //adds rigidbody class
			rb.useGravity = false;
			SphereCollider collider = go.AddComponent(typeof(SphereCollider)) as SphereCollider;
			collider.isTrigger = true;
			collider.radius = .25f;
			Projectiles bullet = go.AddComponent(typeof(Projectiles)) as Projectiles;	
			go.SetActive(false);	
			if(gunHitAudio != null)
				bullet.SetAudio(gunHitAudio);
			bullet.explosion = hitEffect;
			m_Projectiles.Add(go);
		}
	}
	
	protected void Update () 
	{
		base.Update();
	}
	
	
	/// <summary>
	/// projectileSpeed is left as set, and projectile lifetime is range / projectileSpeed. A tower
	/// with range 1000 and the default speed of 5 gets 200 s.
	/// </summary>
	public override void SetForEnemy(bool isTower, float _damage, float rate)
	{
		if(isTower == true)
		{
			accuracy = 1f;
			fireRate = rate;
			damage = _damage;
			range = 1000f; 
		}
		else
		{
			accuracy = 1f;
			fireRate = rate;
			damage = _damage;
			range = 14f;
		}
	}
	
	public override void SetForPlayer()
	{
		accuracy = 0.8f;
		damage = 10f;
		fireRate = 4f;
		range = 10f;  
		
		accuracy = weaponInfo.accuracy / 100f;
		damage = weaponInfo.damage;
		// Example: weaponInfo.fireRate 60 gives 6 shots per burst, which Fire spaces 2 / 6, about
		// 0.33 s, apart.
		fireRate = Mathf.Round(weaponInfo.fireRate / 10f);
		range = weaponInfo.range;
	}
	
	
	public override void CeaseFire()
	{
		CancelInvoke("ShootGun");
		isFiring = false;
		bulletsFired = 0;
	}
	
	public override void Fire()
	{
		if(muzzleJoint.activeSelf == false)
		{
			muzzleJoint.SetActive(true);
		}
		
		if(target != null && !isFiring)
		{	
			if(bulletsFired >= (int)fireRate)
			{
				CancelInvoke("ShootGun");
				isFiring = false;
				bulletsFired = 0;
			}
			else
			{
				// The interval is recomputed on each burst, so a changed fireRate takes effect at
				// the next Fire.
				float interval = (2f / fireRate);
				// The lead is measured from here, so the burst's first shot aims straight at the
				// target.
				lastPosition = target.position + new Vector3(0f, 2f, 0f);
				InvokeRepeating("ShootGun", 0.01f, interval);
				isFiring = true;
			}
		}
		if(!isFiring)
		{
			bulletsFired = 0;
		}
	}
	
	protected void ShootGun()
	{
		if(target != null)
		{
			isTrueFiring = true;
			Vector3 nudgedPosition =  target.transform.position;
			nudgedPosition.y += 2f; //make room for the enemy size
			
			Projectiles bullet = m_Projectiles[bulletsFired].GetComponent<Projectiles>();
			bullet.gameObject.name = "LaserProj" + bulletsFired;
			bullet.gameObject.SetActive(true);
			bullet.life = Time.time;
			bullet.isActive = true;
			// Tagged projectiles replay their particle system from a cleared state. Others restart
			// the eject animation found under the named children, which must exist.
			if(bullet.gameObject.tag == "ParticleWeapon")
			{
				ParticleSystem system = bullet.transform.GetComponentInChildren<ParticleSystem>();
				system.Stop();
				system.Clear();
				system.Play();
			}
			else
			{
				Animation ejectAnim = bullet.transform.Find("MODifyer").Find("Animator").GetComponent<Animation>();
				ejectAnim.Stop();
				ejectAnim.Play();
			}
			bullet.isActive = true;
			bullet.gameObject.transform.position = muzzleJoint.transform.position;   
			bullet.projectileLife = range / projectileSpeed;
			
			// The lead is how far the target moved since the last shot, doubled below.
			float rX = target.transform.position.x - lastPosition.x;
			// The 2-unit rise matches nudgedPosition and the height set in Fire, so a target that
			// has not moved gives zero lead.
			float rY = target.transform.position.y + 2f -  lastPosition.y;
			float rZ = target.transform.position.z - lastPosition.z;
			lastPosition = nudgedPosition;
			
			Vector3 targetPosition = nudgedPosition + (new Vector3(rX, rY, rZ) * 2.0f);
			if(gunShotAudio != null)
				gunShotAudio.Play();
			
			Vector3 enemyDirection = Vector3.Normalize( targetPosition - this.transform.position);
			Vector3 perpDirection = Vector3.Cross(enemyDirection, new Vector3(0f, 1f, 0f)).normalized;
			// The spread goes to one side or the other: the integer overload gives 0 or 1.
			int direction = Random.Range(0, 2);
			float accuracyLeftOver =  1f - accuracy;
			// randomAccuracy lies in [0, 1 - accuracy], so the Lerp weight below stays between
			// accuracy and 1.
			float randomAccuracy = Random.Range(0f, accuracyLeftOver);
			
			if(direction == 0)
			{
				bullet.direction = enemyDirection + Vector3.Lerp(perpDirection, enemyDirection, accuracy + randomAccuracy);
			}
			else
			{
				bullet.direction = enemyDirection + Vector3.Lerp(-perpDirection, enemyDirection, accuracy + randomAccuracy);	
			}
			
			bullet.projectileSpeed = projectileSpeed;
			bullet.damage = damage;
			bullet.m_isEnemy = isEnemy;
			bullet.gameObject.transform.forward = bullet.direction;

			MuzzleFlash();
			bulletsFired++;
			
			if(bulletsFired >= (int)fireRate)
			{
				CancelInvoke("ShootGun");
				isFiring = false;
				bulletsFired = 0;
			}
		}
		else
		{
			CancelInvoke("ShootGun");
			isFiring = false;
			bulletsFired = 0;	
		}
	}

}
