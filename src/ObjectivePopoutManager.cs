using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The "ObjectivePopout" on the HUD: tells the player which objectives were just met or failed, and
/// how the mission ended.
/// </summary>
public class ObjectivePopoutManager : MonoBehaviour {
	
	public UILabel statusLabel;
	private List<Objective> toShow = new List<Objective>();
	
	public void AddObjectiveToShow (Objective obj)
	{
		toShow.Add(obj);
	}
	
	public void DisplayMissionStatus ()
	{
		string text = string.Empty;
		foreach(Objective obj in toShow)
		{
			if(text != string.Empty)
				text += "\n";
			text += obj.objectiveName + (obj.isFailed ? " Failed" : " Complete");
		}
		statusLabel.text = text;
		toShow.Clear();
	}
	
	public void DisplayMissionComplete (bool success)
	{
		statusLabel.text = success ? "Mission Complete" : "Mission Failed";
	}
}
