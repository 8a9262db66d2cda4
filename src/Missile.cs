/*
 * Flies a missile toward its target as a child of a HeatSeekingMissile manager. It plays a start
 * and an end animation on the way, then reports back through Exploded. Seek starts the flight.
 * Update then polls the child MissileContact flag each frame: a contact damages the target and
 * reports the target's position, while a lost target reports the missile's own position. Start
 * must run before Update, which reads mContact and parentManager without null checks.
 */
using UnityEngine;

public class Missile : MonoBehaviour {
	
	private MissileContact mContact;
	public GameObject target;
	private HeatSeekingMissile parentManager;
	
	private float distance;
	private bool seek = false;
	
	private Animation anim;
	// Use this for initialization
	void Start () 
	{
		mContact = transform.GetComponentInChildren<MissileContact>();
		anim = transform.GetComponentInChildren<Animation>();
		// The manager is read from the direct parent transform, so the missile has to sit under an
		// object holding HeatSeekingMissile.
		parentManager = transform.parent.GetComponent<HeatSeekingMissile>();
	}
	
	// Update is called once per frame
	void Update () {
		if(mContact.collided && target != null)
		{		
			iTween.Stop(gameObject);
			// A contact after the target is gone is left to the null-target check below.
			AreaDamageEnemies(target.transform.position, 1f, parentManager.damage);
			mContact.collided = false;
			parentManager.Exploded(gameObject, target.transform.position);
		}
		
		// Switches to the end animation once the missile is within half the starting distance.
		// With a starting distance of 20, that happens inside 10 units.
		if(seek && target != null && Vector3.Distance(transform.position, target.transform.position) < (distance / 2))
		{
			anim.Blend("ANM_HSMissilePRJ_End_S01");
			seek = false;
		}
		
		if(target == null)
		{
			// A contact flagged after the target was lost is spent here too.
			mContact.collided = false;
			parentManager.Exploded(gameObject, transform.position);
		}
	}

	/// <summary>
	/// Without a target nothing starts, and seek, which gates the early end-animation blend, stays
	/// false.
	/// </summary>
	public void Seek()
	{
		if(target != null)
		{
			distance = Vector3.Distance(transform.position, target.transform.position);
			
			anim = transform.GetComponentInChildren<Animation>();	
		 	// The start clip plays at 0.3 speed and the queued end clip at 0.1. The end clip
		 	// follows the start clip unless Update blends it in earlier.
		 	anim["ANM_HSMissilePRJ_Start_S01"].speed = 0.3f;
			anim["ANM_HSMissilePRJ_End_S01"].speed = 0.1f;
			
			anim.Play("ANM_HSMissilePRJ_Start_S01");
			seek = true;
			anim.PlayQueued("ANM_HSMissilePRJ_End_S01");
			
			// A target with PrisonEvents is approached at its first pilon instead. Either way the
			// move ends 3 units below the missile's current height and takes 1.345 seconds.
			if(target.GetComponent<PrisonEvents>() != null)
			{
				PrisonEvents pe = target.GetComponent<PrisonEvents>();
				iTween.MoveTo(gameObject, iTween.Hash("position", 
					new Vector3(pe.pilons[0].transform.position.x, 
						transform.position.y - 3,
						pe.pilons[0].transform.position.z), "time", 1.345f, "delay", 0f, "easetype", iTween.EaseType.linear));
			}
			else
			{
				iTween.MoveTo(gameObject, iTween.Hash("position", 
					new Vector3(target.transform.position.x, 
						transform.position.y - 3,
						target.transform.position.z), "time", 1.345f, "delay", 0f, "easetype", iTween.EaseType.linear));	
			}
			transform.forward = Vector3.Normalize(target.transform.position - transform.position);
		}
		
		
		
	}
	
	/// <summary>
	/// Damage is chosen from the target's own components, with the first match winning. A tower
	/// takes 70% of its max health as rocket damage, an enemy or monkey its full max health (30%
	/// for a boss), and a vehicle 70%.
	/// </summary>
	private void AreaDamageEnemies(Vector3 location, float radius, float damage)
	{
		TowerObject tower = target.GetComponent<TowerObject>();
		VehicleEnemy vehicleE = target.GetComponent<VehicleEnemy>();
		EnemyInput enemyE = target.GetComponent<EnemyInput>();

		// TOWER DAMAGE
		if(tower != null)
		{
			tower.gameObject.SendMessage("TakeRocketDamage", tower.GetMaxHealth()*0.7f);
		}
		else if(enemyE != null)
		{
			Enemy enemy = enemyE.rootObject.GetComponent<Enemy>();
			EnemyMonkey monkey = enemyE.rootObject.GetComponent<EnemyMonkey>();
			if(enemy != null)
			{
				if(enemy.isBoss)
				{
					enemyE.rootObject.SendMessage("TakeGrenadeDamage", enemy.GetMaxHealth()*0.3f);
				}
				else
				{
					enemyE.rootObject.SendMessage("TakeGrenadeDamage", enemy.GetMaxHealth());
				}
			}
			else if(monkey != null)
			{
				if(monkey.isBoss)
				{
					monkey.SendMessage("TakeGrenadeDamage", monkey.GetMaxHealth()*0.3f);	
				}
				else
				{
					monkey.SendMessage("TakeGrenadeDamage", monkey.GetMaxHealth());	
				}			
			}
		}
		
		// VEHICLE ENEMY DAMAGE
		else if(vehicleE != null)
		{
			vehicleE.gameObject.SendMessage("TakeGrenadeDamage", vehicleE.GetMaxHealth()*0.7f);
		}
		
	}  
}
