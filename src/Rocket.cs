/*
 * Activate launches the rocket from 3 units above the player in a straight line toward the ability
 * target, at speed 35 and without gravity, and arms a 3-second timer. It explodes when that timer
 * runs out in Update or on a trigger contact outside three excluded layers. Explode damages
 * everything in a radius-12 sphere, shows a reused explosion object and starts a coroutine. That
 * coroutine resets the rocket once the explosion animation stops. The cooldown is updated only
 * when the rocket is not set as an enemy's.
 */
using UnityEngine;
using System.Collections;

public class Rocket : Ability {
	
	public Animation RocketAnim;
	public GameObject explosion;
	public GameObject RocketMesh;
	public Rigidbody rBody;
	
	private GameObject fusionexpl;
	
	private Transform mTrans;
	private Transform abContainer;
	
	protected float explosionTime;
	
	private bool isReset;
	
	private float grenadeShake = 3.0f;
	private int explosionRadius = 12;
	private float grenadeTimer = 3.0f;
	
	private GameObject _enemy;
	private bool isEnemy = false;
	public AudioSource RocketFire;
	
	void OnTriggerEnter(Collider touching)
	{
		// if the grenade hits the collider, block the collision and explode
		if(isActive && touching.gameObject.layer != 19 && touching.gameObject.layer != 16 && touching.gameObject.layer != 14)
		{
			Explode();
			if(!isEnemy)
				UpdateCooldown();
		}
			
	}
	// Use this for initialization
	protected override void Start () 
	{
		base.Start();
		rBody.useGravity = false;
		
		
		// If grenade timer isn't max cast it to max
		if(grenadeTimer < 3.0f)
			grenadeTimer = 3.0f;
		
		mTrans = transform;
		abContainer = transform.parent;
		
		damage = 300;	
		// The explosion is created once here and reused on every launch by switching it on and
		// off.
		fusionexpl = (GameObject)Instantiate(explosion);
		fusionexpl.name = "RocketExpl";	
		fusionexpl.SetActive(false);
	}
	
	/// <summary>
	/// An enemy-owned rocket skips the cooldown and is not moved back to its container on reset.
	/// </summary>
	public void SetasEnemy(GameObject enemy)
	{
		_enemy = enemy;
		isEnemy = true;	
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();
		if(isActive && Time.time >= explosionTime)
		{
			Explode();
			if(!isEnemy)
				UpdateCooldown();
		}
		
	}
	
	void Explode()
	{
		// Do damage to enemies
		AreaDamageEnemies(transform.position, explosionRadius, damage);
		ResetRigidbody();
		RocketMesh.SetActive(false);
		
		fusionexpl.SetActive(true);
		fusionexpl.transform.position = transform.position;
		fusionexpl.transform.parent = null;
		fusionexpl.transform.rotation = Quaternion.identity;
		
		fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>().Stop();
		fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>().Play();
		audioEffect.Play();
		// Clearing isActive here stops both the timer and a further trigger contact from exploding
		// the rocket again before the reset.
		isActive = false;
		isReset = false;
		
		// SHAKCE THE SHIT UP
		Camera.main.SendMessage("Shake", grenadeShake);
		
		StartCoroutine(WaitForExplosionEnd());
	}
	
	public override void Activate()
	{
		base.Activate();
		
		transform.position = player.transform.position + new Vector3(0,3.0f,0);
		rBody.velocity = GrenadeVelocity(abilityTarget);
		explosionTime = Time.time + grenadeTimer;
		
		transform.root.gameObject.SetActive(true);
		
		RocketMesh.transform.LookAt(abilityTarget);
		
		RocketAnim.Play();
		RocketFire.Play();
	}
	
	IEnumerator WaitForExplosionEnd()
	{
		
		Animation explosionAnim = fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>();
		
		// If the animation is already stopped, ResetAbility runs at once inside StartCoroutine,
		// before Explode returns.
		while(explosionAnim.isPlaying)
		{
			yield return null;	
		}
		
		
		ResetAbility();
	}
	void ResetAbility()
	{
		if(!isEnemy)
			transform.parent = abContainer;
		transform.localPosition = Vector3.zero;
		transform.rotation = Quaternion.identity;
		
		fusionexpl.SetActive(false);
		RocketMesh.SetActive(true);
		isActive = false;
		RocketAnim.Stop();	
	}
	void ResetRigidbody()
	{
		rBody.velocity = Vector3.zero;
		rBody.angularVelocity = Vector3.zero;
		rBody.useGravity = false;	
	}
	
	/// <summary>
	/// Example: a target 10 units straight ahead gives direction (0,0,1) and velocity (0,0,35). A
	/// target at the rocket's own position normalizes to zero, so the rocket stays still until the
	/// timer fires.
	/// </summary>
	public Vector3 GrenadeVelocity(Vector3 target)
	{
		rBody.useGravity = false;
		Vector3 vel;
		vel = target - transform.position;
		vel = vel.normalized;
	
		// Grenade Speed
		vel = vel * 35;
		return vel;
	}

	/// <summary>
	/// Each collider in the sphere is checked against every component type separately, so an object
	/// is hit once per matching component and once per collider in range. Players take the damage
	/// value, and towers take 75% of max health as rocket damage. Enemies and monkeys take their
	/// full max health, or 30% for bosses, and vehicles take 75%. Viking objects get the message
	/// with no value.
	/// </summary>
	private void AreaDamageEnemies(Vector3 location, float radius, float damage)
	{
    	Collider[] hitColliders = Physics.OverlapSphere(location, radius);
    	foreach (Collider hit in hitColliders)
		{			
			TriggerHelper tHelper = hit.GetComponent<TriggerHelper>();
			
			// Player Health
			if(tHelper != null)
			{
				float distance = (location - tHelper.transform.position).magnitude;
				float ratio = 1.0f - (distance / radius);

				tHelper.toAttach.gameObject.SendMessage("TakeGrenadeDamage", damage);	
			}
			
			// TOWER DAMAGE
			TowerObject tower = hit.GetComponent<TowerObject>();
			if(tower != null)
			{
				tower.gameObject.SendMessage("TakeRocketDamage", tower.GetMaxHealth()*0.75f);
			}
			
			EnemyInput enemyE = hit.GetComponent<EnemyInput>();
			if(enemyE != null)
			{
				float distance = (location - enemyE.rootObject.transform.position).magnitude;
				float ratio = 1.0f - (distance / radius);

				Enemy enemy = enemyE.rootObject.GetComponent<Enemy>();
				EnemyMonkey monkey = enemyE.rootObject.GetComponent<EnemyMonkey>();
				if(enemy != null)
				{
					if(enemy.isBoss)
					{
						enemyE.rootObject.SendMessage("TakeGrenadeDamage", enemy.GetMaxHealth()*0.3f);
					}
					else
					{
						enemyE.rootObject.SendMessage("TakeGrenadeDamage", enemy.GetMaxHealth());
					}
				}
				else if(monkey != null)
				{
					if(monkey.isBoss)
					{
						enemyE.rootObject.SendMessage("TakeGrenadeDamage", monkey.GetMaxHealth()*0.3f);
					}
					else
					{
						enemyE.rootObject.SendMessage("TakeGrenadeDamage", monkey.GetMaxHealth());
					}
				}
			}
			// VEHICLE ENEMY DAMAGE
			VehicleEnemy vehicleE = hit.GetComponent<VehicleEnemy>();
			if(vehicleE != null)
			{
				vehicleE.gameObject.SendMessage("TakeGrenadeDamage", vehicleE.GetMaxHealth()*0.75f);
			}
			VikingFemale viking = hit.GetComponent<VikingFemale>();
			if(viking != null)
			{
				viking.gameObject.SendMessage("TakeGrenadeDamage");		
			}
		}
	} 
}
