using UnityEngine;

/// <summary>
/// Flamethrower ability class.
/// </summary>
public class Flamethrower : Ability 
{
	public GameObject playerEffect; //The actual mesh used for emitting the flamethrower firing animation

	private bool isActivatedNow;
	private float activeTime;
	
	protected override void Start() 
	{
		base.Start();
	}
	
	protected override void Update() 
	{
		//Keeps the flame particle effect going in the direction the player is firing
		if(isActivatedNow)
		{
			if(playerEffect.particleSystem.isPlaying)
			{
				// Runs every frame so the flame keeps facing the direction its parent faces.
				playerEffect.transform.rotation = Quaternion.LookRotation(playerEffect.transform.parent.forward); 
			}
		}
		
	}
	
	public override void Activate()
	{

		isActivatedNow = true;
		activeTime = Time.time;
		base.Activate();
		// Attaching the effect to the player makes it follow the player, 0.1 units above its
		// origin.
		playerEffect.transform.parent = player.transform;
		playerEffect.transform.localPosition = new Vector3(0, 0.1f, 0);
		//Start flamethrower particle effect
		playerEffect.particleSystem.Play();
		//Start the cooldown right away.
		UpdateCooldown();
	}

	
	//Reparents the ability back to its ability container
	void Reparent()
	{
		transform.parent = abilityContainer;
	}
}
