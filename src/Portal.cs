/*
 * Activate lifts the target effect 3 units above the ability target and parents the player effect
 * to the player, then starts the cooldown.
 */
using UnityEngine;

public class Portal : Ability {
	
	public GameObject playerEffect;
	public GameObject targetEffect;
	
	private ParticleSystem target_p;
	// Use this for initialization
	protected override void Start () 
	{	
		target_p = targetEffect.particleSystem;
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () {

	}
	
	public override void Activate()
	{	
		base.Activate();
		targetEffect.transform.position = abilityTarget + new Vector3(0,3.0f,0);
		
		// Parenting makes the effect follow the player, 0.1 units above its origin.
		playerEffect.transform.parent = player.transform;
		playerEffect.transform.localPosition = new Vector3(0, 0.1f, 0);
		UpdateCooldown();
	}
	
	void Reparent()
	{
		transform.parent = abilityContainer;
	}

}
