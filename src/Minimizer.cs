/*
 * Throws a shrinking bomb that explodes on contact with anything outside layers 19 and 16, or when
 * its 3 second fuse ends, sending Minimize to enemies within 12 units. Activate launches it with
 * GrenadeVelocity; Update and OnTriggerEnter lead to Explode, which clears isActive so it runs
 * once per throw, and WaitForExplosionEnd returns the bomb to its container after the explosion
 * animation.
 */
using UnityEngine;
using System.Collections;

public class Minimizer : Ability {
    
    public GameObject minimizerMesh = null;
    public GameObject explosion = null;
    public Rigidbody rBody = null;
    private GameObject fusionexpl;

    private Transform mTrans = null;
    private Transform abContainer = null;
    

    protected float explosionTime = 0f;
    private bool isReset = false;
    private float grenadeShake = 3f;
    /// <summary>
    /// GetRadius reports this 12 unit blast size instead of the inherited radius.
    /// </summary>
    private float explosionRadius = 12f;
    private float grenadeTimer = 3f;

    private GameObject _enemy = null;

    private bool isEnemy = false;

    public override float GetRadius()
    {
        return explosionRadius;
    }

    //Trigger for impact
    void OnTriggerEnter(Collider touching)
    {
        // Once thrown, anything except layers 19 and 16 sets it off.
        if (isActive && touching.gameObject.layer != 19 && touching.gameObject.layer != 16)
        {
            Explode();
            if (!isEnemy)
                UpdateCooldown();
        }
    }

	protected override void Start () {
        base.Start();
        rBody.useGravity = false;
        mTrans = transform;
        abContainer = transform.parent;

        if (grenadeTimer < 3f)
        {
            grenadeTimer = 3f;
        }

        damage = 5;

        fusionexpl = (GameObject)Instantiate(explosion);
        fusionexpl.name = "MinimizerExpl";
        fusionexpl.SetActive(false);
	}
    /// <summary>
    /// Enemy bombs skip the cooldown and are not reparented when reset.
    /// </summary>
    public void SetasEnemy(GameObject enemy)
    {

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
            //Explosion Time
            if (Time.time >= explosionTime)
            {
                Explode();

                if (!isEnemy)
                {
                    UpdateCooldown();
                }
            }
        }
	}

    void Explode()
    {
        AreaDamageEnemies(transform.position, explosionRadius, damage);

        ResetRigidbody();

        minimizerMesh.SetActive(false);
        fusionexpl.SetActive(true);
        fusionexpl.transform.position = transform.position;
        fusionexpl.transform.parent = null;
        fusionexpl.transform.rotation = Quaternion.identity;
        // Stopping before Play restarts the impact clip from its beginning if the effect is reused
        // while still playing.
        fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>().Stop();
        fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>().Play("ANM_MinimizerIMP_L01_03");
        audioEffect.Play();
        isActive = false;
        isReset = false;

        StartCoroutine(WaitForExplosionEnd());
    }

    IEnumerator WaitForExplosionEnd()
    {
        Animation explosionAnim = fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>();
        while (explosionAnim.isPlaying)
        {
            yield return null;
        }
        ResetAbility();
    }

    public override void Activate()
    {
        base.Activate();


        //Activate the Ability
        transform.position = player.transform.position + new Vector3(0, 3, 0);
        rBody.useGravity = true;
        // Position is set first because GrenadeVelocity measures from it.
        rBody.velocity = GrenadeVelocity(abilityTarget);

        explosionTime = Time.time + grenadeTimer;
        // The mesh is not shown here; ResetAbility shows it again after each explosion.
        transform.root.gameObject.SetActive(true);
    }

    private void ResetAbility()
    {
        //Reset the ability
        if (!isEnemy)
        {
            transform.parent = abContainer;
        }
        transform.localPosition = Vector3.zero;
        transform.rotation = Quaternion.identity;
        minimizerMesh.SetActive(true);
        isActive = false;
        // The explosion effect is hidden only here, after its animation ends.
        fusionexpl.SetActive(false);
    }

    private void ResetRigidbody()
    {
        rBody.velocity = Vector3.zero;
        rBody.angularVelocity = Vector3.zero;
        rBody.useGravity = false;
    }

    public Vector3 GrenadeVelocity(Vector3 target)
    {
        // Always aims at 45 degrees, since the upward part equals the horizontal distance, with
        // speed sqrt((distance + height difference - 2) * g); 12 units on level ground with g 9.81
        // give about 9.9. Within 2 units it returns zero and the bomb drops in place.
        Vector3 toTarget = target - transform.position;

        // Calculate distance to target
        float yOffset = toTarget.y;
        toTarget.y = 0f;
        float xDist = toTarget.magnitude;

        toTarget.y = xDist;
        xDist += yOffset;

        if (xDist <= 2.0f)
        {
            return Vector3.zero;
        }
        

        float velYAxis = Mathf.Sqrt((xDist - 2f) * Physics.gravity.magnitude);

        return velYAxis * toTarget.normalized;
    }

    private void AreaDamageEnemies(Vector3 location, float radius, float damage)
    {
        Collider[] hitColliders = Physics.OverlapSphere(location, radius);

        foreach (Collider col in hitColliders)
        {
            EnemyInput enemy = col.GetComponent<EnemyInput>();
            if (enemy != null)
            {
                //Hit controlled enemies
                float distance = (location - enemy.rootObject.transform.position).magnitude;
                // Linear falloff; with damage 5, radius 12 and an enemy 6 units away, Minimize
                // receives 2.5.
                float scale = Mathf.Max(0, 1 - distance / radius);
                enemy.rootObject.SendMessage("Minimize", (damage * scale));
            }
        }
    }
}
