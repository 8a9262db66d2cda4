using UnityEngine;

/// <summary>
/// An NGUI button: a click (NGUI sends OnClick) tells panelController which button it was, by sending
/// it HandleClick with the button's name.
/// </summary>
public class buttonHandler : MonoBehaviour {
	
	public GameObject panelController;
	
	void OnClick ()
	{
		panelController.SendMessage("HandleClick", gameObject.name);
	}
}
