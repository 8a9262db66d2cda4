/// <summary>
/// One leaderboard row as the server gives it: the player's name, trophies and level (shown one-based).
/// </summary>
public class DBPlayer
{
	public string userName;
	public int rankedSkill;
	public int level;
}
