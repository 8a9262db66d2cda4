/*
 * Fires single gas shots from a pool of (int)fireRate projectiles that Start builds once, and
 * flags the player as holding a stealth weapon. Update keeps looking for an object tagged Player
 * until it finds one, then calls SetStealthWeapon(true) on its Player component. Fire starts a
 * repeating ShootGun call. Each call reuses the next pooled projectile, tags it Gas, restarts its
 * particles, aims it with a lead and a random sideways scatter, and counts it. The repeat ends
 * when the count reaches (int)fireRate or the target is gone, the same reset that CeaseFire does.
 */
using System;
using UnityEngine;

public class SilentDeadly : Weapon
{
    public AudioSource gunShotAudio;
    /// <summary>
    /// The target's position, raised 2 units, at the previous shot; the lead is measured from here.
    /// </summary>
    protected Vector3 lastPosition;
    public GameObject weaponProjectile;
    /// <summary>
    /// Shots made in the current volley, which is also the pool index of the next projectile.
    /// </summary>
    protected int bulletsFired;
    public float projectileSpeed = 5;
    /// <summary>
    /// Holds the result of the Player tag search; while it is null, Update searches again every
    /// frame.
    /// </summary>
    private GameObject player;

	protected void Start () {
        base.Start();
        int fireRateInt = (int)fireRate;
        for (int x = 0; x < fireRateInt; x++)
        {
            GameObject instantiatedProjectile =
                Instantiate(
                weaponProjectile, new Vector3(0,1000,0), Quaternion.identity) as GameObject;

            Rigidbody rbody = instantiatedProjectile.AddComponent(typeof(Rigidbody)) as Rigidbody;
            rbody.useGravity = false;
            SphereCollider col = instantiatedProjectile.AddComponent(typeof(SphereCollider)) as SphereCollider;
            col.isTrigger = true;
            col.radius = .25f;

            Projectiles instantiatedPrg =
                instantiatedProjectile.AddComponent(typeof(Projectiles)) as Projectiles;
            instantiatedProjectile.SetActive(false);
            instantiatedPrg.explosion = hitEffect;
            m_Projectiles.Add(instantiatedProjectile);
        }
	}
	
	// Update is called once per frame
	protected void Update ()
    {
        if (player == null)
        {
            // Once an object is found it is kept, so the stealth flag is sent at most once. If the
            // found object has no Player component, the flag is never sent.
            player = GameObject.FindGameObjectWithTag("Player");
            if (player != null && player.GetComponent <Player>() != null)
            {
                player.GetComponent<Player>().SetStealthWeapon(true);
            }
        }
        base.Update();
	}

    public override void SetForPlayer()
    {
        accuracy = .8f;
        damage = 10;
        fireRate = 4;
        range = 10;
        accuracy = weaponInfo.accuracy / 100.0f;
        damage = weaponInfo.damage;
        // Example: a weaponInfo fireRate of 40 gives 4 shots per volley, and an accuracy of 80
        // becomes 0.8.
        fireRate = Mathf.Round(weaponInfo.fireRate / 10);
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
        if (!muzzleJoint.activeSelf)
        {
            muzzleJoint.SetActive(true);
        }
        if (target != null && !isFiring)
        {
            // If fireRate is below 1, the count is 0, so this branch is always taken and no volley
            // starts.
            if (bulletsFired >= (int)fireRate)
            {
                CancelInvoke("ShootGun");
                isFiring = false;
                bulletsFired = 0;
            }
            else
            {
                // Example: fireRate 4 gives one shot every 0.5 s.
                float interval = 2.0f / fireRate;
                // The lead is measured from here, so the volley's first shot aims straight at the
                // target.
                lastPosition = target.position + new Vector3(0, 2, 0);
                // The first shot comes 0.1 s after Fire, then one every interval.
                InvokeRepeating("ShootGun", .1f, interval);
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

    protected void ShootGun()
    {
        if (target != null )
        {
            isTrueFiring = true;
            Vector3
            targetBody = target.transform.position;
            targetBody.y += 2;
            //Play the fire animation

            Projectiles instantiatedPrg = m_Projectiles[bulletsFired].GetComponent<Projectiles>();
            instantiatedPrg.gameObject.name = "SilentProj" + bulletsFired;
            // The Gas tag is set each time the projectile is fired; Start gives the pool entries
            // no tag.
            instantiatedPrg.gameObject.tag = "Gas";
            instantiatedPrg.gameObject.SetActive(true);
            instantiatedPrg.life = Time.time;
            instantiatedPrg.isActive = true;
            // GetComponentInChildren also checks the projectile itself; Stop then Play restarts
            // the effect for a reused projectile.
            ParticleSystem projectileParticles = instantiatedPrg.transform.GetComponentInChildren<ParticleSystem>();
            projectileParticles.Stop();
            projectileParticles.Play();
            instantiatedPrg.isActive = true;
            instantiatedPrg.gameObject.transform.position = muzzleJoint.transform.position;
            // Example: range 10 at speed 5 gives a lifetime of 2.
            instantiatedPrg.projectileLife = range / projectileSpeed;
            float offsetx = target.transform.position.x - lastPosition.x;
            float offsety = (target.transform.position.y + 2) - lastPosition.y;
            float offsetz = target.transform.position.z - lastPosition.z;
            lastPosition = targetBody;
            // Example: a target that moved (0, 0, 1) since the last shot is led by 2 units on z.
            Vector3 predictedPos = targetBody + new Vector3(offsetx, offsety, offsetz) * 2;
            gunShotAudio.Play();
            Vector3 enemyDirection = Vector3.Normalize(predictedPos - transform.position);
            Vector3 perpDirection = Vector3.Cross(enemyDirection, new Vector3(0.0f, 1.0f, 0.0f)).normalized;
            // The spread goes to one side or the other: the integer overload gives 0 or 1.
            int direction = UnityEngine.Random.Range(0, 2);
            float accuracyLeftOver = 1 - accuracy;
            // With accuracy 0.8, this draws an extra weight between 0 and 0.2.
            float randAccuracy = UnityEngine.Random.Range(0, accuracyLeftOver);
            // The Lerp weight runs from accuracy to 1. Weight 0.9 gives enemyDirection + 0.1 *
            // side + 0.9 * enemyDirection; weight 1 gives twice enemyDirection, with no sideways
            // lean.
            if (direction == 0)
                instantiatedPrg.direction = enemyDirection + Vector3.Lerp(perpDirection, enemyDirection, accuracy + randAccuracy);
            else
                instantiatedPrg.direction = enemyDirection + Vector3.Lerp(-perpDirection, enemyDirection, accuracy + randAccuracy);
            instantiatedPrg.projectileSpeed = projectileSpeed;
            instantiatedPrg.damage = damage;
            instantiatedPrg.m_isEnemy = isEnemy;
            // Setting forward turns the projectile toward its travel vector; only the direction
            // matters here.
            instantiatedPrg.gameObject.transform.forward = instantiatedPrg.direction;
            MuzzleFlash();

            bulletsFired++;
            // Example: with fireRate 4, the fourth shot ends the volley.
            if (bulletsFired >= (int)fireRate)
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
