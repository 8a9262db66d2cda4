using UnityEngine;

/// <summary>
/// The panel shown after a raid: the loot won and the new totals, the trophies won or lost, the loot
/// left in the raided base, and the stars earned.
/// </summary>
public class PostMPPanelManager : MonoBehaviour {
	
	public UILabel goldLabel;
	public UILabel totalGoldLabel;
	public UILabel darkMatterLabel;
	public UILabel totalDarkMatterLabel;
	public UILabel trophyLabel;
	public UILabel remainingGoldLabel;
	public UILabel remainingDarkMatterLabel;
	public UILabel resultLabel;
	public GameObject[] stars;
	
	public void SetLootValues (int gold, int totalGold, int darkMatter, int totalDarkMatter, int trophies)
	{
		goldLabel.text = gold.ToString();
		totalGoldLabel.text = totalGold.ToString();
		darkMatterLabel.text = darkMatter.ToString();
		totalDarkMatterLabel.text = totalDarkMatter.ToString();
		trophyLabel.text = trophies.ToString("+0;-0;0");
	}
	
	public void SetLootRemainingValues (int gold, int darkMatter)
	{
		remainingGoldLabel.text = gold.ToString();
		remainingDarkMatterLabel.text = darkMatter.ToString();
	}
	
	public void DisplayEndResults (int starCount)
	{
		for(int i = 0; i < stars.Length; i++)
			stars[i].SetActive(i < starCount);
		resultLabel.text = starCount > 0 ? "Victory" : "Defeat";
	}
}
