using UnityEngine;

/// <summary>
/// Mission select panel under the HUD camera; its mission buttons are named "Mission_N".
/// </summary>
public class MissionManager : MonoBehaviour
{
	/// <summary>
	/// Selects a mission as a tap on its button would: the button gets NGUI's OnClick.
	/// </summary>
	public void SelectMission(string missionName)
	{
		foreach(Transform t in GetComponentsInChildren<Transform>())
		{
			if(t.name == missionName)
			{
				t.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				return;
			}
		}
	}
}
