using UnityEngine;
using System.Collections;

/// <summary>
/// The base editor's HUD ("MPEditorHUD"): the currencies, counted up over a second when production is
/// collected, and the player's level and XP.
/// </summary>
public class MPHUDManager : MonoBehaviour {
	
	public UILabel darkMatterLabel;
	public UILabel goldLabel;
	public UILabel levelLabel;
	public UILabel xpLabel;
	
	void UpdateCurrency ()
	{
		darkMatterLabel.text = ItemManager.Instance.GetDarkMatter().ToString();
		goldLabel.text = ItemManager.Instance.GetGold().ToString();
	}
	
	public void IncreaseDMAnim (int from, int to)
	{
		StartCoroutine(CountUp(darkMatterLabel, from, to));
	}
	
	public void IncreaseGoldAnim (int from, int to)
	{
		StartCoroutine(CountUp(goldLabel, from, to));
	}
	
	IEnumerator CountUp (UILabel label, int from, int to)
	{
		for(float t = 0; t < 1.0f; t += Time.deltaTime)
		{
			label.text = Mathf.RoundToInt(Mathf.Lerp(from, to, t)).ToString();
			yield return null;
		}
		label.text = to.ToString();
	}
	
	public void UpdatePlayerInfo ()
	{
		PlayerLevelCollection stats = GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>();
		levelLabel.text = stats.GetPlayerLevel().ToString();
		xpLabel.text = stats.PlayerCurrentXP + "/" + stats.XpPerLevel[stats.PlayerLevel];
	}
}
