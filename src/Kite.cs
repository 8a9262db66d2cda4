/*
 * Flies a kite from the BenFranklin object, or the player if it is absent, toward a point
 * heightFromGround above the aim point, then strikes lightning there. Update eases the kite in
 * until it counts as arrived and starts LightningStrike once; that coroutine damages enemies after
 * a fixed delay, waits for the attack animation to end and resets the kite for the next cast.
 */
using UnityEngine;
using System.Collections;

public class Kite : Ability {

    public Animation lightningStart = null;
    public AudioSource m_LightningStrike = null;

    private bool isAtTarget = false;
    public float speed = 10f;
    public float heightFromGround = 10f;
    private float startTime;
    private float distToTarget;
    private bool playOnce = false;

    private string attackAnimName = "";

    public override float GetRadius()
    {
        return radius;
    }
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        lightningStart.gameObject.SetActive(false);

        int count = 0;
        // Keeps the last animation state whose name contains Attack; if none does, the name stays
        // empty.
        foreach (AnimationState ani in lightningStart)
        {
            if (ani.name.Contains("Attack"))
            {
                attackAnimName = ani.name;
            }
            ++count;
        }
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        if (isActive)
        {
            if (!isAtTarget)
            {
                // Each frame lerps from the current position by a fraction that grows with elapsed
                // time, and the kite counts as arrived when it reaches 0.1; speed 10 and a 50 unit
                // distance reach 0.1 after 0.5 seconds.
                float distCover = (Time.time - startTime) * speed;
                float fracJourney = distCover / distToTarget;
                transform.position = Vector3.Lerp(transform.position, abilityTarget + new Vector3(0f, heightFromGround, 0f), fracJourney);

                if (fracJourney >= 0.1f)
                {
                    isAtTarget = true;
                }
            }
            else
            {
                // playOnce stops the strike from restarting every frame while arrived.
                if (!playOnce)
                {
                    playOnce = true;
                    lightningStart.Stop();
                    StartCoroutine(LightningStrike());
                }
            }
        }
    }

    IEnumerator LightningStrike()
    {
        lightningStart.Play(attackAnimName);
        yield return new WaitForSeconds(1.267f);
        m_LightningStrike.Play();
        Camera.main.SendMessage("Shake", 1f);
        AreaDamageEnemies(abilityTarget, radius, damage);
        while (lightningStart.IsPlaying(attackAnimName))
        {
            yield return null;
        }
        ResetKite();
        playOnce = false;

    }

    private void AreaDamageEnemies(Vector3 location, float radius, float damage)
    {
        Collider[] hitColliders = Physics.OverlapSphere(location, radius);

        int count = 0;
        for(int i = 0; i < hitColliders.Length; ++i)
        {
            // At most length targets are hit, in the order OverlapSphere returns colliders; with
            // length 3 and five enemies in range, only the first three are hit.
            if (count >= length)
            {
                break;
            }

            EnemyInput enemy = hitColliders[i].GetComponent<EnemyInput>();
            if (enemy != null)
            {
                enemy.rootObject.SendMessage("TakeLightningDamage", damage);
                ++count;
            }
            else
            {
                VehicleEnemy vehicle = hitColliders[i].GetComponent<VehicleEnemy>();
                if (vehicle != null)
                {
                    vehicle.gameObject.SendMessage("TakeLightningDamage", damage);
                    ++count;
                }
            }
        }
    }

    public override void Activate()
    {
        base.Activate();

        startTime = Time.time;
        GameObject bFranklin = GameObject.Find("BenFranklin");
        if (bFranklin != null)
        {
            transform.position = bFranklin.transform.position;
        }
        else
        {
            transform.position = player.transform.position;
        }
        // Shifts the start one unit along the parent's local z after the start position is chosen.
        transform.localPosition += new Vector3(0f, 0f, 1f);
        // Measured to the aim point itself, not the raised point the kite flies to.
        distToTarget = Vector3.Distance(transform.position, abilityTarget);

        audioEffect.Play();
        lightningStart.gameObject.SetActive(true);
        lightningStart.Play("ANM_KiteStart_S01");
    }

    private void ResetKite()
    {
        isAtTarget = false;
        isActive = false;
        audioEffect.Stop();
        m_LightningStrike.Stop();
        lightningStart.gameObject.SetActive(false);
    }
}
