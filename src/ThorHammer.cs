/*
 * Drives a beam weapon that can strike up to three targets at once. Fire builds the target list
 * from the primary target and nearby colliders, starts the sound and schedules ApplyDamage every
 * second. Each frame, Update redraws one jittered line renderer per target while firing lasts, the
 * fire window is open, a forward raycast hits and a target is set. When any of these fails, Update
 * resets every flag, timer, hit effect and renderer, and cancels ApplyDamage. lineRenderGroup and
 * plasmaHit are indexed by target slot, so each needs an entry for every slot in use.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThorHammer : Weapon
{
	public float speed = 1.0f;
	public float scale = 3.0f;
	public float fireTime = 1.5f;
	public int weaponDistance = 100;
	public int targetsAllowed = 1;
	public LineRenderer lineRend;
	public Animation lineRendAnimator;
	
	/// <summary>
	/// Vertex count of the beam being drawn, recomputed each frame from the distance to its end
	/// point.
	/// </summary>
	int lineRendPoints = 10;
	float dist;
	public AudioSource m_PlasmaBeamEffect;
	
	/// <summary>
	/// Added to the beam's end point so the line ends one unit above the aim point.
	/// </summary>
	private Vector3 heightModifier = new Vector3(0.0f, 1.0f, 0.0f);
	private float startFire;
	private RaycastHit hit;
	private Perlin noise;
	/// <summary>
	/// Vector3.zero means there is no special aim point; the code then falls back to the target's
	/// own transform position.
	/// </summary>
	private Vector3 beamPosition = Vector3.zero;
	/// <summary>
	/// A random sideways shift picked once in Start; beams 1 and 2 add it with opposite signs so
	/// the three beams fan out.
	/// </summary>
	private Vector3 posOffset;
	/// <summary>
	/// Set when the muzzle flash first plays in a firing; while set, the beam's end timer runs.
	/// </summary>
	private bool playOnceBeam = false;
	private bool playOnceHit = false;
	private float switchTimer;
	/// <summary>
	/// Pool of three hit effects, one per beam slot, made in Start and moved or toggled instead of
	/// being created per hit.
	/// </summary>
	private List<GameObject> plasmaHit;
	
	public List<Transform> targets;
	public LineRenderer[] lineRenderGroup;
	
	/// <summary>
	/// Set once the beam enters its last 0.2 seconds; from then on ApplyDamage stops replaying the
	/// muzzle flash and hit animations.
	/// </summary>
	private bool endBeam = false;
	private float endBeamTimer = 0.0f;
	private bool calcOnce = false;

	protected override void Start () 
	{
		base.Start();
		
		posOffset = new Vector3(Random.Range(-0.5f, 0.5f), 0.0f, 0.0f);

		targets = new List<Transform>();
		plasmaHit = new List<GameObject>();

		// Three effects match the cap of three targets applied in Fire.
		for(int i = 0; i < 3; i++)
		{
			GameObject tempHit = Instantiate(hitEffect, transform.position, Quaternion.identity) as GameObject;
			tempHit.SetActive (false);
			plasmaHit.Add(tempHit);
		}
	}


	// Update is called once per frame
	protected override void Update () 
	{
		Vector3 fwd = transform.TransformDirection(Vector3.forward);
		
		// A non-positive distance is reset to 100 so the raycast below has a range.
		if(weaponDistance <= 0)
			weaponDistance = 100;
		
		
		// The fire window starts at Fire: with fireTime 1.5 and Fire at t = 10, beams are drawn
		// until t = 11.5, after which the else branch resets everything.
		if(isFiring == true &&  Time.time < startFire + fireTime && 
		   Physics.Raycast(transform.position, fwd, out hit, weaponDistance) && target != null)
		{
			if(targets.Count > 0)
			{
				// The loop runs to targetsAllowed, but the check below skips slots past the actual
				// target count.
				for(int j = 0; j < targetsAllowed; j++)
				{
					if(j < targets.Count)
					{

						//Get the best hit point (centre of a box)
						if(targets[j].gameObject.GetComponent<PrisonEvents>() != null)
						{
							// Chooses the blocker nearest the weapon; 999.9 is the starting bound,
							// so index stays 0 if none is closer. The blocker list must not be
							// empty, because index is used below.
							PrisonEvents boxTarget = targets[j].gameObject.GetComponent<PrisonEvents>();
							int index = 0;
							
							float closestDist = 999.9f;
							
							for(int i = 0; i < boxTarget.blocker.Count; i++)
							{
								float dist = Vector3.Distance(transform.position, boxTarget.blocker[i].transform.position);
								
								if(dist < closestDist)
								{
									closestDist = dist;
									index = i;
								}
							}
							
							Vector3 direction = Vector3.Normalize(boxTarget.blocker[index].transform.position - transform.position);
							
							// With several blockers the beam goes to the nearest one's position;
							// with one, it pulls back from the target along the aim direction.
							// Example: extents.x 10 and direction.x 0.6 give an offset x of 0.6 ×
							// (10 − 4) = 3.6.
							if(boxTarget.blocker.Count > 1)
							{
								beamPosition = boxTarget.blocker[index].transform.position;
							}
							else
							{
								Vector3 offset = new Vector3(direction.x * (boxTarget.blocker[index].collider.bounds.extents.x - 4), 0.0f, direction.z * (boxTarget.blocker[index].collider.bounds.extents.z - 4));
								beamPosition = targets[j].position - offset;
							}
						}
						else if(targets[j].gameObject.GetComponent<EnemyMonkey>() != null)
						{
							// Aims at the neck joint, found by child names under modelRoot; the
							// chain needs both children to exist.
							beamPosition = targets[j].gameObject.GetComponent<EnemyMonkey>().modelRoot.transform.FindChild("c_chest_jt").transform.FindChild("c_neck_jt").transform.position;
						}
						else
						{
							beamPosition = Vector3.zero;
						}
						
						
						//All the necessary effects happening here: tracking beam position etc
						if(plasmaHit[j].activeSelf == true && isFiring == true)
						{
							if(beamPosition != Vector3.zero)
								plasmaHit[j].transform.position = beamPosition;
							else
								plasmaHit[j].transform.position = targets[j].position;
						}
						
						if(playOnceBeam == true)
						{
							// Counting only on slot 0 keeps the timer at one step per frame,
							// however many beams are drawn.
							if(j == 0)
								endBeamTimer += Time.deltaTime;
							
							// With fireTime 1.5 this triggers at 1.3 seconds: damage stops, the
							// hit animation plays and this beam's renderer is switched off.
							if(endBeamTimer >= fireTime - 0.2f)
							{
								CancelInvoke("ApplyDamage");
								plasmaHit[j].GetComponentInChildren<Animation>().Play ();
								
								//Take away random particle elements off for each beam
								lineRenderGroup[j].GetComponent<LineRenderer>().enabled = false;
								
								endBeam = true;
							}
						}


						if(beamPosition != Vector3.zero)
						{
							dist = Vector3.Distance(transform.position, beamPosition);
						}
						else
						{
							dist = Vector3.Distance(transform.position, targets[j].position);
						}
						
						// Uses one vertex per whole unit of distance, at least two: 7.8 gives 7
						// and 1.5 gives 2.
						lineRendPoints = (int)dist;
						
						if(lineRendPoints < 2)
							lineRendPoints = 2;
						
						// Each axis scales time by its own factor, so the noise on each axis
						// drifts at a different rate.
						float timeX = Time.time  * speed * 0.1365143f;
						float timeY = Time.time * speed * 1.21688f;
						float timeZ = Time.time * speed * 2.5564f;
						
						if (noise == null)
							noise = new Perlin();

						lineRenderGroup[j].GetComponent<LineRenderer> ().enabled = true;
						lineRenderGroup[j].SetVertexCount(lineRendPoints);
						
						
						timeX = Time.time  * speed * 0.1365143f;
						timeY = Time.time * speed * 1.21688f;
						timeZ = Time.time * speed * 2.5564f;
						
						// Vertex i sits at fraction i/lineRendPoints from the muzzle toward the
						// end point; with 10 points the last vertex is at 0.9.
						for (int i = 0; i < lineRendPoints; i++)
						{
							Vector3 pos;
							
							if(beamPosition != Vector3.zero)
								pos = Vector3.Lerp(muzzleJoint.transform.position, beamPosition + heightModifier, 1f/lineRendPoints * i);
							else
								pos = Vector3.Lerp(muzzleJoint.transform.position, targets[j].position + heightModifier, 1f/lineRendPoints * i);
							
							// Perlin noise is sampled at time plus position on each axis and
							// divided by 6. Scaling by i/lineRendPoints makes the jitter zero at
							// the muzzle and grow toward the far end.
							Vector3 offset = new Vector3(noise.Noise(timeX + pos.x, timeX + pos.y, timeX + pos.z), noise.Noise(timeY + pos.x, timeY + pos.y, timeY + pos.z), noise.Noise(timeZ + pos.x, timeZ + pos.y, timeZ + pos.z)) / 6f;
							pos += offset * scale * ((float)i/lineRendPoints);
							
							if(j == 1)
							{
								pos += transform.forward + posOffset;
							}
							
							if(j == 2)
							{
								pos += transform.forward + (posOffset * -1.0f);
							}
							
							lineRenderGroup[j].SetPosition(i, pos);
						}
					}
				}
				
				// Activating the muzzle here plays the flash only once per firing, because
				// playOnceBeam stays set until the reset below.
				if(muzzleJoint.activeSelf == false)
				{
					muzzleJoint.SetActive(true);
					
					if(playOnceBeam == false)
					{
						muzzleFlashAnim.Play ();
						playOnceBeam = true;
					}
				}
			}
		}
		else
		{
			muzzleJoint.SetActive(false);
			muzzleFlashAnim.Stop();
			
			for(int i = 0; i < 3; i++)
			{
				plasmaHit[i].SetActive(false);
			}
			
			ToggleLineRenderers(false);
			isFiring = false;
			
			endBeam = false;
			calcOnce = false; //Do the beam at least once after its deactivated
			beamPosition = Vector3.zero;
			
			CancelInvoke("ApplyDamage");
			m_PlasmaBeamEffect.Stop();
			
			playOnceBeam = false;
			playOnceHit = false;
			
			switchTimer = 0.0f;
			endBeamTimer = 0.0f;
		}
		
		
	}
	
	public override void CeaseFire()
	{
		isFiring = false;
	}
	
	/// <summary>
	/// Rebuilds targets with the primary target in slot 0. target must be set, because its position
	/// centres the search below.
	/// </summary>
	public override void Fire()
	{

		targets.Clear();
		targets.Add(target);
		
		if(targetsAllowed > 1)
		{
			if(targets.Count > 0)
			{
				for(int i = 0; i < targets.Count; i++)
				{
					if(targets[i] == null)
					{
						targets.Remove(targets[i]);
					}
				}
			}
		
			// Searches a 30-unit sphere around the primary target for layers 15 and 22. Layer-15
			// enemies that report being in a tower are skipped, and so are the primary target's own
			// colliders, which already have slot 0.
			Collider[] foundGameobjects = Physics.OverlapSphere(target.gameObject.transform.position, 30.0f);
			foreach(Collider c in foundGameobjects)
			{
				
				if(c.gameObject.layer == 15 ||
				   c.gameObject.layer == 22)
				{
					// Capping at three keeps the count within the plasmaHit pool and the beam
					// slots.
					if(targets.Count < 3 && !c.transform.IsChildOf(target))
					{
						if(c.gameObject.layer == 15)
						{
							if(c.gameObject.GetComponent<EnemyInput>() != null)
							{
								if(c.gameObject.GetComponent<EnemyInput>().rootObject.GetComponent<Enemy>() != null)
								{
									if(c.gameObject.GetComponent<EnemyInput>().rootObject.GetComponent<Enemy>().GetInTower() == false)
									{
										targets.Add(c.gameObject.transform);
									}		
								}
								else
								{
									targets.Add(c.gameObject.transform);
								}
							}
							else
							{
								targets.Add(c.gameObject.transform);
							}
						}
						else
						{
							targets.Add(c.gameObject.transform);
						}
					}
				}
				
			}
		}
		
		isFiring = true;
		startFire = Time.time;
		m_PlasmaBeamEffect.Play();
		
		// The first damage tick comes after 0.1 seconds, then one every second until Update
		// cancels it.
		InvokeRepeating("ApplyDamage", 0.1f, 1f);
		endBeamTimer = 0.0f;
	}
		
	void ToggleLineRenderers(bool isActive)
	{
		foreach(LineRenderer lineRend in lineRenderGroup)
		{
			lineRend.enabled = isActive;
		}
	}

	/// <summary>
	/// For each slot in use, turns on its hit effect and collects colliders in a 0.01-unit sphere
	/// at the target's position. Damage goes to an EnemyInput's rootObject when there is one,
	/// otherwise to the collider's own object. weaponInfo.damage is used when weaponInfo is set,
	/// otherwise damage. DontRequireReceiver means objects without TakeDamage are skipped without
	/// an error.
	/// </summary>
	void ApplyDamage ()
	{
		if(targets.Count > 0)
		{
			if(endBeam == false)
			{
				muzzleFlashAnim.Play ();
			}
			for(int i = 0; i < targetsAllowed; i++)
			{
				if(i < targets.Count)
				{
					Collider[] foundGameobjects = Physics.OverlapSphere(targets[i].position, 0.01f);
					
					plasmaHit[i].SetActive(true);
					
					// The hit animation replays on each tick unless playOnceHit is set and the
					// beam is ending.
					if(playOnceHit == false)
					{
						plasmaHit[i].GetComponentInChildren<Animation>().Play();
					}
					else if(endBeam == false)
					{
						plasmaHit[i].GetComponentInChildren<Animation>().Play ();
					}
					
					foreach(Collider c in foundGameobjects)
					{
						EnemyInput enemy = c.GetComponent<EnemyInput>();
						
						if(weaponInfo != null)
						{
							if(enemy != null)
							{
								enemy.rootObject.SendMessage("TakeDamage", weaponInfo.damage, SendMessageOptions.DontRequireReceiver);
							}
							else
							{
								c.gameObject.SendMessage("TakeDamage", weaponInfo.damage, SendMessageOptions.DontRequireReceiver);
							}
						}
						else
						{
							if(enemy != null)
							{
								enemy.rootObject.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
							}
							else
							{
								c.gameObject.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
							}
						}
					}
				}
			}
		}
		else
		{
			for(int i = 0; i < 3; i++)
			{
				// With no targets, every pooled effect is moved far away and hidden.
				plasmaHit[i].transform.position = new Vector3(999.0f, 999.0f, 999.0f);
				plasmaHit[i].SetActive(false);
			}
		}
	}
}
