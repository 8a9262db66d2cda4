/*
 * Activate lifts the target effect 10 units above the ability target, plays every child animation
 * and both particle systems, and records the time. Update then waits out the target particle
 * system's start delay before playing the audio once.
 */
using UnityEngine;

public class RiftOpener : Ability {
	
	public GameObject playerEffect;
	public GameObject targetEffect;
	
	private bool isActivatedNow;
	private float activeTime;
	
	private Animation[] anims;
	// Use this for initialization
	protected override void Start () 
	{
		base.Start();
		anims = targetEffect.GetComponentsInChildren<Animation>();
	}
	
	// Update is called once per frame
	protected override void Update () {
		if(isActivatedNow && Time.time >= activeTime + targetEffect.particleSystem.startDelay)
		{
			if(audioEffect != null)
			{
				audioEffect.Play();
				// The flag clears only when an audio source exists, so without one the check
				// repeats every frame.
				isActivatedNow = false;
			}
		}
	}
	
	public override void Activate()
	{	
		isActivatedNow = true;
		activeTime = Time.time;
		
		base.Activate();
		targetEffect.transform.position = abilityTarget + new Vector3(0,10.0f,0);
		foreach(Animation anim in anims)
		{
			anim.Play();	
		}
	
		playerEffect.transform.parent = player.transform;
		playerEffect.transform.localPosition = new Vector3(0, 0.1f, 0);
		
		playerEffect.particleSystem.Play(true);
		targetEffect.particleSystem.Play(true);
		
		UpdateCooldown();
	}
}
