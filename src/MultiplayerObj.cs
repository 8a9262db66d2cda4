using UnityEngine;

/// <summary>
/// The raid's "MultiplayerObj": counts the stars won from the raided base's towers (under
/// "Buildings"): one for the time machine, one for half of them destroyed and one for all. Three stars
/// win the raid at once.
/// </summary>
public class MultiplayerObj : MonoBehaviour {
	
	private bool wonAll;
	
	public int ReturnStarCount ()
	{
		TowerObject[] towers = GameObject.Find("Buildings").GetComponentsInChildren<TowerObject>();
		int destroyed = 0;
		foreach(TowerObject tower in towers)
		{
			if(tower.isDestroyed)
				destroyed++;
		}
		
		int stars = 0;
		GameObject core = GameObject.FindGameObjectWithTag("MP_Base");
		if(core != null && core.GetComponent<TowerObject>().isDestroyed)
			stars++;
		if(towers.Length > 0 && destroyed * 2 >= towers.Length)
			stars++;
		if(towers.Length > 0 && destroyed == towers.Length)
			stars++;
		return stars;
	}
	
	void Update ()
	{
		if(!wonAll && ReturnStarCount() == 3)
		{
			wonAll = true;
			GameObject.Find("Evacuation").SendMessage("ActivateMPSuccess", 3);
		}
	}
}
