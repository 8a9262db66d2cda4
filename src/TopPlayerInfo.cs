using UnityEngine;

/// <summary>
/// A row of the top-players board: rank (index + 1), name, level and trophies.
/// </summary>
public class TopPlayerInfo : MonoBehaviour {
	
	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel trophyLabel;
	
	public void SetPlayerInfo (int index, DBPlayer player)
	{
		rankLabel.text = (index + 1).ToString();
		nameLabel.text = player.userName;
		levelLabel.text = player.level.ToString();
		trophyLabel.text = player.rankedSkill.ToString();
	}
}
