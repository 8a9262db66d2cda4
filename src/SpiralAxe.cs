/*
 * Runs a spinning-axe ability that starts at the next player's position and sweeps toward the
 * ability target. Start creates one hidden hit effect for each enemy, monkey or vehicle in the
 * combat manager's level list. Activate starts two coroutines: the first shows the axe visuals
 * and, after 0.34 seconds, moves 75 units past the target at speed 25. The second resets
 * everything after 1.75 seconds. While the axe visual is active, FixedUpdate strikes enemies,
 * vehicles and towers within 3 units.
 */
using UnityEngine;
using System.Collections;

public class SpiralAxe : Ability {
	
	public GameObject axeAnim;
	public GameObject axeInitAnim;
	public GameObject HitFXPrefab_1;
	
	private Transform mTrans;
	private Transform abContainer;
	
	private Vector3 playerPos;
	private Vector3 origPos;
	private CombatManager cManager;
	
	public AudioSource impactAudio;
	
	protected override void Start () 
	{
		base.Start();
		mTrans = transform;
		
		abContainer = transform.parent;
		
		// Start needs an object named exactly "Combat Manager" in the scene; enemies added to its
		// list later get no hit effect here.
		cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		
		for(int i = 0; i < cManager.lvlEnemyContainer.Count; i++)
		{
			Enemy enemy = cManager.lvlEnemyContainer[i].GetComponent<Enemy>();
			EnemyMonkey monkey = cManager.lvlEnemyContainer[i].GetComponent<EnemyMonkey>();
			VehicleEnemy vehicle = cManager.lvlEnemyContainer[i].GetComponent<VehicleEnemy>();

			if(enemy != null)
			{
				// An object with several of these components gets a single effect, checked in the
				// order enemy, monkey, vehicle.
				enemy.priv_axeFX = (GameObject)Instantiate(HitFXPrefab_1);
				enemy.priv_axeFX.name = "AxeEffect"; 
				enemy.priv_axeFX.SetActive(false);
			}
			else if(monkey != null)
			{
				monkey.priv_axeFX = (GameObject)Instantiate(HitFXPrefab_1);
				monkey.priv_axeFX.name = "AxeEffect"; 
				monkey.priv_axeFX.SetActive(false);
			}
			else if(vehicle != null)
			{
				vehicle.priv_axeFX = (GameObject)Instantiate(HitFXPrefab_1);
				vehicle.priv_axeFX.name = "AxeEffect"; 
				vehicle.priv_axeFX.SetActive(false);
			}
		}
		
		axeAnim.SetActive(false);
		axeInitAnim.SetActive(false);
	}
	
	protected override void Update () 
	{
		// While the intro effect is shown, it stays pinned to the spot recorded in WaitForInitAnim
		// instead of following the moving axe.
		if(axeInitAnim.activeSelf)
		{
			axeInitAnim.transform.position = origPos;
		}
		else
		{
		axeInitAnim.transform.position = transform.position;	
		}
		
		base.Update();
	}
	
	void FixedUpdate()
	{
		if(axeAnim.activeSelf)
		{
			Collider[] hitColliders = Physics.OverlapSphere(transform.position, 3.0f);
		
			for(int i = 0; i < hitColliders.Length; i++)
			{
				// Enemy layer
				if(hitColliders[i].gameObject.layer == 15)
				{
					EnemyInput enemy = hitColliders[i].GetComponent<EnemyInput>();
					VehicleEnemy vehicle = hitColliders[i].gameObject.GetComponent<VehicleEnemy>();
					
					if(enemy != null)
					{
						// The impact sound restarts only after it finishes, while the Axed
						// messages go out on every physics step a target stays in range.
						if(!impactAudio.isPlaying)
			    		{
			    			impactAudio.Play();
			    		}
						
						enemy.rootObject.SendMessage("Axed", damage, SendMessageOptions.DontRequireReceiver);
						enemy.rootObject.SendMessage("AxedDirection", transform.forward, SendMessageOptions.DontRequireReceiver);
					}
					else if(vehicle != null)
					{
						vehicle.gameObject.SendMessage("Axed", damage, SendMessageOptions.DontRequireReceiver);
						vehicle.gameObject.SendMessage("AxedDirection", transform.forward, SendMessageOptions.DontRequireReceiver);
					}
				}
				// The tower layer 
				else if(hitColliders[i].gameObject.layer == 22)
				{
					TowerObject tower = hitColliders[i].gameObject.GetComponent<TowerObject>();
					if(tower != null)
					{
						tower.gameObject.SendMessage("Axed", damage, SendMessageOptions.DontRequireReceiver);
						tower.gameObject.SendMessage("AxedDirection", transform.forward, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
	
	public override void Activate()
	{	
		// Stopping coroutines first keeps a pending reset from an earlier activation from cutting
		// this one short.
		StopAllCoroutines();
		
		base.Activate();
		playerPos = cManager.getNextPlayer().transform.position;
		transform.position = playerPos;
		audioEffect.Play();
		StartCoroutine(WaitForInitAnim());
		StartCoroutine(WaitForEndOfAnim());
	}
	
	void ResetAbility()
	{
		iTween.Stop(gameObject);
		transform.parent = abContainer;
		transform.localPosition = Vector3.zero;
		transform.rotation = Quaternion.identity;
		
		isActive = false;
		
		axeInitAnim.SetActive(false);
		axeAnim.SetActive(false);
	}
	
	IEnumerator WaitForInitAnim()
	{
		axeInitAnim.SetActive(true);
		origPos = axeInitAnim.transform.position;  
		axeAnim.SetActive(true);
		yield return new WaitForSeconds(0.34f);
		
		transform.forward = Vector3.Normalize(abilityTarget - transform.position);
		iTween.MoveTo(gameObject, iTween.Hash("name", "direction", "position", 
			new Vector3(abilityTarget.x, abilityTarget.y, abilityTarget.z)+(transform.forward*75), 
			"speed", 25.0f, "delay", 0f, "easetype", iTween.EaseType.linear));
	}
	
	IEnumerator WaitForEndOfAnim()
	{
		yield return new WaitForSeconds(1.75f);
		ResetAbility();	
	}
}
