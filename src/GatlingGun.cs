/*
 * Fires bursts of pooled projectiles, leading the target and scattering shots sideways by
 * accuracy. Start builds the pool: one inactive trigger projectile per whole unit of fireRate.
 * SetForEnemy or SetForPlayer then fill in the stats. Fire starts ShootGun through
 * InvokeRepeating, and each call launches the pooled projectile at index bulletsFired. The burst
 * stops once the count reaches (int)fireRate or the target is lost, and CeaseFire stops it early.
 */
using UnityEngine;

public class GatlingGun : Weapon {
	
	public AudioSource gunShotAudio;
	protected Vector3 lastPosition;
	public GameObject weaponProjectile;
	protected int bulletsFired;
	public float projectileSpeed = 5f;
	private float interval = 0.35f;
	
	protected void Start () {
		base.Start();
		
		// The pool size is read once. ShootGun indexes the pool by bulletsFired from 0 to
		// (int)fireRate - 1, so fireRate must not grow past this size after Start.
		int amount = (int)fireRate;
		
		for(int i = 0; i < amount; i++)
		{
			GameObject go = Instantiate( weaponProjectile, new Vector3(0f, 1000f, 0f), Quaternion.identity) as GameObject;
			Rigidbody rb = go.AddComponent(typeof(Rigidbody)) as Rigidbody; //adds rigidbody class 
			rb.useGravity = false;
			SphereCollider collider = go.AddComponent(typeof(SphereCollider)) as SphereCollider;
			collider.isTrigger = true;
			collider.radius = .5f;
			Projectiles bullet = go.AddComponent(typeof(Projectiles)) as Projectiles;	
			go.SetActive(false);	
			bullet.explosion = hitEffect;
			m_Projectiles.Add(go);
		}
	}
	
	protected void Update () 
	{
		base.Update();
	}
	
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
			projectileSpeed =  25f;
			damage = _damage;
			range = 14f;
			// Interval in seconds between shots, passed to InvokeRepeating.
			interval = 0.35f;
		}
	}
	
	public override void SetForPlayer()
	{
		accuracy = 0.65f;
		damage = 10f;
		fireRate = 4f;
		projectileSpeed =  25f;
		range = 14f;
		
		accuracy = weaponInfo.accuracy / 100f;
		damage = weaponInfo.damage;
		fireRate = Mathf.Round(weaponInfo.fireRate / 10f);
		range = weaponInfo.range;
		// Example: weaponInfo.fireRate 40 gives fireRate Round(4) = 4 shots per burst, spaced 2 /
		// 4 = 0.5 s apart. An accuracy of 65 becomes 0.65.
		interval = 2f / fireRate;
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
				// The lead is measured from here, so the burst's first shot aims straight at the
				// target.
				lastPosition = target.position + new Vector3(0f, 2f, 0f);
				InvokeRepeating("ShootGun", 0.01f, interval);
				isFiring = true;
			}
		}
		// Any call that leaves the gun idle also clears the count, so the next burst starts from
		// pool slot 0.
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
			Animation ejectAnim = bullet.transform.Find("MODifyer").Find("Animator").GetComponent<Animation>();
			ejectAnim.Stop();
			ejectAnim.Play();
			bullet.isActive = true;
			bullet.gameObject.transform.position = muzzleJoint.transform.position;
			// This is the lifetime in seconds needed to cover range: with range 14 and speed 25 it
			// is 0.56 s.
			bullet.projectileLife = range / projectileSpeed;
			
			// The lead is how far the target moved since the last shot, doubled below.
			float rX = target.transform.position.x - lastPosition.x;
			float rY = target.transform.position.y + 2f - lastPosition.y;
			float rZ = target.transform.position.z - lastPosition.z;
			lastPosition = nudgedPosition;
			
			// Example: if the target moved 1 unit along x since the last shot, the aim point is 2
			// units ahead of its raised position.
			Vector3 targetPosition = nudgedPosition + (new Vector3(rX, rY, rZ) * 2.0f);
			gunShotAudio.Play();
			
			Vector3 enemyDirection = Vector3.Normalize( targetPosition - this.transform.position);
			Vector3 perpDirection = Vector3.Cross(enemyDirection, new Vector3(0f, 1f, 0f)).normalized;
			// The spread goes to one side or the other: the integer overload gives 0 or 1.
			int direction = Random.Range(0, 2);
			float accuracyLeftOver =  1f - accuracy;
			float randomAccuracy = Random.Range(0f, accuracyLeftOver);
			
			if(direction == 0)
			{
				// The Lerp weight runs from accuracy up to 1. At weight 1 the side term vanishes
				// and the direction is twice enemyDirection; at accuracy 0.65, at least 65 percent
				// of the mix points toward the enemy.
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
