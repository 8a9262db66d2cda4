/*
 * Fires rocket volleys from a pool of rockets that are built once in Start and stay inactive until
 * used. Fire starts a repeating ShootGun call. Each ShootGun call reactivates the next pooled
 * rocket, aims it with a lead and a random sideways scatter, and counts it. When the count reaches
 * (int)fireRate, or the target is gone, the repeat is cancelled and the count reset; CeaseFire
 * does the same. SetForEnemy and SetForPlayer overwrite the stats that ShootGun reads at each
 * shot.
 */
using System;
using UnityEngine;

public class RPG : Weapon
{
    public AudioSource gunShotAudio;
    /// <summary>
    /// The target's position, raised 2 units, at the previous shot; ShootGun takes the target's
    /// movement since then as its lead.
    /// </summary>
    Vector3 lastPosition;
    public GameObject weaponProjectile;
    /// <summary>
    /// Shots made in the current volley, which is also the pool index of the next rocket; it runs
    /// from 0 up to (int)fireRate - 1 and returns to 0 when a volley ends.
    /// </summary>
    private int bulletsFired;
    public AudioSource gunHitAudio;
    /// <summary>
    /// Copied onto each rocket, and divides range to give the rocket's lifetime, e.g. 45 / 5 = 9.
    /// </summary>
    public float projectileSpeed = 5;
	protected void Start () {
        base.Start();
        isEnemy = true;
        // The pool size is read before the lines below set fireRate to 1, so it follows the value
        // fireRate had when Start ran, not 1.
        int fireRateInt = (int)fireRate;
        accuracy = 1;
        fireRate = 1;
        range = 45;
        for (int x = 0; x < fireRateInt; x++)
        {
            // Each rocket is created at y = 1000 and then deactivated, so it stays out of play
            // until ShootGun moves it to the muzzle.
            GameObject instantiatedProjectile =
                Instantiate(
                weaponProjectile, new Vector3(0, 1000, 0), Quaternion.identity) as GameObject;

            instantiatedProjectile.name = "RocketProj" + x;
            instantiatedProjectile.tag = "Rocket";
            Rigidbody rbody = instantiatedProjectile.AddComponent(typeof(Rigidbody)) as Rigidbody;
            rbody.useGravity = false;
            SphereCollider col = instantiatedProjectile.AddComponent(typeof (SphereCollider)) as SphereCollider;
            col.isTrigger = true;
            col.radius = .35f;

            Projectiles instantiatedPrg =
                instantiatedProjectile.AddComponent(typeof (Projectiles)) as Projectiles;
            instantiatedPrg.m_isEnemy = true;
            instantiatedPrg.SetAudio(gunHitAudio);
            instantiatedProjectile.SetActive(false);
            instantiatedPrg.explosion = hitEffect;
            m_Projectiles.Add(instantiatedProjectile);
        }
	}
	
	// Update is called once per frame
	protected void Update ()
    {
        base.Update();
	}

    public override void SetForEnemy(bool isTower, float _damage, float rate)
    {
        // Both cases take the caller's damage and rate; only range differs, 1000 for a tower and
        // 45 otherwise.
        if (isTower)
        {
            accuracy = 1;
            fireRate = rate;
            damage = _damage;
            range = 1000;
        }
        else
        {
            accuracy = 1;
            fireRate = rate;
            damage = _damage;
            range = 45;
        }
    }

    public override void SetForPlayer()
    {
        accuracy = .8f;
        damage = 10;
        fireRate = 2;
        range = 10;
    }

    public override void CeaseFire()
    {
        CancelInvoke("ShootGun");
        isFiring = false;
        bulletsFired = 0;
    }

    public override void Fire()
    {
        if (!muzzleJoint.activeSelf)
        {
            muzzleJoint.SetActive(true);
        }
        if (target != null && !isFiring)
        {
            // If fireRate is below 1, (int)fireRate is 0, so this branch is always taken and no
            // volley starts.
            if (bulletsFired >= (int) fireRate)
            {
                CancelInvoke("ShootGun");
                isFiring = false;
                bulletsFired = 0;
            }
            else
            {
                // For example, fireRate 1 gives one shot every 2 s, and fireRate 4 gives one every
                // 0.5 s.
                float interval = 2.0f / fireRate;
                // The lead is measured from here, so the volley's first rocket aims straight at the
                // target.
                lastPosition = target.position + new Vector3(0, 2, 0);
                // The first shot comes after 0.01 s; isFiring then blocks new volleys until
                // ShootGun or CeaseFire clears it.
                InvokeRepeating("ShootGun", .01f, interval);
                isFiring = true;
            }
        }
        if (!isFiring)
        {
            // The next volley starts at pool index 0; a call to Fire while one is running leaves its
            // shot counter alone, so that volley still ends at its count.
            bulletsFired = 0;
        }
    }

    void ShootGun()
    {
        if (target != null )
        {
            isTrueFiring = true;
            Vector3
            targetBody = target.transform.position;
            targetBody.y += 2;
            //Play the fire animation

            Projectiles instantiatedPrg = m_Projectiles[bulletsFired].GetComponent<Projectiles>();
            // The rocket comes from pool slot bulletsFired. Its life is stamped with the current
            // time, and its animation is restarted so a reused rocket starts fresh.
            instantiatedPrg.gameObject.name = "LaserProj" + bulletsFired;
            instantiatedPrg.gameObject.SetActive(true);
            instantiatedPrg.life = Time.time;
            instantiatedPrg.isActive = true;
            // The prefab needs a child named Animator under a child named MODifyer; otherwise Find
            // returns null and this line throws.
            Animation projectileAnimation = instantiatedPrg.transform.Find("MODifyer").Find("Animator").GetComponent<Animation>();
            projectileAnimation.Stop();
            projectileAnimation.Play();
            instantiatedPrg.isActive = true;
            // The rocket spawns two units ahead of the muzzle along the muzzle's forward axis.
            instantiatedPrg.gameObject.transform.position = muzzleJoint.transform.position + muzzleJoint.transform.forward*2;

            // Keeps the spawn point no lower than that fixed height; x and z are left unchanged.
            if (instantiatedPrg.gameObject.transform.position.y < 1.564442f)
                instantiatedPrg.gameObject.transform.position = new Vector3(instantiatedPrg.gameObject.transform.position.x, 1.564442f, instantiatedPrg.gameObject.transform.position.z);

            instantiatedPrg.projectileLife = range / projectileSpeed;
            // The offset is how far the target moved since the last shot; the rocket leads it by
            // twice that.
            float offsetx = target.transform.position.x - lastPosition.x;
            float offsety = (target.transform.position.y + 2) - lastPosition.y;
            float offsetz = target.transform.position.z - lastPosition.z;
            lastPosition = targetBody;
            // Example: if the target moved (1, 0, 0) since the last shot, the aim point is 2 units
            // past its current position on x.
            Vector3 predictedPos = targetBody + new Vector3(offsetx, offsety, offsetz) * 2;
            gunShotAudio.Play();
            Vector3 enemyDirection = Vector3.Normalize(predictedPos - transform.position);
            // Crossing with world up gives a horizontal vector to the side of the aim; it has zero
            // length if the aim points straight up or down.
            Vector3 perpDirection = Vector3.Cross(enemyDirection, new Vector3(0.0f, 1.0f, 0.0f)).normalized;
            // The integer overload excludes its upper bound, so the scatter goes to one side or
            // the other.
            int direction = UnityEngine.Random.Range(0, 2);
            float accuracyLeftOver = 1 - accuracy;
            // With accuracy 1 the range is 0 to 0, so there is no extra random weight.
            float randAccuracy = UnityEngine.Random.Range(0, accuracyLeftOver);

            // The Lerp weight runs from accuracy to 1. Example: accuracy 0.8 with randAccuracy 0.1
            // gives 0.9, so the result is enemyDirection + 0.1 * side + 0.9 * enemyDirection. At
            // weight 1 the result is twice enemyDirection, pointing straight along the aim.
            instantiatedPrg.direction = enemyDirection + Vector3.Lerp(direction == 0 ? perpDirection : -perpDirection, enemyDirection, accuracy + randAccuracy);

            instantiatedPrg.projectileSpeed = projectileSpeed;
                instantiatedPrg.damage = damage;
                instantiatedPrg.m_isEnemy = isEnemy;
                // Setting forward turns the rocket to face its travel vector; only the direction
                // counts here, not the length.
                instantiatedPrg.gameObject.transform.forward = instantiatedPrg.direction;

            MuzzleFlash();

            // Example: with fireRate 1 the first shot already reaches the count, so each volley is
            // one rocket.
            bulletsFired++;
            if (bulletsFired >= (int) fireRate)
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
