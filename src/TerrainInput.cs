using UnityEngine;

/// <summary>
/// Taps on the ground (anything without its own InputManager) send the squad to the tapped point,
/// until ToggleInput turns this off (the level end).
/// </summary>
public class TerrainInput : MonoBehaviour
{
	private bool inputOn = true;

	void OnEnable ()
	{
		EasyTouch.On_SimpleTap += OnTap;
		EasyTouch.On_DoubleTap += OnTap;
	}

	void OnDisable ()
	{
		EasyTouch.On_SimpleTap -= OnTap;
		EasyTouch.On_DoubleTap -= OnTap;
	}

	public void ToggleInput (bool state)
	{
		inputOn = state;
	}

	void OnTap (Gesture gesture)
	{
		if(!inputOn || (gesture.pickObject != null && gesture.pickObject.GetComponent<InputManager>() != null))
			return;

		GameObject combat = GameObject.Find("Combat Manager");
		GameObject hero = combat == null ? null : combat.GetComponent<CombatManager>().getNextPlayer();
		if(hero != null && hero.GetComponent<AstarAI>() != null)
			hero.GetComponent<AstarAI>().DetermineTargetFormation(gesture.point);
	}
}
