/*
 * Fire clones weaponProjectile at the muzzle on every call, with no pool, and attaches a fresh
 * Projectiles component. It sends the clone toward a point 2 units above the target at
 * projectileSpeed, carrying this weapon's damage.
 */
using UnityEngine;

public class MachineGun : Weapon {
	
	public AudioSource gunShotAudio;
	private Vector3 lastPosition;
	public GameObject muzzleFlash_GO;
	public GameObject weaponProjectile;
	public float projectileSpeed = 5f;

	// Use this for initialization
	protected void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	protected void Update () {
		base.Update();
	}
	
	public override void Fire()
	{
		// target is read without a check, so it must be set before Fire is called.
		Vector3 nudgedPosition =  target.transform.position;
		nudgedPosition.y += 2f; //make room for the enemy size
		lastPosition = nudgedPosition;
		
		GameObject bullet = Instantiate(weaponProjectile, muzzleJoint.transform.position, Quaternion.identity) as GameObject; //clone the instance
		Projectiles projBullet = bullet.AddComponent(typeof(Projectiles)) as Projectiles; //add the projectile script
		
		// lastPosition was just set to nudgedPosition, so these differences are zero and the aim
		// point is nudgedPosition itself.
		float rX = nudgedPosition.x - lastPosition.x;
		float rY = nudgedPosition.y - lastPosition.y;
		float rZ = nudgedPosition.z - lastPosition.z;
		
		Vector3 targetPosition = nudgedPosition + (new Vector3(rX, rY, rZ) * 2.0f);
		gunShotAudio.Play();
		
		projBullet.direction = Vector3.Normalize( targetPosition - this.transform.position);
		projBullet.projectileSpeed = projectileSpeed;
		projBullet.damage = damage;
	}
	
	public void MuzzleFlash()
	{
		muzzleFlash_GO.SetActive(true);
	}
}
