using UnityEngine;
using System.Collections;

/// <summary>
/// Gravitizer ability class
/// Inherits from ability class
/// </summary>
public class Gravitizer : Ability 
{

	public GameObject gravitizerMesh;
	public GameObject explosion;
	public Rigidbody rBody;

	private GameObject fusionexpl;

	private Transform mTrans;
	private  Transform abContainer;


	protected float explosionTime;
	private bool isReset = false;
	//grenade variables
	private float grenadeShake = 3.0f;
	private float explosionRadius = 12f;
	private float grenadeTimer = 3.0f;
	private GameObject _enemy;
	private bool isEnemy = false;
	private Animation m_GravAnim;
	private bool m_BHit;	

	public AudioSource m_HitLoop;
	public AudioSource m_FireAudio;

	public override float GetRadius()
	{
		return explosionRadius;
	}
	
	/// <summary>
	/// Collision callback against any trigger object that may have a kinematic
	/// rigidbody attached.
	/// </summary>
	/// <param name="touching">Touching.</param>
	void OnTriggerEnter(Collider touching)
	{
		//This prevents the gravitizer explosion collider from exploding the gravitizer in mid air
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
		//Set up the grenade rigid body component for projectile movement when used
		rBody.useGravity = false;
		mTrans = transform;
		// Captured before any launch so ResetAbility can return the grenade to its original
		// parent.
		abContainer = transform.parent;

		//Make sure there's enough time after explosion for the sound effect to play
		if(grenadeTimer < 3.0f)
		{
			grenadeTimer = 3.0F;
		}

		// Overrides any damage value set by the base class.
		damage = 5;

		// One explosion instance is created here and reused for every detonation.
		fusionexpl = Instantiate(explosion) as GameObject;
		fusionexpl.name = "GravitizerExpl";
		m_GravAnim = fusionexpl.transform.Find("MODifyer").Find("Animator").GetComponent<Animation>();

		fusionexpl.SetActive(false);
	}

	public void SetasEnemy(GameObject enemy)
	{
		_enemy = enemy;
		isEnemy = true;
	}
	
	// Update is called once per frame
	protected override void Update () 
	{
		base.Update();


		
		//If the grenade detonation time has been reached, we detonate
		if(isActive && Time.time >= explosionTime)
		{
			Explode();

			//We don't want to update cooldown if this is an enemy mine
			if(!isEnemy)
			{
				UpdateCooldown();
			}
		}

	}
	
	//This is for the Gravitizer Explosion.
	void Explode()
	{

		//Damage the area around the grenage when it explodes
		AreaDamageEnemies(mTrans.position, explosionRadius, damage);
		ResetRigidbody();
		gravitizerMesh.SetActive(false);
		fusionexpl.SetActive(true);
		fusionexpl.transform.position = mTrans.position;
		// Unparenting keeps the explosion at the detonation point while the grenade itself resets.
		fusionexpl.transform.parent = null;
		fusionexpl.transform.rotation = Quaternion.identity;
		
		// Stopping first restarts the clip from the beginning even if it is still playing.
		m_GravAnim.Stop();
		m_GravAnim.Play();
		
		
		m_FireAudio.Play();
		
		isActive = false;
		isReset = false;
		m_BHit = true;

		//Call this coroutine until the grenade resets
		StartCoroutine(WaitForExplosionEnd());
	}

	/// <summary>
	/// Send the activation to base for validation and launch the grenade.
	/// This is the firing mechanism for the ability
	/// </summary>
	override public void Activate()
	{
		base.Activate();

		//Elevate the grenade somewhat off the player's position
		transform.position = player.transform.position + new Vector3(0.0f, 3.0f, 0.0f);

		//Activate the grenade rigidbody so it responds to gravity
		rBody.useGravity = true;

		//Call grenade's initial velocity function upon firing
		rBody.velocity = GrenadeVelocity(abilityTarget);


		//Calculate the time at which the grenade will detonate
		explosionTime = Time.time + grenadeTimer;
		transform.root.gameObject.SetActive(true);
		//Start the grenade's sound effect
		audioEffect.Play();

	}

	//Play fire audio just after grenade launch sound has ended in activate.
    IEnumerator WaitForSoundEnd() {
        
        while (audioEffect.isPlaying) yield return null;

		m_FireAudio.Play();


	}

	//Play the gravity field animations (start, loop, end) and then reset the grenade
	IEnumerator WaitForExplosionEnd() {
		
		while(m_GravAnim.IsPlaying("ANM_GravitizerHIT_Start_L01_01")) yield return null;

		if(m_BHit) m_HitLoop.Play();

		m_GravAnim.Play("ANM_GravitizerHIT_Loop_L01_01");

		yield return new WaitForSeconds(12.5f);

		m_GravAnim.Stop("ANM_GravitizerHIT_Loop_L01_01");

		if(m_BHit) m_HitLoop.Stop();
		m_GravAnim.Play("ANM_GravitizerHIT_End_L01_01");

		while(m_GravAnim.IsPlaying("ANM_GravitizerHIT_End_L01_01")) yield return null;
		ResetAbility();
	}

	//Reset the Grenade
	void ResetAbility()
	{
		if(!isEnemy)
		{
			transform.parent = abContainer;
		}
		transform.localPosition = Vector3.zero;
		transform.rotation = Quaternion.identity;
		m_BHit = false;
		fusionexpl.SetActive(false);
		gravitizerMesh.SetActive(true);
		isActive = false;
	}
	
	//Define the Grenade's rigidbody reset function, which stops its motion and reverts it to a static rigidbody
	void ResetRigidbody()
	{
		rBody.velocity = Vector3.zero;
		rBody.angularVelocity = Vector3.zero;
		rBody.useGravity = false;

	}
	
	//Define the Grenade's launch velocity function
	//Takes in an argument of the target position so it can calculate its firing angle
	public Vector3 GrenadeVelocity(Vector3 target)
	{
		
		//grenade's initial velocity based on where we are aiming/the target
		//We start by calcualting the vector from our target
		//By getting th magnitude of this vector we solve for the Pythagorean Theorem
		//for the range of our projectile.
		//If we considered the length of this magnitude from any angle, then we could
		//be said to be able to launch a projectile of this magnitude ANY direction.
		//We make it so this vector acts in one direction, and this is how we get how we
		//are aiming.

		Vector3 offset = target - transform.position;
		
		//Save the y offset
		float yOffset = offset.y;
		
		//Remove the y component, making this an x/z vector
		offset.y = 0;
		
		//Grab this vector's magnitude
		float hypotenuse = offset.magnitude;

		//Reset the magnitude to the x/z vector, stripping off the length of the yOffset
		offset.y = hypotenuse;

		//Add back in the yOffset
		hypotenuse += yOffset;

		//If we are closer to the target than 2 units, there will be serious calculation problems
		if (hypotenuse <= 2f)
			return Vector3.zero;

		//Calculate the velocity magnitude needed to hit this position. 2 Units is the minimum distance
		//that the target will always be
		float velocityMagnitude = Mathf.Sqrt((hypotenuse - 2f) * Physics.gravity.magnitude);

		return velocityMagnitude * offset.normalized;

	}


	private void AreaDamageEnemies(Vector3 location, float radius, float damage)
	{
	    var hits = Physics.OverlapSphere(location, radius);
		
	    foreach (var hit in hits) 
		{
			EnemyInput ei = hit.GetComponent<EnemyInput>();

			if (ei != null)
			{
				// Distance is measured to the enemy root, which can lie outside the sphere; mod
				// stays at 0 there.
				float distance = (location - ei.rootObject.transform.position).magnitude;
				// Falloff is linear: at distance 3 in radius 12, mod = 0.75, so damage 5 sends
				// 3.75.
				float mod = Mathf.Max(0, 1 - (distance / radius));
				// Each overlapping collider that has EnemyInput sends its own message.
				ei.rootObject.SendMessage("Gravitate", damage * mod);
			}  
	    }
	}
	
}
