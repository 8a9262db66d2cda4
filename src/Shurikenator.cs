/*
 * Throws shuriken in groups of three from a pool of (int)fireRate stars built once in Start. Fire
 * starts a repeating ShootGun call at an interval scaled for three stars per call. Each call
 * activates up to three pooled stars in a line, one behind another, aims each at the target with a
 * random sideways scatter, and counts them. Once the count reaches (int)fireRate, or the target is
 * gone, the repeat is cancelled and the count reset, as CeaseFire also does.
 */
using System;
using UnityEngine;

public class Shurikenator : Weapon
{
    public AudioSource gunShotAudio;
    Vector3 lastPosition;
    public GameObject weaponProjectile;
    /// <summary>
    /// Stars thrown in the current volley, which is also the pool index of the next one.
    /// </summary>
    private int bulletsFired;
    public float projectileSpeed = 5;
    protected void Start () {
        base.Start();
        int fireRateInt = (int)fireRate;
        // Pool holds (int)fireRate stars; each call takes three, and the last call of a volley
        // takes only those left, e.g. one for a fireRate of 10.
        for (int x = 0; x < fireRateInt; x++)
        {
            GameObject instantiatedProjectile =
                Instantiate(
                weaponProjectile, new Vector3(0, 1000, 0), Quaternion.identity) as GameObject;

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
        base.Update();
	}

    public override void SetForPlayer()
    {
        accuracy = .8f;
        damage = 3.33f;
        fireRate = 12;
        range = 10;
        // The weaponInfo values replace the defaults above. Accuracy is in percent, and fireRate
        // is divided by 10 and rounded, e.g. 120 becomes 12, which gives four calls of three
        // stars.
        accuracy = weaponInfo.accuracy / 100.0f;
        damage = weaponInfo.damage;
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
                // With three stars per call, fireRate 12 gives 2 / 4 = 0.5 s between calls, and
                // fireRate 10 gives 2 / (10 / 3) = 0.6 s.
                float interval = 2.0f / (fireRate/3);
                InvokeRepeating("ShootGun", .01f, interval);
                isFiring = true;
            }
        }
        if (!isFiring)
        {
            // The next volley starts at pool index 0; a call to Fire while one is running leaves its
            // star counter alone, so that volley still ends at its count.
            bulletsFired = 0;
        }
    }

    void ShootGun()
    {
        if (target != null )
        {
            // Both limits hold: at most three stars per call, and never past (int)fireRate, so the
            // last call of a volley may throw fewer.
            for (int x = 0; x < 3 && bulletsFired < (int)fireRate; x++)
            {
                isTrueFiring = true;
                Vector3
                targetBody = target.transform.position;
                targetBody.y += 2;
                // Because this is set to the current point before the offsets below are taken,
                // those offsets come out zero and predictedPos equals targetBody. Each star
                // therefore aims at the target's position raised by 2.
                lastPosition = targetBody;
                //Play the fire animation

                Projectiles instantiatedPrg = m_Projectiles[bulletsFired].GetComponent<Projectiles>();
                // The star comes from pool slot bulletsFired; its life stamp and animation are
                // reset for reuse.
                instantiatedPrg.gameObject.name = "ShurikenProj" + bulletsFired;
                instantiatedPrg.gameObject.SetActive(true);
                instantiatedPrg.life = Time.time;
                instantiatedPrg.isActive = true;
                // The prefab needs a child named Animator under a child named MODifyer; otherwise
                // Find returns null and this line throws.
                Animation projectileAnimation = instantiatedPrg.transform.Find("MODifyer").Find("Animator").GetComponent<Animation>();
                projectileAnimation.Stop();
                projectileAnimation.Play();
                instantiatedPrg.isActive = true;
                // Later stars in the same call spawn 1.5 units behind the star just thrown, along
                // that star's forward axis. The check x > 0 keeps bulletsFired - 1 pointing at
                // that star and never at -1.
                if (x > 0)
                {
                    instantiatedPrg.gameObject.transform.position = m_Projectiles[bulletsFired - 1].transform.position - m_Projectiles[bulletsFired - 1].transform.forward*1.5f;
                }
                else
                {
                    // The first star of a call spawns one unit ahead of the muzzle.
                    instantiatedPrg.gameObject.transform.position = muzzleJoint.transform.position + muzzleJoint.transform.forward;
                }
                // Example: range 10 at speed 5 gives a lifetime of 2.
                instantiatedPrg.projectileLife = range / projectileSpeed;
                float offsetx = target.transform.position.x - lastPosition.x;
                float offsety = (target.transform.position.y + 2) - lastPosition.y;
                float offsetz = target.transform.position.z - lastPosition.z;
                Vector3 predictedPos = targetBody + new Vector3(offsetx, offsety, offsetz) * 2;
                // Plays once for each star, so up to three times per call.
                gunShotAudio.Play();
                Vector3 enemyDirection = Vector3.Normalize(predictedPos - transform.position);
                // Crossing with world up gives a horizontal vector to the side of the aim; it has
                // zero length for a straight up or down aim.
                Vector3 perpDirection = Vector3.Cross(enemyDirection, new Vector3(0.0f, 1.0f, 0.0f)).normalized;
                // The spread goes to one side or the other: the integer overload gives 0 or 1.
                int direction = UnityEngine.Random.Range(0, 2);
                float accuracyLeftOver = 1 - accuracy;
                // With accuracy 1 the range is 0 to 0, so there is no scatter.
                float randAccuracy = UnityEngine.Random.Range(0, accuracyLeftOver);
                // Lerp weight accuracy + randAccuracy ranges from accuracy to 1; at 1 this gives
                // enemyDirection + enemyDirection, which points along enemyDirection.
                if (direction == 0)
                    instantiatedPrg.direction = enemyDirection + Vector3.Lerp(perpDirection, enemyDirection, accuracy + randAccuracy);
                else
                    instantiatedPrg.direction = enemyDirection + Vector3.Lerp(-perpDirection, enemyDirection, accuracy + randAccuracy);

                instantiatedPrg.projectileSpeed = projectileSpeed;
                instantiatedPrg.damage = damage;
                instantiatedPrg.m_isEnemy = isEnemy;
                // This forward axis is also where the next star in the same call is placed behind.
                instantiatedPrg.gameObject.transform.forward = instantiatedPrg.direction;

                // Advances to the next pool slot, which the loop condition and the check below
                // both read.
                bulletsFired++;
            }

            // The loop above stops at (int)fireRate stars, so the volley stops at its count.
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
