/*
 * Fires shotgun blasts, each made of numberOfBullets pellets taken from a pool that Start builds
 * once. The pool is laid out as consecutive groups, one group per blast of a volley. Fire starts a
 * repeating ShootGun call; each call sends the next group from the muzzle toward points scattered
 * around a lead on the target, then advances the blast counter. When the counter reaches
 * (int)fireRate, or the target is gone, the repeat is cancelled and the counter reset, as
 * CeaseFire also does.
 */
using System;
using UnityEngine;

public class Shotgun : Weapon
{
    public AudioSource gunShotAudio;
    /// <summary>
    /// The target's position at the previous blast; ShootGun uses the movement since then as its
    /// lead.
    /// </summary>
    Vector3 lastPosition;
    public GameObject weaponProjectile;
    public int numberOfBullets;
    /// <summary>
    /// Half of spread, set in Start; each pellet's x and z scatter is drawn from plus or minus this
    /// value.
    /// </summary>
    private float spreadRange;
    public float bulletLife = .5f;
    public float projectileSpeed = 5;
    /// <summary>
    /// Blasts fired in the current volley; it selects which group of pellets in the pool is used
    /// next.
    /// </summary>
    private int bulletsFired;
    public float spread = 40;
    protected void Start () {
        base.Start();
        spreadRange = (spread/2);
        // The muzzle stays hidden until the first blast, when ShootGun switches it back on.
        muzzleJoint.SetActive(false);
        int fireRateInt = (int)fireRate;
        // The pool holds (int)fireRate * numberOfBullets pellets, e.g. fireRate 2 with 5 pellets
        // gives 10, one group for each blast.
        for (int x = 0; x < fireRateInt*numberOfBullets; x++)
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
            instantiatedPrg.explosion = hitEffect;
            instantiatedProjectile.SetActive(false);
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
        // Enemies fire 2 blasts per volley with the given damage; a tower reaches 28 units, others
        // 14.
        if (isTower)
        {
            accuracy = 1;
            fireRate = 2;
            damage = _damage;
            range = 28;
        }
        else
        {
            accuracy = 1;
            fireRate = 2;
            damage = _damage;
            range = 14;
        }
    }

    public override void SetForPlayer()
    {
        accuracy = 1;
        damage = 3;
        fireRate = 2;
        range = 15;
        // The weaponInfo values replace the defaults above. Accuracy is given in percent, e.g. 80
        // becomes 0.8, and fireRate is divided by 10 and rounded, e.g. 18 becomes 2.
        accuracy = weaponInfo.accuracy/100.0f;
        damage = weaponInfo.damage;
        fireRate = Mathf.Round(weaponInfo.fireRate/10);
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
        if (target != null && !isFiring)
        {
            // Example: fireRate 2 gives one blast per second.
            float interval = 2.0f / fireRate;
            // The lead is measured from here, so the volley's first blast aims straight at the
            // target.
            lastPosition = target.position;
            InvokeRepeating("ShootGun", .01f, interval);
            isFiring = true;
        }
        if (!isFiring)
        {
            // The next volley starts at the first group of pellets; a call to Fire while one is
            // running leaves its shot counter alone, so that volley still ends at its count.
            bulletsFired = 0;
        }
    }

    void ShootGun()
    {
        if (target != null )
        {
            // This is where the muzzle hidden in Start is first shown.
            if (!muzzleJoint.activeSelf)
            {
                muzzleJoint.SetActive(true);
            }
            // Sound and flash play once per blast, not once per pellet.
            gunShotAudio.Play();
            MuzzleFlash();
            Vector3
            targetBody = target.transform.position;
            //Play the fire animation
            for (int j = 0; j < numberOfBullets; j++)
            {


                // Blast n uses pool entries n * numberOfBullets through n * numberOfBullets +
                // numberOfBullets - 1; with 5 pellets, the second blast (n = 1) uses entries 5 to
                // 9.
                Projectiles instantiatedPrg = m_Projectiles[j + bulletsFired*numberOfBullets].GetComponent<Projectiles>();
                instantiatedPrg.gameObject.name = "LaserProj" + bulletsFired;
                instantiatedPrg.gameObject.SetActive(true);
                instantiatedPrg.life = Time.time;
                instantiatedPrg.isActive = true;
                Animation projectileAnimation = instantiatedPrg.transform.Find("MODifyer").Find("Animator").GetComponent<Animation>();
                projectileAnimation.Stop();
                projectileAnimation.Play();
                instantiatedPrg.isActive = true;
                instantiatedPrg.gameObject.transform.position = muzzleJoint.transform.position;
                // Each pellet is offset on x and z by up to half the spread either way, centred on
                // the target; the offset is then doubled below.
                float offsetx = target.transform.position.x - lastPosition.x + UnityEngine.Random.Range(-spreadRange, spreadRange);
                // The vertical offset has no random part, so the scatter is in x and z only.
                float offsety = target.transform.position.y - lastPosition.y;
                float offsetz = target.transform.position.z - lastPosition.z + UnityEngine.Random.Range(-spreadRange, spreadRange);
                // Example: range 14 at speed 5 gives a lifetime of 2.8.
                instantiatedPrg.projectileLife = range/projectileSpeed;
                // The doubling also applies to the scatter, so each pellet's aim point lies within
                // plus or minus spread of the led position on x and z, e.g. within 40 units for a
                // spread of 40.
                Vector3 predictedPos = targetBody + new Vector3(offsetx, offsety, offsetz)*2;
                instantiatedPrg.m_isEnemy = isEnemy;
                instantiatedPrg.direction = Vector3.Normalize(predictedPos - transform.position);
                instantiatedPrg.projectileSpeed = projectileSpeed;
                instantiatedPrg.damage = damage;
                instantiatedPrg.gameObject.transform.forward = instantiatedPrg.direction;

            }
            // Updated after the loop so that every pellet of a blast shares the same lead; the
            // next blast measures movement from here.
            lastPosition = targetBody;

            bulletsFired++;
            // Example: with fireRate 2, the second blast ends the volley.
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
