using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level's combat hub (object "Combat Manager"): the heroes (tags Player and Companions), the
/// hostiles (lvlEnemyContainer, where enemies and towers sign up), what the heroes are shooting at
/// (targetArray), enemies and towers switched on and off, kills counted, and a lost level ended.
/// </summary>
public class CombatManager : MonoBehaviour
{
	public bool missionSuccess;
	public List<GameObject> lvlEnemyContainer = new List<GameObject>();
	public List<GameObject> targetArray = new List<GameObject>();

	// Currency pickups collected so far, kept so they can be put back.
	private List<GameObject> collectedPickups = new List<GameObject>();
	private bool levelKilled;

	void Update ()
	{
		lvlEnemyContainer.RemoveAll(hostile => hostile == null);

		targetArray.Clear();
		foreach(GameObject hero in GetPlayerArray())
		{
			Weapon weapon = hero.GetComponentInChildren<Weapon>();
			if(weapon != null && weapon.target != null && !targetArray.Contains(weapon.target.gameObject))
				targetArray.Add(weapon.target.gameObject);
		}
	}

	/// <summary>
	/// A new list of the heroes, the "Player" one first.
	/// </summary>
	public List<GameObject> GetPlayerArray ()
	{
		List<GameObject> heroes = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
		heroes.AddRange(GameObject.FindGameObjectsWithTag("Companions"));
		return heroes;
	}

	/// <summary>
	/// The hero in charge: the first one still alive, or null when all are down.
	/// </summary>
	public GameObject getNextPlayer ()
	{
		foreach(GameObject hero in GetPlayerArray())
		{
			Player player = hero.GetComponent<Player>();
			if(player == null || player.health > 0f)
				return hero;
		}
		return null;
	}

	/// <summary>
	/// The tank the hero in charge rides, or null.
	/// </summary>
	public GameObject getCurrentTank ()
	{
		GameObject hero = getNextPlayer();
		VehicleControl tank = hero == null ? null : hero.GetComponentInParent<VehicleControl>();
		return tank == null ? null : tank.gameObject;
	}

	/// <summary>
	/// The tank stops at the level end.
	/// </summary>
	public void VehicleAtEnd (GameObject tank)
	{
		AstarAI drive = tank.GetComponent<AstarAI>();
		if(drive != null)
		{
			drive.canMove = false;
			drive.speed = 0f;
		}
	}

	public void ToggleEnemies (bool state)
	{
		foreach(GameObject hostile in lvlEnemyContainer)
		{
			EnemyController enemy = hostile == null ? null : hostile.GetComponent<EnemyController>();
			if(enemy != null)
				enemy.enabled = state;
		}
	}

	public void ToggleTowers (bool state)
	{
		foreach(GameObject hostile in lvlEnemyContainer)
		{
			TowerObject tower = hostile == null ? null : hostile.GetComponent<TowerObject>();
			if(tower != null)
				tower.enabled = state;
		}
	}

	/// <summary>
	/// True while no hostile has its weapon trained on a hero.
	/// </summary>
	public bool noAttackers ()
	{
		foreach(GameObject hostile in lvlEnemyContainer)
		{
			Weapon weapon = hostile == null ? null : hostile.GetComponentInChildren<Weapon>();
			if(weapon != null && weapon.target != null)
				return false;
		}
		return true;
	}

	public void ReportPickup (GameObject pickup)
	{
		collectedPickups.Add(pickup);
	}

	/// <summary>
	/// Puts the collected currency pickups back (the tutorial level asks so it never runs short).
	/// </summary>
	public void CheckPickups ()
	{
		foreach(GameObject pickup in collectedPickups)
			if(pickup != null)
				pickup.GetComponent<Pickup>().ActivateResource();
		collectedPickups.Clear();
	}

	/// <summary>
	/// A dead enemy leaves the hostiles and counts as a kill: 0 soldiers, 1 robot monkeys,
	/// 2 vehicles.
	/// </summary>
	public void ReportDeath (GameObject enemy)
	{
		lvlEnemyContainer.Remove(enemy);
		targetArray.Remove(enemy);

		GameObject mission = GameObject.FindGameObjectWithTag("MissionController");
		if(mission == null)
			return;
		int kind = enemy.GetComponent<VehicleEnemy>() != null ? 2 : (enemy.GetComponent<EnemyMonkey>() != null ? 1 : 0);
		mission.GetComponent<MissionController>().ReportDeath(kind);
	}

	/// <summary>
	/// Ends the level as lost: the fighting stops and the mission result shows.
	/// </summary>
	public void KillThisLevel ()
	{
		if(levelKilled)
			return;
		levelKilled = true;
		missionSuccess = false;
		ToggleEnemies(false);
		ToggleTowers(false);

		GameObject popout = GameObject.Find("ObjectivePopout");
		if(popout != null)
			popout.GetComponent<ObjectivePopoutManager>().DisplayMissionComplete(false);
	}

	// Status pickups without an effect prefab send their callback here, once per hero.
	void SetMagnet ()
	{
		foreach(GameObject hero in GetPlayerArray())
			if(hero.GetComponent<Player>() != null)
				hero.GetComponent<Player>().SetMagnet(true);
	}

	void SetInvincible ()
	{
		foreach(GameObject hero in GetPlayerArray())
			if(hero.GetComponent<Player>() != null)
				hero.GetComponent<Player>().SetInvincible(true);
	}
}
