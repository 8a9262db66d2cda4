using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Parent of a level's objectives. Each frame it checks those not yet met or failed and shows each one
/// met in the popout. Once every primary objective is met (a survive objective: none of its survivors
/// lost) it opens the evacuation and starts the end, which SurviveObj then checks.
/// </summary>
public class ObjectiveManager : MonoBehaviour {
	
	private List<Objective> met = new List<Objective>();
	private bool evacuationOpen;
	
	public ObjectivePopoutManager getObjPop ()
	{
		return GameObject.Find("ObjectivePopout").GetComponent<ObjectivePopoutManager>();
	}
	
	void Update ()
	{
		Objective[] objectives = GetComponentsInChildren<Objective>();
		bool primaryMet = true;
		
		foreach(Objective obj in objectives)
		{
			if(!met.Contains(obj) && !obj.isFailed && obj.CheckObjective())
			{
				met.Add(obj);
				getObjPop().AddObjectiveToShow(obj);
				getObjPop().DisplayMissionStatus();
			}
			// A survive objective can pass only once the end has started, so while none of its
			// survivors is lost it does not hold the evacuation back.
			if(obj.objType == Objective.ObjectiveType.Primary && !met.Contains(obj) && !(obj is SurviveObj && !obj.isFailed))
				primaryMet = false;
		}
		
		if(primaryMet && !evacuationOpen)
		{
			evacuationOpen = true;
			foreach(Objective obj in objectives)
				obj.endStarted = true;
			GameObject evacuation = GameObject.Find("Evacuation");
			if(evacuation != null)
				evacuation.SendMessage("ActivateEvacuation");
		}
	}
}
