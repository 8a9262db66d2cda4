// Tests of mission progress, rewards and side arms kept by MissionController.
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionProgressTests
{
	// The mission select panel's receiver: its buttonHandler buttons report the button's name.
	class MissionPanel : MonoBehaviour
	{
		/// <summary>
		/// The name of the last mission button that reported a click.
		/// </summary>
		public string clicked;
		void HandleClick (string name) { clicked = name; }
	}

	// The assets GameManager loads, the play screen with the mission select panel under the HUD
	// camera, and the level scenes; the game runs on the play screen.
	static MissionController Game()
	{
		Host.Prefab("MissionController", p => { p.tag = "MissionController"; p.AddComponent<MissionController>(); });
		Host.Prefab("BackgroundMusic", p => { p.tag = "Music"; p.AddComponent<AudioSource>(); p.AddComponent<MusicManager>(); });
		Host.Prefab("Tutorial/TutorialManager", p => { p.tag = "Tutorial"; p.AddComponent<TutorialManager>(); });
		Host.Scene("PlayScreen", () =>
		{
			GameObject hud = new GameObject("HUDCamera") { tag = "HUDCamera" };
			GameObject select = new GameObject("MissionSelect");
			select.transform.parent = hud.transform;
			select.AddComponent<MissionManager>();
			MissionPanel panel = select.AddComponent<MissionPanel>();
			// Seven buttons, Mission_1 to Mission_7. Selected returns one of these names, for
			// example Mission_2 after Level 1-1 is won.
			for(int i = 1; i <= 7; i++)
			{
				GameObject button = new GameObject("Mission_" + i);
				button.transform.parent = select.transform;
				button.AddComponent<buttonHandler>().panelController = panel.gameObject;
			}
		});
		foreach(string l in new[] { "1-1", "1-2", "1-7", "2-1", "3-4", "3-7" })
			Host.Scene("Level " + l, () => new GameObject("Combat Manager").AddComponent<CombatManager>());
		Host.Load("PlayScreen");
		// The test uses the controller that GameManager made from the MissionController prefab,
		// not a new one.
		return GameManager.Instance.m_MissionController.GetComponent<MissionController>();
	}

	// Plays a level and ends it as the level's end does, then goes back to mission select.
	static void Play(MissionController mc, string level, bool success)
	{
		// The 0.1 s run lets the level's Combat Manager start before the result is reported.
		Host.Load("Level " + level);
		Host.Run(0.1f);
		mc.PostMissionUpdate(success);
		Host.Load("PlayScreen");
	}

	static string Selected(MissionController mc)
	{
		// PreLoadMission makes the panel receive a button click; the clicked name shows which
		// mission it picked.
		mc.PreLoadMission();
		return ((MissionPanel)Object.FindObjectOfType(typeof(MissionPanel))).clicked;
	}

	[Fact]
	public void FinishingALevelSavesProgressAndRewards()
	{
		TestKit.Fresh();
		MissionController mc = Game();
		// A fresh start sets difficulty 1.
		Assert.Equal(1, PlayerPrefs.GetInt("Difficulty"));

		Host.Load("Level 1-1");
		GameManager.Instance.StartTimer();
		// With a one-second run, EndTimer gives 1.00 to two decimals.
		Host.Run(1f);
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().ReportDeath(new GameObject("Soldier"));
		mc.ReportPickup((int)ResourcePickup.Pickups.Gold, 25);
		mc.ReportPickup((int)ResourcePickup.Pickups.Antimatter, 3);
		Assert.Equal(1f, GameManager.Instance.EndTimer(), 2);
		mc.PostMissionUpdate(true);
		Host.Load("PlayScreen");

		Assert.Equal("1-1", PlayerPrefs.GetString("FurthestCompleted"));
		Assert.Equal("Level 1-2", mc.GetNextMission());
		Assert.Equal("Mission_2", Selected(mc));
		Assert.Same(mc, MissionController.Instance);
		// The one reported death counts as {1, 0, 0}.
		Assert.Equal(new[] { 1, 0, 0 }, mc.GetKills());
		// GetPickups lists the 3 antimatter before the 25 gold.
		Assert.Equal(new[] { 3, 25, 0, 0 }, mc.GetPickups());
		Assert.Equal(25, ItemManager.Instance.GetGold());
		Assert.Equal(3, ItemManager.Instance.GetDarkMatter());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ProgressOnlyMovesForwardAndFailuresReplay()
	{
		TestKit.Fresh();
		MissionController mc = Game();
		// Levels are won out of order and replayed. furthestCompleted stays at 2-1, the furthest
		// one, after the replays of 1-7 and 1-2.
		Play(mc, "1-2", true);
		Play(mc, "1-7", true);
		Play(mc, "2-1", true);
		Play(mc, "1-7", true);
		Play(mc, "1-2", true);
		Assert.Equal("2-1", mc.furthestCompleted);
		Assert.False(mc.IsFirstAttempt("Level 1-7"));
		Assert.True(mc.IsFirstAttempt("Level 2-2"));
		Assert.True(mc.HasBeenCompleted("2-1"));
		Assert.False(mc.HasBeenCompleted("2-2"));
		// After replaying 1-2 the panel picks Mission_3, the one after the level just played.
		Assert.Equal("Mission_3", Selected(mc));

		// A failed run and an aborted success both leave progress alone and replay the mission.
		Play(mc, "2-1", false);
		Assert.Equal("Mission_1", Selected(mc));
		// aborted is cleared by the next update, and the mission is offered again as after a
		// failure.
		mc.aborted = true;
		Play(mc, "3-4", true);
		Assert.False(mc.aborted);
		Assert.Equal("Mission_4", Selected(mc));
		Assert.Equal("2-1", PlayerPrefs.GetString("FurthestCompleted"));
		// The aborted 3-4 win did not grant the hammer that 3-4 gives.
		Assert.False(ItemManager.Instance.GetWeaponByName("Thor's Hammer").isOwned);

		// Progress and the difficulty chosen later survive a restart.
		PlayerPrefs.SetInt("Difficulty", 2);
		// Saved before the restart so the new difficulty is on disk when the game starts again.
		PlayerPrefs.Save();
		TestKit.Restart();
		mc = Game();
		Assert.Equal("Level 2-2", mc.GetNextMission());
		Assert.True(mc.HasBeenCompleted("1-7"));
		Assert.Equal(2, PlayerPrefs.GetInt("Difficulty"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ChapterEndsGiveAchievementsThorsHammerAndTheGameEnd()
	{
		TestKit.Fresh();
		MissionController mc = Game();
		Play(mc, "1-7", true);
		// Winning 1-7 sets the Colonial achievement flag, and the next scene is the play screen.
		Assert.Equal(1, PlayerPrefs.GetInt("Colonial_Achievement"));
		Assert.Equal("PlayScreen", LoadManager.Instance.ScenetoLoad);

		int orbs = mc.CalculateVictoryOrbs();
		Play(mc, "3-4", true);
		// The 3-4 win adds exactly one victory orb.
		Assert.Equal(orbs + 1, mc.CalculateVictoryOrbs());
		Assert.Equal("Level 3-5", mc.GetNextMission());
		WeaponItem hammer = ItemManager.Instance.GetWeaponByName("Thor's Hammer");
		Assert.True(hammer.isOwned);
		Assert.Equal(1, PlayerPrefs.GetInt("ThorHammer"));
		// The hammer is owned, flagged, and put into weapon slot 0.
		Assert.Equal("ThorHammer", PlayerPrefs.GetString("Weapon 0"));
		// A replay of 3-4 keeps the level the hammer was upgraded to.
		ItemManager.Instance.SaveItemLevel(hammer, 6);
		Play(mc, "3-4", true);
		Assert.Equal(6, hammer.curLevel);

		Play(mc, "3-7", true);
		Assert.Equal(1, PlayerPrefs.GetInt("Greenland_Achievement"));
		// The 3-7 win sets GameEnded and GotoLevelNow and leaves goToMissionSelect false.
		Assert.Equal(1, PlayerPrefs.GetInt("GameEnded"));
		Assert.Equal(1, PlayerPrefs.GetInt("GotoLevelNow"));
		Assert.False(mc.goToMissionSelect);
		Assert.Equal("Level 3-6", mc.GetNextMission());
		Assert.Equal("Mission_6", Selected(mc));

		TestKit.Restart();
		mc = Game();
		// GameEnded survives the restart. Winning 3-7 again now sets goToMissionSelect, and the
		// next mission stays 3-6.
		Play(mc, "3-7", true);
		Assert.True(mc.goToMissionSelect);
		Assert.Equal("Level 3-6", mc.GetNextMission());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SideArmsAndCurrencyComeBackAfterARestart()
	{
		TestKit.Fresh();
		MissionController mc = Game();
		int orbs = mc.CalculateVictoryOrbs();
		mc.IncreaseSideArmUses("Magnet", 3);
		mc.IncreaseSideArmUses("Astral Giant", 1);
		mc.IncreaseSideArmUses("Magnet", 1);
		// Magnet adds up to 3 + 1 = 4, Astral Giant is 1, and the unknown name is ignored, so the
		// list holds 2 entries.
		mc.IncreaseSideArmUses("No Such Arm", 5);
		Assert.Equal(2, mc.sideArms.Count);
		// The game is paused before the gold is reported; the 40 gold is still there after the
		// restart.
		Host.Pause(true);
		mc.ReportPickup((int)ResourcePickup.Pickups.Gold, 40);

		TestKit.Restart();
		mc = Game();
		Assert.Equal(new[] { "Astral Giant=1", "Magnet=4" }, mc.sideArms.Select(s => s.itemName + "=" + s.numUses).OrderBy(s => s));
		// After the restart the count is two orbs above the value read at the start.
		Assert.Equal(orbs + 2, mc.CalculateVictoryOrbs());
		Assert.Equal(40, ItemManager.Instance.GetGold());

		// Torn down with one side arm used up: only the other is held after the next start.
		mc.sideArms.RemoveAll(s => s.itemName == "Magnet");
		Object.Destroy(mc.gameObject);
		Host.Frame();
		TestKit.Restart();
		mc = Game();
		Assert.Equal(new[] { "Astral Giant=1" }, mc.sideArms.Select(s => s.itemName + "=" + s.numUses));
		Assert.Empty(Host.Errors);
	}
}
