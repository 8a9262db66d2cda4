using UnityEngine;

/// <summary>
/// The raid HUD ("MPRaid"): the loot still in the raided base (a kind is taken once any of its
/// collectors is destroyed) and the button to look for another opponent, hidden once the raid starts.
/// </summary>
public class MPRaidHUDManager : MonoBehaviour {
	
	public int DMCurrencyChange;
	public int GoldCurrencyChange;
	public UILabel darkMatterLabel;
	public UILabel goldLabel;
	public GameObject opponentButton;
	
	void Update ()
	{
		ServerController server = GameObject.Find("ServerController").GetComponent<ServerController>();
		DMCurrencyChange = Taken("MP_DMCollector") ? 0 : server.DMCanWin;
		GoldCurrencyChange = Taken("MP_GoldCollector") ? 0 : server.GoldCanWin;
		darkMatterLabel.text = DMCurrencyChange.ToString();
		goldLabel.text = GoldCurrencyChange.ToString();
	}
	
	private bool Taken (string collectorTag)
	{
		foreach(GameObject collector in GameObject.FindGameObjectsWithTag(collectorTag))
		{
			if(collector.GetComponent<TowerObject>().isDestroyed)
				return true;
		}
		return false;
	}
	
	public void RaidStarted ()
	{
		opponentButton.SetActive(false);
	}
}
