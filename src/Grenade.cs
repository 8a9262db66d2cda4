/*
 * Throws a physics grenade that explodes when its fuse runs out or, with explodeOnImpact set, on
 * touching layer 8, dealing area damage and showing a reused explosion effect. Player throws go
 * through Activate, which sets a launch velocity from GrenadeVelocity and spawns extra clones
 * scattered by ApplyTargetVariance. Enemy throws go through SetasEnemy and EnemyActivate, which
 * hold the grenade on a carrier for 0.8 seconds before launching it. Update and OnTriggerEnter
 * both lead to Explode, and CleanupExplosion then hides the effect and destroys clone grenades.
 */
using UnityEngine;
using System.Collections;

public class Grenade : Ability {

    public GameObject grenadeMesh = null;
    public Rigidbody rBody = null;
    public GameObject explosion = null;
    /// <summary>
    /// Added both to the upward part of the launch direction and under the square root of the
    /// launch speed in GrenadeVelocity, so larger values throw higher and harder.
    /// </summary>
    public float arcModifier = 0f;
    private GameObject fusionexpl;

    private Transform mTrans = null;
    private Transform abContainer = null;

    protected float explosionTime = 0f;
    private bool isReset = false;
    private float grenadeShake = 1f;
    /// <summary>
    /// Fuse length in seconds, added to Time.time at launch; player grenades use 3, enemy grenades
    /// 4 via SetasEnemy.
    /// </summary>
    private float grenadeTimer = 3f;
    private float[] wLocations = new float[5];

    private GameObject _enemy = null;

    private bool isEnemy = false;
    /// <summary>
    /// When set, contact with layer 8 detonates the grenade early, and the TriggerHelper damage in
    /// both area damage methods is skipped.
    /// </summary>
    public bool explodeOnImpact = false;

    public override float GetRadius()
    {
        return radius;
    }
	// Use this for initialization
	protected override void Start () {
        base.Start();
        rBody.useGravity = false;
        mTrans = transform;
        abContainer = transform.parent;

        if(grenadeTimer < 3f)
        {
            grenadeTimer = 3f;
        }

        fusionexpl = (GameObject)Instantiate(explosion);
        fusionexpl.name = "GrenadeExpl";
        fusionexpl.SetActive(false);

        // Fixed player damage that overwrites any earlier value, so SetasEnemy has to run after
        // Start for its damage to hold.
        damage = 150;
	}

    //Trigger for impact
    void OnTriggerEnter(Collider touching)
    {
        if (isActive && explodeOnImpact && touching.gameObject.layer == 8 && touching.gameObject.layer != 19 && touching.gameObject.layer != 16)
        {
            // Explode clears isActive, so later contacts in the same throw are ignored; only
            // player grenades start the cooldown.
            Explode();
            if (!isEnemy)
                UpdateCooldown();
        }
    }

    public bool GetExplosionTime()
    {
        // True once less than a second of fuse is left or the fuse has passed; before any throw
        // explosionTime is 0, so it is true then too.
        if (explosionTime - Time.time <= 1.0f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
	
    public void SetasEnemy(GameObject enemy, float _damage)
    {
        // Enemy grenades get a 4 second fuse and the given damage truncated to int, e.g. 37.9
        // becomes 37.
        grenadeTimer = 4f;
        damage = (int)_damage;
        _enemy = enemy;
        isEnemy = true;
    }

    // Update is called once per frame
	protected override void Update ()
    {
        base.Update();
        //Time Delay for Active Mode
	    if(isActive == true)
        {
            
            rBody.useGravity = true;

            //Explosion Time
            if (Time.time >= explosionTime)
            {
               
                Explode();

                if(!isEnemy)
                {
                    UpdateCooldown();
                }
            }
        }
	}

    void Explode()
    {
        collider.enabled = false;
        if (!isEnemy)
        {
            AreaDamageEnemies(transform.position, radius, damage);
        }
        else
        {
            AreaDamagePlayers(transform.position, radius, damage);
        }

        // In the scene named Level 1-1, a player grenade deals the Bunker object's full max health
        // as damage wherever it lands.
        if (Application.loadedLevelName == "Level 1-1")
        {
            GameObject bunker = GameObject.Find("Bunker");
            if (bunker != null)
                Debug.Log(Vector3.Distance(transform.position, bunker.transform.position));
            Debug.Log("OMFG GRENADE");
            if (bunker != null && !isEnemy)
            {
                bunker.GetComponent<TowerObject>().TakeDamage((int)bunker.GetComponent<TowerObject>().m_MaxHealth);
            }
        }
        ResetRigidbody();
        grenadeMesh.SetActive(false);
        fusionexpl.SetActive(true);
        fusionexpl.transform.position = transform.position;
        fusionexpl.transform.rotation = Quaternion.identity;
        // The effect's animation is found by the child path MODifyer/Animator; CleanupExplosion
        // uses the same path, so both depend on those child names.
        fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>().Play();
        StartCoroutine(CleanupExplosion());
        audioEffect.Play();
        isActive = false;
        isReset = false;
        Camera.main.SendMessage("Shake", grenadeShake);
    }

    IEnumerator CleanupExplosion()
    {
        Animation explosionAnim = fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>();
        while(explosionAnim.isPlaying)
        {
            yield return null;
        }
        fusionexpl.SetActive(false);

        // Instantiated objects carry Clone in their name, so extra player grenades spawned by
        // Activate are destroyed here, while a grenade whose name lacks it is kept for reuse.
        if (name.Contains("Clone") && !isEnemy)
        {
            Destroy(gameObject);
        }
    }

    IEnumerator GrenadeAttach(GameObject target, GameObject toAttach)
    {
        //Update Location before throw
        GetComponent<TrailRenderer>().enabled = false;
        // With the trail off, the grenade snaps to the carrier and rides along as its child, so
        // the launch starts from wherever the carrier is after the delay.
        transform.position = toAttach.transform.position;
        transform.parent = toAttach.transform;

        yield return new WaitForSeconds(0.8f);

        GetComponent<TrailRenderer>().enabled = true;

        //Activate the Ability
        transform.parent = null;
        grenadeMesh.SetActive(true);
        collider.enabled = true;
        rBody.useGravity = true;
        rBody.velocity = EnemyGrenadeVelocity(target.transform.position, 15);
        explosionTime = Time.time + grenadeTimer;
        transform.root.gameObject.SetActive(true);
        isActive = true;
    }

    public void EnemyActivate(GameObject target, GameObject toAttach)
    {
        StartCoroutine(GrenadeAttach(target, toAttach));
    }

    public override void Activate()
    {
        base.Activate();
    
        //Activate the Ability
        transform.position = player.transform.position + new Vector3(0, 3, 0);
        rBody.useGravity = true;
        rBody.velocity = GrenadeVelocity(abilityTarget);
        collider.enabled = true;

        explosionTime = Time.time + grenadeTimer;
        transform.root.gameObject.SetActive(true);
        grenadeMesh.SetActive(true);
        // Each extra grenade up to length copies this object, takes the same aim, is scattered
        // inside the radius and set to length 1 so its own Activate spawns no further copies;
        // length 3 throws the original plus two clones.
        for(int i = 1; i < length; ++i)
        {
            GameObject clone = Instantiate(gameObject, player.transform.position, Quaternion.identity) as GameObject;
            Grenade g = clone.GetComponent<Grenade>();
            g.abilityTarget = abilityTarget;
            g.ApplyTargetVariance();
            g.length = 1;
            g.Activate();

           clone.rigidbody.useGravity = true;
        }
    }

    public void ApplyTargetVariance()
    {
        // Picks a point uniformly over a disc of the given radius: the sum of two uniform values
        // folded back at 1 has density proportional to r. Example: values 0.7 and 0.6 give u 1.3,
        // folded to 0.7, so the offset lies 0.7 radius from the target.
        float angle = 2.0f * Mathf.PI * Random.value;
        float u = Random.value + Random.value;
        float rad = u;
        if (u > 1)
            rad = 2 - u;
        rad *= radius;
        Vector2 offset = new Vector2(rad * Mathf.Cos(angle), rad * Mathf.Sin(angle));
        abilityTarget += new Vector3(offset.x, 0, offset.y);
    }

    public bool isGrenadeActive()
    {
        return isActive;
    }

    private void ResetAbility()
    {
        //Reset the ability
        if(!isEnemy) transform.parent = abContainer;
        transform.localPosition = Vector3.zero;
        transform.rotation = Quaternion.identity;
        grenadeMesh.SetActive(true);
        isActive = false;
    }

    private void ResetRigidbody()
    {
        rBody.velocity = Vector3.zero;
        rBody.angularVelocity = Vector3.zero;
        rBody.useGravity = false;
    }

    public Vector3 GrenadeVelocity(Vector3 target)
    {
        // The upward part equals the horizontal distance plus arcModifier, so the angle is 45
        // degrees or steeper; speed is sqrt((distance + height difference - 2) * g + arcModifier).
        // Example with arcModifier 0 and g 9.81: a target 12 units away on level ground gives 45
        // degrees and speed sqrt(98.1), about 9.9.
        Vector3 toTarget = target - transform.position;

        // Calculate distance to target
        float yOffset = toTarget.y;
        toTarget.y = 0f;
        float xDist = toTarget.magnitude;

        toTarget.y = xDist + arcModifier;
        xDist += yOffset;

        // Targets within 2 units after adding the height difference get no velocity, which also
        // keeps the square root argument from going negative when arcModifier is not negative.
        if(xDist <= 2f)
        {
            return Vector3.zero;
        }
        float velYAxis = Mathf.Sqrt((xDist - 2f) * Physics.gravity.magnitude + arcModifier);

        return velYAxis * toTarget.normalized;
    }

    public Vector3 EnemyGrenadeVelocity(Vector3 target, float _arcModifier)
    {
        Vector3 toTarget = target - transform.position;

        // Calculate distance to target
        float yOffset = toTarget.y;
        toTarget.y = 0f;
        float xDist = toTarget.magnitude;

        toTarget.y = xDist + _arcModifier;
        xDist += yOffset;

        if (xDist <= 2f)
        {
            return Vector3.zero;
        }


        float velYAxis = Mathf.Sqrt((xDist - 2f) * Physics.gravity.magnitude + _arcModifier);

        return velYAxis * toTarget.normalized;
    }

    private void AreaDamagePlayers(Vector3 location, float radius, float damage)
    {
        if (explodeOnImpact)
        {
            return;
        }

        // Each overlapping collider is handled separately, so an object with several colliders in
        // range is damaged once per collider.
        Collider[] hitColliders = Physics.OverlapSphere(location, radius);

        foreach(Collider col in hitColliders)
        {
            //Hit player
            TriggerHelper tHelper = col.GetComponent<TriggerHelper>();
            if (tHelper != null)
            {
                float distance = (location - tHelper.transform.position).magnitude;
                // Linear falloff: full damage at the centre, zero at the edge and beyond (OverlapSphere
                // can return colliders whose centre lies beyond radius).
                float scale = Mathf.Max(0, 1 - distance / radius);

                // Example: damage 150, radius 10 and a target 4 units away give scale 0.6 and 90
                // damage.
                tHelper.toAttach.gameObject.SendMessage("TakeGrenadeDamage", (damage * scale));
            }
            TriggerHelper_Tank tank = col.GetComponent<TriggerHelper_Tank>();
            if (tank != null)
            {
                float distance = (location - tank.transform.position).magnitude;
                float scale = Mathf.Max(0, 1 - distance / radius);

                tank.toAttach.gameObject.SendMessage("TakeGrenadeDamage", (damage * scale));
            }
        }
    }

    private void AreaDamageEnemies(Vector3 location, float radius, float damage)
    {
        // Towers, vehicles and enemies take damage based on their own max health, towers and
        // vehicles a flat 40 percent with no falloff; only the TriggerHelper branch uses the
        // damage argument.
        Collider[] hitColliders = Physics.OverlapSphere(location, radius);

        foreach (Collider col in hitColliders)
        {
            //regular tower
            TowerObject tower = col.GetComponent<TowerObject>();
            if (tower != null)
            {
                tower.gameObject.SendMessage("TakeGrenadeDamage", (tower.GetMaxHealth() * 0.4f));
            }
            
            //regular enemy
            EnemyInput enemy = col.GetComponent<EnemyInput>();
            if (enemy != null)
            {
                float distance = (location - enemy.rootObject.transform.position).magnitude;
                float scale = Mathf.Max(0, 1 - distance / radius);

                Enemy e = enemy.rootObject.GetComponent<Enemy>();
                EnemyMonkey m = enemy.rootObject.GetComponent<EnemyMonkey>();

                //regular
                if (e != null)
                {
                    // Bosses take 15 percent of max health and others 70 percent, scaled by
                    // falloff; a non-boss with 200 max health, 5 units from the centre of a radius
                    // 10 blast, takes 200 * 0.7 * 0.5 = 70.
                    if (e.isBoss)
                    {
                        enemy.rootObject.SendMessage("TakeGrenadeDamage", (e.GetMaxHealth() * 0.15f *scale));
                    }
                    else 
                    {
                        enemy.rootObject.SendMessage("TakeGrenadeDamage", (e.GetMaxHealth() * 0.7f *scale));
                    }
                }
                else if(m != null)
                {
                    if (m.isBoss)
                    {
                        enemy.rootObject.SendMessage("TakeGrenadeDamage", (m.GetMaxHealth() * 0.15f * scale));
                    }
                    else
                    {
                        enemy.rootObject.SendMessage("TakeGrenadeDamage", (m.GetMaxHealth() * 0.7f * scale));
                    }
                }
            }

            //car Enemy
            VehicleEnemy vehicle = col.GetComponent<VehicleEnemy>();
            if (vehicle != null)
            {
                vehicle.gameObject.SendMessage("TakeGrenadeDamage", (vehicle.GetMaxHealth() * 0.4f));
            } 
            
            VikingFemale viking = col.GetComponent<VikingFemale>();
            if (viking != null)
            {
                viking.gameObject.SendMessage("TakeGrenadeDamage");
            }
            if (!explodeOnImpact)
            {
                //tank
                TriggerHelper tHelper = col.GetComponent<TriggerHelper>();
                if (tHelper != null)
                {
                    float distance = (location - tHelper.transform.position).magnitude;
                    float scale = Mathf.Max(0, 1 - distance / radius);

                    tHelper.toAttach.gameObject.SendMessage("TakeGrenadeDamage", (damage * scale));
                }
            }
        }
    }
}
