using UnityEngine;

/// <summary>
/// Robot monkey. Beams aim at the neck joint under modelRoot (c_chest_jt/c_neck_jt). Its eye laser
/// shows on the hero its weapon is aimed at.
/// </summary>
public class EnemyMonkey : EnemyController
{
	public GameObject modelRoot;
	public EyeLaser eyeLaser;

	protected override void Update ()
	{
		base.Update();
		if(weapon != null && weapon.target != null)
		{
			eyeLaser.target = weapon.target.gameObject;
			eyeLaser.gameObject.SetActive(true);
		}
		else if(weapon != null && eyeLaser.gameObject.activeSelf)
			eyeLaser.Disable();
	}

	protected override void StopFiring ()
	{
		base.StopFiring();
		if(eyeLaser.gameObject.activeSelf)
			eyeLaser.Disable();
	}
}
