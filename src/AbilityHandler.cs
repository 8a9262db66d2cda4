using UnityEngine;

/// <summary>
/// HUD button of one ability. The player drags the crosshair out from the button (UIDragObject)
/// and, on letting go, the ability fires at the crosshair's point.
/// </summary>
public class AbilityHandler : MonoBehaviour
{
	public GameObject ability;
	public GameObject crosshair;
	public UISprite abilityIcon;
	public UISprite background;

	// NGUI sends OnPress(true) when the button is touched and OnPress(false) when the touch ends.
	void OnPress (bool isPressed)
	{
		if(isPressed)
			return;

		Ability ability_ = ability.GetComponent<Ability>();
		if(!ability_.IsReady())
			return;

		ability_.abilityTarget = crosshair.transform.position;
		ability_.Activate();
	}
}
