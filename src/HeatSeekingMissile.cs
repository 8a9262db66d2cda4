/*
 * Fires pooled homing missiles at objects on layers 15 and 22 near the aim point, with missiles
 * and explosions as paired lists where index i of one belongs to index i of the other. Activate
 * picks targets and launches missiles, Exploded turns a finished missile into its paired
 * explosion, and each Update runs ExplosionsActive then Reset, which clears the whole pool once no
 * missile is flying and the explosions have shown for over two seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeatSeekingMissile : Ability {

    //Get instances of the Missile Prefab
    public List<GameObject> missiles = null;
    public List<GameObject> explosions = null;

    private List<GameObject> targets = new List<GameObject>();
    public int missileCount = 0;

    private CombatManager cManager = null;
    private float explosionTimer = 0.0f;
    private bool startTimer = false;
    private GameObject noTargetObj = null;

    public AudioSource _impactSound;

    void OnDestroy()
    {
        for (int i = 0; i < missiles.Count; i++)
            Destroy(missiles[i]);
        missiles.Clear();
        missiles.TrimExcess();

        for (int i = 0; i < explosions.Count; i++)
            Destroy(explosions[i]);
        explosions.Clear();
        explosions.TrimExcess();

        targets.Clear();
        targets.TrimExcess();
    }

	protected override void Start ()
    {
        // Without at least one missile and a matching explosion per missile, the ability removes
        // itself before base.Start runs.
        if(missiles.Count <= 0 || explosions.Count <= 0 || missiles.Count != explosions.Count)
        {
            Destroy(gameObject);
            return;
        }

        base.Start();
        // The first child serves as the aim marker when no target is found.
        noTargetObj = transform.GetChild(0).gameObject;
        cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();

        //Fail-safe
        if (missileCount == 0)
            missileCount = 3;

        targets = new List<GameObject>();

        for(int i = 0; i < missiles.Count; i++)
        {
            missiles[i].SetActive(false);
            explosions[i].SetActive(false);
        }
	}
	
	// Update is called once per frame
	protected override void Update ()
    {
        base.Update();
        ExplosionsActive();
        Reset();
	}

    /// <summary>
    /// missile must be an entry of missiles, since its index selects the explosion; the activeSelf
    /// check keeps a second hit from restarting an explosion already showing.
    /// </summary>
    public void Exploded(GameObject missile, Vector3 contactPoint)
    {
        // Plays only if not already playing, so near-simultaneous hits share one sound.
        if (!_impactSound.isPlaying)
            _impactSound.Play();
        
        missile.SetActive(false);
        missile.transform.position = new Vector3(999,999,999);

        //Explode the corresponding explosion
        int index = missiles.IndexOf(missile);

        //Do once
        if(!explosions[index].activeSelf)
        {
            explosions[index].transform.position = contactPoint;
            explosions[index].SetActive(true);
            explosions[index].transform.GetComponentInChildren<Animation>().Play("ANM_HSMissileHIT_S01");
        }
    }

    public void ExplosionsActive()
    {
        // The reset timer starts once no missile is in flight and the first, which every cast
        // launches, has exploded; a new cast stops and clears it.
        for(int i = 0; i < missiles.Count; i++)
        {
            if(missiles[i].activeSelf)
            {
                startTimer = false;
                explosionTimer = 0.0f;
                return;
            }
        }
        startTimer = explosions[0].activeSelf;
    }

    public void Reset()
    {
        if (startTimer)
        {
            // The reset runs on the first frame the accumulated time exceeds 2 seconds, about 121
            // frames at 60 frames per second.
            explosionTimer += Time.deltaTime;
            
            if (explosionTimer <= 2.0f)
                return;    
        }
        else
            return;

        targets.Clear();
        explosionTimer = 0.0f;
        startTimer = false;

        for(int i = 0 ; i < missiles.Count; i++)
        {
            explosions[i].SetActive(false);
            explosions[i].transform.position = new Vector3(999,999,999);
            missiles[i].SetActive(false);
            missiles[i].transform.position = new Vector3(999,999,999);
        }
    }

	public override void Activate()
    {
        //Get a list of targets, also here to prevent the fact that prefabs load up after awake
        GameObject player = cManager.getNextPlayer();
        targets.Clear();

        // Only active objects on layers 15 or 22 within 25 units of the aim point count, in the
        // order OverlapSphere returns them.
        Collider[] hitColliders = Physics.OverlapSphere(abilityTarget, 25.0f);

        foreach(Collider col in hitColliders)
        {
            if ((col.gameObject.layer == 15 || col.gameObject.layer == 22) && col.gameObject.activeSelf)
            {
                targets.Add(col.gameObject);
            }
        }

        //Get players
        if(player != null && targets.Count > 0)
        {
            // missileCount must not exceed missiles.Count; missiles beyond the target count all go
            // to the first target, so 3 missiles and 2 targets send missile 2 to target 0.
            for (int i = 0; i < missileCount; i++)
            {

                missiles[i].transform.position = player.transform.position + player.transform.forward * 3.0f + new Vector3(0, 3.0f, 0);

                //Activate the targeting
                if (i < targets.Count)
                    missiles[i].GetComponent<Missile>().target = targets[i];
                else if (targets.Count > 0)
                    missiles[i].GetComponent<Missile>().target = targets[0];

                missiles[i].SetActive(true);
                missiles[i].GetComponent<Missile>().Seek();
            }
        }
        else if (player != null)
        {
            // With no target, one missile flies at the marker placed on the aim point; nothing
            // launches when getNextPlayer returns null.
            noTargetObj.transform.position = abilityTarget;
            missiles[0].transform.position = player.transform.position + player.transform.forward * 3.0f + new Vector3(0, 3.0f, 0);
            missiles[0].GetComponent<Missile>().target = noTargetObj;
            missiles[0].SetActive(true);
            missiles[0].GetComponent<Missile>().Seek();
        }
    }
}
