using UnityEngine;

/// <summary>
/// The panel of the selected building: it offers to upgrade the building or, while it upgrades, to
/// finish the upgrade now.
/// </summary>
public class MPESelectedUI : MonoBehaviour {
	
	public UpgradeStatCollection building;
	public GameObject upgradeButton;
	public GameObject finishButton;
	
	public void UpdateButtonOptions ()
	{
		bool upgrading = building != null && building.IsUpgrading() == 1;
		upgradeButton.SetActive(building != null && !upgrading && !building.IsMaxed());
		finishButton.SetActive(upgrading);
	}
	
	/// <summary>
	/// The tutorial's upgrade has just run out: there is nothing left to finish now.
	/// </summary>
	public void TutorialUpgradeFinish ()
	{
		finishButton.SetActive(false);
	}
}
