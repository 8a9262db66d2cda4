/*
 * Runs a continuous beam weapon drawn with line renderers. Fire sets isFiring, records the start
 * time, shows the lines, plays the beam sound and schedules ApplyDamage every second. Each frame,
 * Update checks four things: the beam is firing, fireTime has not passed, the forward raycast hits
 * within weaponDistance, and a target exists. If all hold, it picks the end point, moves the hit
 * effect, runs the start and end clips and redraws each line with Perlin noise. Otherwise it tears
 * everything down and resets the shared flags and timers.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlasmaBeam : Weapon {
	
	public float speed = 1f;
	public float scale = 3f;
	public LineRenderer lineRend;
	public Animation lineRendAnimator;
	public float fireTime = 1.5f;
	private int lineRendPoints = 10;
	private Vector3 heightModifier = new Vector3(0f, 1f, 0f);
	private Vector3 beamPosition = Vector3.zero;
	private float dist;
	public AudioSource m_PlasmaBeamEffect;
	private float startFire;
	private RaycastHit hit;
	private Perlin noise;
	private Vector3 posOffset;
	private bool playOnceBeam = false;
	private bool playOnceHit = false;
	private float switchTimer;
	public int weaponDistance = 100;
	private GameObject plasmaHit;
	private bool endBeam = false;
	private float endBeamTimer = 0f;
	private bool calcOnce = false;
	private List<string> muzzleClips;
	private List<string> hitClips;
	public LineRenderer[] lineRenderGroup;
	
	/// <summary>
	/// muzzleFlashAnim and the hit effect's Animation must each hold at least three clips. Index 0
	/// plays when the beam starts, 1 is blended while it lasts, and 2 plays at its end.
	/// </summary>
	protected override void Start () {
		base.Start();
		
		muzzleClips = new List<string>();
		hitClips = new List<string>();
		
		foreach(AnimationState state in muzzleFlashAnim.animation)
		{
			muzzleClips.Add(state.name);
		}
		
		posOffset = new Vector3(Random.Range(-0.5f, 0.5f), 0, 0);
		
		plasmaHit = Instantiate(hitEffect, transform.position, Quaternion.identity) as GameObject;
		Animation hitChildAnim = plasmaHit.GetComponentInChildren<Animation>();
		
		foreach(AnimationState state in hitChildAnim)
		{
			hitClips.Add(state.name);
		}
		
		plasmaHit.SetActive(false);
	}
	
	protected override void Update () 
	{
		Vector3 fwd = transform.TransformDirection (Vector3.forward);
		
		if(weaponDistance <= 0)
		{
			weaponDistance = 100;
		}
		
		if(isFiring && Time.time < startFire + fireTime && Physics.Raycast (transform.position, fwd, out hit ,weaponDistance) && target != null)
		{
			//here we either set the target to either the closest point or the enemy target
			if(target != null)
			{
				if(target.gameObject.GetComponent<PrisonEvents>() != null)
				{
					PrisonEvents barricade = target.gameObject.GetComponent<PrisonEvents>();
					//closest point
					int index = 0;
					// The loop picks the blocker nearest to this weapon. The blocker list must not
					// be empty, because slot 0 is read even when no blocker is nearer than the
					// start value.
					float distance =  999.9f;
					for(int i = 0; i < barricade.blocker.Count; i++)
					{
						float newDistance = 999.9f;
						newDistance = Vector3.Distance(transform.position, barricade.blocker[i].transform.position);
						if(newDistance < distance)
						{
							distance = newDistance;
							index = i;
						}	
					}
					
					Vector3 dirToBlocker = Vector3.Normalize(barricade.blocker[index].transform.position - transform.position);
					if(barricade.blocker.Count > 1)
					{
						beamPosition = barricade.blocker[index].transform.position;
					}
					else
					{   
						// With a single blocker, the end point is pulled back from target.position
						// along the direction to it, by the blocker's x and z extents less 4. For
						// extents.x 6 and direction (1,0,0), the beam ends 2 units short in x.
						Vector3 offsetVec = new Vector3(dirToBlocker.x * (barricade.blocker[index].collider.bounds.extents.x - 4.0f), 0f, dirToBlocker.z * (barricade.blocker[index].collider.bounds.extents.z - 4.0f));
						beamPosition = target.position - offsetVec;
					}
				}
				else if(target.gameObject.GetComponent<EnemyMonkey>() != null)
				{
					beamPosition = target.gameObject.GetComponent<EnemyMonkey>().modelRoot.transform.FindChild("c_chest_jt").transform.FindChild("c_neck_jt").transform.position;
				}
				else
				{
					// Zero marks that there is no special end point, and the code below then falls
					// back to target.position.
					beamPosition = Vector3.zero;
				}
			
				if(plasmaHit.activeSelf && isFiring)
				{
					if(beamPosition != Vector3.zero)
					{
						plasmaHit.transform.position = beamPosition;
					}
					else
					{
						plasmaHit.transform.position = target.position;
					}
				}
				
				if(muzzleJoint.activeSelf == false)
				{
					muzzleJoint.SetActive(true);
					if(!playOnceBeam)
					{
						muzzleFlashAnim.Play(muzzleClips[0]);
						playOnceBeam = true;
					}
				}
				
				if(playOnceBeam)
				{
					endBeamTimer += Time.deltaTime;
					// With fireTime 1.5, the end clips start after about 1.3 s. endBeam then stops
					// ApplyDamage from blending the middle clips again.
					if(endBeamTimer >= fireTime - 0.2f)
					{
						CancelInvoke("ApplyDamage");
						//Play laser beam end animation
						plasmaHit.GetComponentInChildren<Animation>().Stop(hitClips[1]);
						plasmaHit.GetComponentInChildren<Animation>().Play(hitClips[2]);
						muzzleFlashAnim.Stop(muzzleClips[1]);
						muzzleFlashAnim.Play(muzzleClips[2]);
						ToggleLineRenderers(false);
						endBeam = true;
					}
				}
					
				if(beamPosition != Vector3.zero)
				{
					dist = Vector3.Distance(transform.position, beamPosition);
				}
				else
				{
					dist = Vector3.Distance(transform.position, target.position);	
				}
				// The beam gets one point per whole unit of distance, with a minimum of 2: a
				// 7.8-unit beam gets 7 points.
				lineRendPoints = (int)dist;
				
				if(lineRendPoints < 2)
				{
					lineRendPoints = 2;
				}
			
				float xOffset = Time.time * speed * 0.1365143f;
				float yOffset = Time.time * speed * 1.21688f;
				float zOffset = Time.time * speed * 2.5564f;
				
				if (noise == null)
				{
					noise = new Perlin();
				}
				
				for(int j = 0; j < lineRenderGroup.Length; j++)
				{
					lineRenderGroup[j].SetVertexCount(lineRendPoints);
					xOffset = Time.time * speed * 0.1365143f;
					yOffset = Time.time * speed * 1.21688f;
					zOffset = Time.time * speed * 2.5564f;
					for (int i = 0 ; i < lineRendPoints; i++)
					{
						Vector3 pos;
						if(beamPosition != Vector3.zero)
						{
							// Point i sits at i / lineRendPoints of the way, so with 7 points the
							// last one is at 6/7 of the span.
							pos = Vector3.Lerp(muzzleJoint.transform.position, beamPosition + heightModifier, (1f/(lineRendPoints) * i));
						}
						else
						{
							pos = Vector3.Lerp(muzzleJoint.transform.position, target.position + heightModifier, (1f/(lineRendPoints) * i));	
						}
						
						Vector3 offset = new Vector3(noise.Noise(xOffset + pos.x, xOffset + pos.y, xOffset + pos.z),
									noise.Noise(yOffset + pos.x , yOffset + pos.y, yOffset + pos.z),
									noise.Noise(zOffset + pos.x, zOffset + pos.y, zOffset + pos.z))/6.0f;
						// Noise is scaled by the same fraction, so the muzzle end stays fixed and
						// the jitter grows toward the far end.
						pos += offset * scale * ( i * (1.0f/(lineRendPoints)));
						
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
		}
		else
		{
			// This branch runs when any firing condition fails, which is also how the beam ends
			// once fireTime has passed. It clears isFiring, so Fire must be called again.
			muzzleJoint.SetActive(false);
			muzzleFlashAnim.Stop();
			plasmaHit.SetActive(false);
			ToggleLineRenderers(false);
			isFiring = false;
			endBeam = false;
			calcOnce = false;
			beamPosition = Vector3.zero;
			CancelInvoke("ApplyDamage");
			m_PlasmaBeamEffect.Stop();
			playOnceBeam = false;
			playOnceHit = false;
			switchTimer = 0f;
			endBeamTimer = 0f;
		}
	}
	
	public override void CeaseFire()
	{
		// This only clears the flag; the next Update does the teardown.
		isFiring = false;
	}
	
	public override void Fire()
	{
		isFiring = true;
		startFire = Time.time;
		ToggleLineRenderers(true);
		m_PlasmaBeamEffect.Play();
		// With fireTime 1.5, damage ticks at 0.1 s and 1.1 s, and the end step at about 1.3 s
		// cancels the rest.
		InvokeRepeating("ApplyDamage", 0.1f, 1f);
		endBeamTimer = 0f;
	}
	
	private void ToggleLineRenderers(bool isActive)
	{
		for(int i = 0; i < lineRenderGroup.Length; i++)
		{
			lineRenderGroup[i].enabled = isActive;
		}
	}
	
	void ApplyDamage()
	{
		if(target != null)
		{
			if(!endBeam)
			{
				muzzleFlashAnim.Blend(muzzleClips[1]);
			}
			
			// A sphere of radius 0.01 gathers only colliders that touch target.position.
			Collider[] hitColliders = Physics.OverlapSphere(target.position, 0.01f);
			
			plasmaHit.SetActive(true);
			if(!playOnceHit)
			{
				plasmaHit.GetComponentInChildren<Animation>().Play(hitClips[0]);
				plasmaHit.GetComponentInChildren<Animation>().PlayQueued(hitClips[1]);
				playOnceHit = true;
			}
			else if(!endBeam)
			{
				plasmaHit.GetComponentInChildren<Animation>().Blend(hitClips[1]);
			}
			
			foreach(Collider col in hitColliders)
			{
				EnemyInput enemyInput = col.GetComponent<EnemyInput>();
				// weaponInfo.damage is used when weaponInfo is set. Colliders with EnemyInput pass
				// the message to their rootObject, and DontRequireReceiver skips objects that have
				// no handler.
				if(weaponInfo != null)
				{
					if(enemyInput != null)
					{
						col.GetComponent<EnemyInput>().rootObject.SendMessage("TakeDamage", weaponInfo.damage, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						col.gameObject.SendMessage("TakeDamage", weaponInfo.damage, SendMessageOptions.DontRequireReceiver);
					}
				}
				else
				{
					if(enemyInput != null)
					{
						col.GetComponent<EnemyInput>().rootObject.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						col.gameObject.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
					}	
				}
			}		
		}
		else
		{
			plasmaHit.transform.position = new Vector3(999.0f, 999.0f, 999.0f);
			plasmaHit.SetActive(false);
		}
	}
}
