using UnityEngine;

/// <summary>
/// Spawns a new projectile per shot on a repeating timer and forces accuracy to 0.65 at start.
/// </summary>
public class Pistol : Weapon {
	
	public AudioSource gunShotAudio;
	private Vector3 lastPosition;
	public GameObject muzzleFlash_GO;
	public GameObject weaponProjectile;
	private int bulletsFired;
	public float projectileSpeed = 5f;
	
	protected void Start () {
		base.Start();
		accuracy = 0.65f;
	}
	
	// Update is called once per frame
	protected void Update () {
		base.Update();
	}
	
	public override void Fire()
	{
		if(target != null && !isFiring)
		{	
			// Shot interval in seconds: fireRate 4 gives 0.5; fireRate 0 divides by zero.
			float interval = (2f / fireRate);
			// The lead is measured from here, so the burst's first shot aims straight at the
			// target.
			lastPosition = target.position + new Vector3(0f, 2f, 0f);
			InvokeRepeating("ShootGun", 0.01f, interval);
			isFiring = true;
		}
		
		if(!isFiring)
		{
			bulletsFired = 0;
		}
	}
	
	private void ShootGun()
	{
		if(target != null)
		{
			Vector3 nudgedPosition =  target.transform.position;
			nudgedPosition.y += 2f; //make room for the enemy size
			
			GameObject bullet = Instantiate(weaponProjectile, muzzleJoint.transform.position, Quaternion.identity) as GameObject; //clone the instance
			Projectiles projBullet = bullet.AddComponent(typeof(Projectiles)) as Projectiles; //add the projectile script
			
			float rX = nudgedPosition.x - lastPosition.x;
			float rY = nudgedPosition.y - lastPosition.y;
			float rZ = nudgedPosition.z - lastPosition.z;
			lastPosition = nudgedPosition;
			
			Vector3 targetPosition = nudgedPosition + (new Vector3(rX, rY, rZ) * 2.0f);
			gunShotAudio.Play();
			
			MuzzleFlash();
			
			Vector3 enemyDirection = Vector3.Normalize( targetPosition - this.transform.position);
			Vector3 perpDirection = Vector3.Cross(enemyDirection, new Vector3(0f, 1f, 0f)).normalized;
			// The spread goes to one side or the other: the integer overload gives 0 or 1.
			int direction = Random.Range(0, 2);
			float accuracyLeftOver =  1f - accuracy;
			float randomAccuracy = Random.Range(0f, accuracyLeftOver);
			
			if(direction == 0)
			{
				projBullet.direction = enemyDirection + Vector3.Lerp(perpDirection, enemyDirection, accuracy + randomAccuracy);
			}
			else
			{
				projBullet.direction = enemyDirection + Vector3.Lerp(-perpDirection, enemyDirection, accuracy + randomAccuracy);	
			}
			
			projBullet.projectileSpeed = projectileSpeed;
			projBullet.damage = damage;
			
			bulletsFired++;
			// Uses > rather than >=, so a burst fires fireRate + 1 shots, e.g. 5 when fireRate is
			// 4.
			if(bulletsFired > fireRate)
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
