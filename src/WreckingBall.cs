/*
 * Activate places a wrecking-ball effect 0.1 units above the ability target. After one second the
 * coroutine shakes the camera and damages everything within 15 units of that point. It then waits
 * for the effect animation to stop before returning the ability to its original parent.
 */
using UnityEngine;
using System.Collections;

public class WreckingBall : Ability {
	
	public Animation wreckFx;
	
	private Transform mTrans;
	private Transform abContainer;
	
	public override float GetRadius()
	{
		return 15.0f;
	}
	
	protected override void Start () 
	{
		base.Start();
		mTrans = transform;
		
		abContainer = transform.parent;
		wreckFx.gameObject.SetActive(false);
	}
	
	protected override void Update () 
	{
		base.Update();
	}
	
	public override void Activate()
	{	
		// Stopping coroutines first cancels a pending strike and reset left over from an earlier
		// activation.
		StopAllCoroutines();
		
		base.Activate();
		wreckFx.gameObject.SetActive(true);
		transform.position = abilityTarget + new Vector3(0f, 0.1f, 0f);
		audioEffect.Play();
		StartCoroutine(WaitForEndOfAnim());
	}
	
	void ResetAbility()
	{
		transform.parent = abContainer;
		transform.localPosition = Vector3.zero;
		transform.rotation = Quaternion.identity;
		
		isActive = false;
		wreckFx.gameObject.SetActive(false);
	}
	
	
	IEnumerator WaitForEndOfAnim()
	{
		yield return new WaitForSeconds(1.0f);
		Camera.main.SendMessage("Shake", 1.0f);
		AreaDamageEnemies(abilityTarget, 15, damage);
		while(wreckFx.isPlaying)
		{
			yield return null;	
		}
		ResetAbility();	
	}
	
	 /// <summary>
	 /// Towers get the message with no value. Enemies and monkeys take 70% of their max health, or
	 /// 25% for bosses, and vehicles take 70%. An object is hit once for each collider in range and
	 /// each matching component.
	 /// </summary>
	 private void AreaDamageEnemies(Vector3 location, float radius, float damage)
	{
		Debug.Log(damage);
    	Collider[] hitColliders = Physics.OverlapSphere(location, radius);
    	foreach (Collider hit in hitColliders)
		{			
			TowerObject tower = hit.GetComponent<TowerObject>();
			
			if(tower != null)
			{
				tower.gameObject.SendMessage("TakeWreckingBallDamage");
			}
			
			EnemyInput enemyE = hit.GetComponent<EnemyInput>();
			if(enemyE != null)
			{
				Enemy enemy = enemyE.rootObject.GetComponent<Enemy>();
				EnemyMonkey monkey = enemyE.rootObject.GetComponent<EnemyMonkey>();
				if(enemy != null)
				{
					if(enemy.isBoss)
					{
						enemyE.rootObject.SendMessage("TakeGrenadeDamage", enemy.GetMaxHealth()*0.25f);
					}
					else
					{
						enemyE.rootObject.SendMessage("TakeGrenadeDamage", enemy.GetMaxHealth()*0.7f);
					}
				}
				else if(monkey != null)
				{
					if(monkey.isBoss)
					{
						enemyE.rootObject.SendMessage("TakeGrenadeDamage", monkey.GetMaxHealth()*0.25f);
					}
					else
					{
						enemyE.rootObject.SendMessage("TakeGrenadeDamage", monkey.GetMaxHealth()*0.7f);
					}
				}
			}
			
			VehicleEnemy vehicleE = hit.GetComponent<VehicleEnemy>();
			if(vehicleE != null)
			{
				vehicleE.gameObject.SendMessage("TakeGrenadeDamage", vehicleE.GetMaxHealth()*0.7f);
			}
		}
	} 
}
