using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of a mission objective, a child of the level's ObjectiveManager: its kind, name, HUD icons
/// and state. CheckObjective says whether it is met; endStarted is set once the evacuation opens.
/// </summary>
public class Objective : MonoBehaviour {
	
	public enum ObjectiveType {Primary, Secondary, None};
	public ObjectiveType objType = ObjectiveType.Primary;
	public string objectiveName = string.Empty;
	public bool isOptional;
	public bool isFailed;
	public bool endStarted;
	public List<GameObject> icons = new List<GameObject>();
	
	protected void Start ()
	{
		if(objType == ObjectiveType.Secondary)
			isOptional = true;
	}
	
	public virtual bool CheckObjective ()
	{
		return false;
	}
	
	public bool IsFailed ()
	{
		return isFailed;
	}
}
