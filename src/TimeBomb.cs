/*
 * Throws a bomb on a gravity arc from 3 units above the player, or above a set enemy, toward a
 * target. It explodes after 3 seconds or on a trigger contact outside two excluded layers. Explode
 * deals falloff damage to enemies within radius 10 and shows a reused explosion clamped to y 0 or
 * above. A coroutine then resets the bomb when the explosion clip stops. The cooldown follows only
 * for bombs not set as an enemy's.
 */
using UnityEngine;
using System.Collections;

public class TimeBomb : Ability {
	
	public GameObject bombMesh;
	public GameObject explosion;
	public Rigidbody rBody;
	
	private GameObject fusionexpl;
	
	private Transform mTrans;
	private Transform abContainer;
	
	protected float explosionTime;
	
	private bool isReset;
	
	private float grenadeShake = 1.0f;
	private float explosionRadius = 10.0f;
	private float bombTimer = 3.0f;
	
	private GameObject _enemy;
	private bool isEnemy = false;
	
	private float musicTimer;
	private bool musicCheck;
	
	/// <summary>
	/// Reports the same radius that Explode uses for damage.
	/// </summary>
	public override float GetRadius()
	{
		return explosionRadius;
	}
	
	void OnTriggerEnter(Collider touching)
	{
		// if the grenade hits the collider, block the collision and explode
		if(isActive && touching.gameObject.layer != 19 && touching.gameObject.layer != 16)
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
		if(bombTimer < 3.0f)
			bombTimer = 3.0f;
		
		mTrans = transform;
		abContainer = transform.parent;
		
		// This runs after base.Start, so it replaces any damage set there; it is the value the
		// distance falloff scales.
		damage = 5;	
		fusionexpl = (GameObject)Instantiate(explosion);
		fusionexpl.name = "TimeBombExpl";	
		fusionexpl.SetActive(false);
	}
	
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

		// Once set, the flag clears itself after 10 seconds, counted with deltaTime.
		if(musicCheck)
		{
			musicTimer += Time.deltaTime;
			if(musicTimer >= 10.0f)
			{
				musicTimer = 0;
				musicCheck = false;
			}
		}
	}
	
	void Explode()
	{
		// Do damage to enemies
		AreaDamageEnemies(transform.position, explosionRadius, damage);
		ResetRigidbody();
		bombMesh.SetActive(false);
		
		fusionexpl.SetActive(true);
		fusionexpl.transform.position = transform.position;
		
		// WHY WOULD IT EVEN GO BELOW WHAT THE FUCK MAN
		if(fusionexpl.transform.position.y < 0)
		{
			fusionexpl.transform.position = new Vector3(fusionexpl.transform.position.x, 0, fusionexpl.transform.position.z);
		}
		fusionexpl.transform.parent = null;
		fusionexpl.transform.rotation = Quaternion.identity;
		
		fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>().Stop();
		// Plays the named clip; WaitForExplosionEnd then polls this same Animation component until
		// it stops.
		fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>().Play("ANM_TimeBombExplosion01");
		audioEffect.Play();
		isActive = false;
		isReset = false;
		
		StartCoroutine(WaitForExplosionEnd());
	}
	
	IEnumerator WaitForExplosionEnd()
	{
		
		Animation explosionAnim = fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>();
		
		while(explosionAnim.isPlaying)
		{
			yield return null;	
		}
		
		ResetAbility();
	}
	
	/// <summary>
	/// Unlike Activate, this path sets isActive and shows the mesh itself. It throws from the
	/// object given to SetasEnemy, which must be called first, or _enemy is null.
	/// </summary>
	public void EnemyActivate(GameObject target)
	{
		transform.position = _enemy.transform.position + new Vector3(0,3.0f,0);
		
		bombMesh.SetActive(true);
		rBody.useGravity = true;
		rBody.velocity = GrenadeVelocity(target.transform.position);
		explosionTime = Time.time + bombTimer;
		
		transform.root.gameObject.SetActive(true);
		
		isActive = true;
	}
	
	public override void Activate()
	{
		base.Activate();
		
		transform.position = player.transform.position + new Vector3(0,3.0f,0);
		
		rBody.useGravity = true;
		rBody.velocity = GrenadeVelocity(abilityTarget);
		explosionTime = Time.time + bombTimer;
		
		transform.root.gameObject.SetActive(true);
	}
	void ResetAbility()
	{
		if(!isEnemy)
			transform.parent = abContainer;
		transform.localPosition = Vector3.zero;
		transform.rotation = Quaternion.identity;
		
		fusionexpl.SetActive(false);
		bombMesh.SetActive(true);
		isActive = false;
	}
	void ResetRigidbody()
	{
		rBody.velocity = Vector3.zero;
		rBody.angularVelocity = Vector3.zero;
		rBody.useGravity = false;	
	}
	
	/// <summary>
	/// Aims at 45 degrees with speed sqrt((dist - 2) * g), where dist is the flat distance plus the
	/// height difference. Example: a target 12 units away on level ground gives direction (12,12,0)
	/// normalized and dist 12. With gravity 9.81 the speed is sqrt(98.1), about 9.9. A dist of 2 or
	/// less returns zero, so the bomb simply falls.
	/// </summary>
	public Vector3 GrenadeVelocity(Vector3 target)
	{
		Vector3 bombVelocity = target - transform.position;
		float y = bombVelocity.y;
		bombVelocity.y = 0.0f;
		float 	dist = bombVelocity.magnitude;
		bombVelocity.y = dist;
		dist += y;
		
		if(dist <= 2)
		{
			return Vector3.zero;	
		}
		else
		{
			float vel = Mathf.Sqrt((dist - 2) * Physics.gravity.magnitude);
			
			return vel * bombVelocity.normalized;
		}
	}

	/// <summary>
	/// Sends TimeBombed to each TriggerHelper's attached object, with the same linear falloff as
	/// the enemy version below.
	/// </summary>
	private void AreaDamagePlayers(Vector3 location, float radius, float damage)
	{
    	Collider[] hitColliders = Physics.OverlapSphere(location, radius);
    	foreach (Collider hit in hitColliders)
		{			
			TriggerHelper tHelper = hit.GetComponent<TriggerHelper>();
			
			// Player Health
			if(tHelper != null)
			{
				float distance = (location - tHelper.transform.position).magnitude;
				float ratio = Mathf.Max(0, 1.0f - (distance / radius));

				
				tHelper.toAttach.gameObject.SendMessage("TimeBombed", damage*ratio);	
			}
		}
	}
	
	 private void AreaDamageEnemies(Vector3 location, float radius, float damage)
	{
    	Collider[] hitColliders = Physics.OverlapSphere(location, radius);
    	foreach (Collider hit in hitColliders)
		{			
			EnemyInput enemyE = hit.GetComponent<EnemyInput>();
			
			if(enemyE != null)
			{
				float distance = (location - enemyE.rootObject.transform.position).magnitude;
				// Damage falls off linearly. An enemy 5 units away with a radius of 10 gets ratio
				// 0.5, so damage 5 becomes 2.5. The distance is measured to the root object, which
				// can lie outside the sphere; the ratio stays at 0 there.
				float ratio = Mathf.Max(0, 1.0f - (distance / radius));

				enemyE.rootObject.SendMessage("TimeBombed", damage*ratio);	
			}
		}
	}
}
