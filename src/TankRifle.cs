/*
 * Fires tank shells in volleys from a pool built once in Start. Start also sets accuracy, fire
 * rate and range, and sets damage for a non-enemy. Fire starts a repeating ShootGun call. Each
 * call reuses the next pooled shell, places it at the muzzle, aims it at a lead point ahead of the
 * target, and counts it. The repeat ends and the count resets when (int)fireRate shells are out or
 * the target is gone; CeaseFire does the same.
 */
using System;
using UnityEngine;

public class TankRifle : Weapon
{
    public AudioSource gunShotAudio;
    /// <summary>
    /// The target's position at the previous shot, with no height added; ShootGun leads by twice
    /// the movement since then.
    /// </summary>
    Vector3 lastPosition;
    public GameObject weaponProjectile;
    /// <summary>
    /// Shells fired in the current volley, which is also the pool index of the next shell.
    /// </summary>
    private int bulletsFired;
    public float projectileSpeed = 5;
	protected void Start () {
        base.Start();
        accuracy = 1;
        // Set before the pool size is read below, so Start builds a pool of exactly 4 shells.
        fireRate = 4;
        // An enemy keeps the damage it already has; only a non-enemy is set to 120.
        if (!isEnemy)
            damage = 120;
        range = 16;
        int fireRateInt = (int)fireRate;
        for (int x = 0; x < fireRateInt; x++)
        {
            GameObject instantiatedProjectile =
                Instantiate(
                weaponProjectile, new Vector3(0, 1000, 0), Quaternion.identity) as GameObject;

            Rigidbody rbody = instantiatedProjectile.AddComponent(typeof(Rigidbody)) as Rigidbody;
            rbody.useGravity = false;
            SphereCollider col = instantiatedProjectile.AddComponent(typeof(SphereCollider)) as SphereCollider;
            col.isTrigger = true;
            col.radius = 1.1f;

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
        base.Update();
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
            if (bulletsFired >= (int)fireRate)
            {
                CancelInvoke("ShootGun");
                isFiring = false;
                bulletsFired = 0;
            }
            else
            {
                // With fireRate 4 the interval is 0.5 s, so the four shells leave at about 0.01,
                // 0.51, 1.01 and 1.51 s.
                float interval = 2.0f / fireRate;
                // The lead is measured from here, so the volley's first shell aims straight at the
                // target.
                lastPosition = target.position;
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

            // The target's own position, with no height added, is both the base of the lead and
            // the next lastPosition.
            Vector3
            targetBody = target.transform.position;
            //Play the fire animation

            Projectiles instantiatedPrg = m_Projectiles[bulletsFired].GetComponent<Projectiles>();
            // The shell comes from pool slot bulletsFired; its life stamp and animation are reset
            // for reuse.
            instantiatedPrg.gameObject.name = "TankProj" + bulletsFired;
            instantiatedPrg.gameObject.SetActive(true);
            instantiatedPrg.life = Time.time;
            instantiatedPrg.isActive = true;
            // The prefab needs a child named Animator under a child named MODifyer; otherwise Find
            // returns null and this line throws.
            Animation projectileAnimation = instantiatedPrg.transform.Find("MODifyer").Find("Animator").GetComponent<Animation>();
            projectileAnimation.Stop();
            projectileAnimation.Play();
            instantiatedPrg.isActive = true;
            instantiatedPrg.gameObject.transform.position = muzzleJoint.transform.position;
            // Example: range 16 at speed 5 gives a lifetime of 3.2.
            instantiatedPrg.projectileLife = range / projectileSpeed;
            float offsetx = target.transform.position.x - lastPosition.x;
            float offsety = target.transform.position.y - lastPosition.y;
            float offsetz = target.transform.position.z - lastPosition.z;
            lastPosition = targetBody;
            // Example: a target that moved (2, 0, 0) since the last shell is led by 4 units on x.
            Vector3 predictedPos = targetBody + new Vector3(offsetx, offsety, offsetz) * 2;
            gunShotAudio.Play();

            Vector3 enemyDirection = Vector3.Normalize(predictedPos - transform.position);
            Vector3 perpDirection = Vector3.Cross(enemyDirection, new Vector3(0.0f, 1.0f, 0.0f)).normalized;
            // The spread goes to one side or the other: the integer overload gives 0 or 1.
            int direction = UnityEngine.Random.Range(0, 2);
            float accuracyLeftOver = 1 - accuracy;
            // With the accuracy of 1 set in Start, the range is 0 to 0 and this is 0.
            float randAccuracy = UnityEngine.Random.Range(0, accuracyLeftOver);
            // At weight 1, Lerp returns enemyDirection itself, so the shell's vector is twice
            // enemyDirection and has no sideways scatter.
            if (direction == 0)
                instantiatedPrg.direction = enemyDirection + Vector3.Lerp(perpDirection, enemyDirection, accuracy + randAccuracy);
            else
                instantiatedPrg.direction = enemyDirection + Vector3.Lerp(-perpDirection, enemyDirection, accuracy + randAccuracy);
            instantiatedPrg.projectileSpeed = projectileSpeed;
            instantiatedPrg.damage = damage;
            instantiatedPrg.m_isEnemy = isEnemy;
            // Setting forward turns the shell to face its travel vector; the vector's length does
            // not matter here.
            instantiatedPrg.gameObject.transform.forward = instantiatedPrg.direction;
            MuzzleFlash();

            bulletsFired++;
            // Example: with fireRate 4, the fourth shell cancels the repeat and resets the count.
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
