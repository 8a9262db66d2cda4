using UnityEngine;

/// <summary>
/// Records the achievements the game reports. There is no achievement service: each one is kept
/// as unlocked in PlayerPrefs under its name and logged.
/// </summary>
public class AchievementManager
{
	public enum Achievements
	{
		Colonial_Achievement,
		Egypt_Achievement,
		Greenland_Achievement,
		Stealth_Achievement,
	};

	private static AchievementManager _instance;

	public static AchievementManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new AchievementManager();
			}

			return _instance;
		}
	}

	public void ReportLevelComplete(Achievements achievement)
	{
		Unlock(achievement);
	}

	public void ReportStealthUnlock()
	{
		Unlock(Achievements.Stealth_Achievement);
	}

	private void Unlock(Achievements achievement)
	{
		PlayerPrefs.SetInt(achievement.ToString(), 1);
		PlayerPrefs.Save();
		Debug.Log("Achievement unlocked: " + achievement);
	}
}
