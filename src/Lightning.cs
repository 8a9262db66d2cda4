/*
 * Plays a lightning effect between the player and the aim point, then plays the sound once the
 * target effect's start delay has passed.
 */
using UnityEngine;

public class Lightning : Ability {

    public GameObject playerEffect = null;
    public GameObject targetEffect = null;

    private bool isActivatedNow = false;
    private float activeTime;

	protected override void Start () {
        base.Start();
	
	}
	
	// Update is called once per frame
	protected override void Update () {

        if (isActivatedNow)
        {
            // Adding the particle system's startDelay lines the sound up with the visible target
            // effect.
            if (Time.time >= activeTime + targetEffect.particleSystem.startDelay )
            {
                if (audioEffect != null)
                {
                    audioEffect.Play();
                    isActivatedNow = false;
                }
            }
        }
	}

    public override void Activate()
    {
        isActivatedNow = true;
        activeTime = Time.time;
        base.Activate();

        //Ability action
        targetEffect.transform.position = abilityTarget;
        // Parenting keeps the player effect 0.1 above the player as it moves.
        playerEffect.transform.parent = player.transform;
        playerEffect.transform.localPosition = new Vector3(0f, 0.1f, 0f);
        playerEffect.particleSystem.Play(true);
        targetEffect.particleSystem.Play(true);
        
        UpdateCooldown();
    }

    private void Reparent()
    {
        transform.parent = abilityContainer;
    }
}
