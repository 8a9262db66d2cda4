using UnityEngine;

/// <summary>
/// A building's construction. While it is under construction (IsBuilding() is 1) localTimer counts the
/// seconds built, until TimeToBuild minutes have passed and the building is done.
/// </summary>
public class BuildingProduction : MonoBehaviour {
	
	public int TimeToBuild;
	public float localTimer;
	public bool underConstruction;
	
	public int IsBuilding ()
	{
		if(underConstruction)
			return 1;
		return 0;
	}
	
	void Update ()
	{
		if(!underConstruction)
			return;
		localTimer += Time.deltaTime;
		if(localTimer >= TimeToBuild * 60)
		{
			underConstruction = false;
			localTimer = 0;
		}
	}
}
