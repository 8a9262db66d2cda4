// Tests of the end of a level: the evacuation through the portal in a mission, and the raid's end with its loot and rankings.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PlayerIOClient;
using UnityEngine;
using Xunit;

public class EvacuationTests
{
	/// <summary>The "Evacuation" trigger at z 40 and, in a mission, its portal at z 44.</summary>
	public static Evacuation Evacuation (bool withPortal = true)
	{
		GameObject go = new GameObject("Evacuation");
		go.transform.position = new Vector3(0f, 0f, 40f);
		BoxCollider box = go.AddComponent<BoxCollider>();
		// A 4-unit trigger box centred at z 40 spans z 38 to 42, so a hero at z 39 is inside.
		box.isTrigger = true;
		box.size = new Vector3(4f, 4f, 4f);
		Evacuation evac = go.AddComponent<Evacuation>();
		evac.particles = go.AddComponent<ParticleSystem>();
		evac.additionalMembers = new List<GameObject>();
		evac.enterFX = ObjectiveTests.Child(go, "EnterFX", go.transform.position);
		evac.enterFX.AddComponent<AudioSource>();
		evac.enterFXAnim = evac.enterFX.AddComponent<Animation>();
		if (withPortal)
		{
			evac.Portal = new GameObject("Portal");
			evac.Portal.transform.position = new Vector3(0f, 0f, 44f);
			evac.Portal.AddComponent<AudioSource>();
			// The squad test expects ANM_PortalArrive_EOLD to play when the mission completes.
			Clips(evac.Portal, "ANM_PortalArrive_Loop", "ANM_PortalArrive_EOLD");
		}
		return evac;
	}

	static Animation Clips (GameObject go, params string[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		foreach (string clip in clips)
			anim.AddClip(new AnimationClip(clip, 1f), clip);
		return anim;
	}

	[Fact]
	public void SquadWalksIntoThePortalOneAtATimeAndTheMissionCompletes()
	{
		TestKit.Fresh();
		Evacuation evac = null;
		GameObject hero = null, rescue = null, joystick = null;
		Host.Scene("Level 1-4", () => {
			hero = ObjectiveTests.Level();
			foreach (GameObject h in new[] { hero, ObjectiveTests.Hero("Companion 1", "Companions", new Vector3(2f, 0f, 30f)),
				ObjectiveTests.Hero("Companion 2", "Companions", new Vector3(-2f, 0f, 30f)) })
				h.AddComponent<AstarAI>();
			joystick = ObjectiveTests.Child(GameObject.Find("HUD"), "Joystick", Vector3.zero);
			evac = Evacuation();
			rescue = new GameObject("Rescued");
			rescue.AddComponent<Rescue>();
			Clips(rescue, "Cheer", "Walk", "PortalIn");
			// The rescued character starts inactive and joins additionalMembers; it is expected
			// active, with the portal, 0.1 s after load.
			rescue.SetActive(false);
			evac.additionalMembers.Add(rescue);
		});
		Host.Load("Level 1-4");
		Host.Run(0.1f);
		Assert.True(evac.Portal.activeSelf && rescue.activeSelf);
		float top = GameObject.Find("HUD/LetterBoxPanel/Top").transform.position.y;
		hero.transform.position = new Vector3(0f, 0f, 39f);
		Host.Run(0.3f);
		// Touch input is off and the comm link speaks once the hero is inside.
		Assert.False(EasyTouch.instance.enable);
		Assert.StartsWith("Retro, we need you", GameObject.Find("CommLink").GetComponent<UILabel>().text);
		Host.Run(1.3f);
		// After 1.6 s the top letterbox bar has moved up 0.18.
		Assert.Equal(top + 0.18f, GameObject.Find("HUD/LetterBoxPanel/Top").transform.position.y, 3);
		// Companion 1 has moved while Companion 2 still stands: they go one at a time.
		Assert.NotEqual(new Vector3(2f, 0f, 30f), GameObject.Find("Companion 1").transform.position);
		Assert.Equal(new Vector3(-2f, 0f, 30f), GameObject.Find("Companion 2").transform.position);
		Host.Run(10.2f);
		// By 11.9 s the hero stands on the portal at z 44 and the rescued character plays
		// PortalIn; a second later it has been destroyed.
		Assert.Equal(new Vector3(0f, 0f, 44f), hero.transform.position);
		Assert.True(rescue.animation.IsPlaying("PortalIn"));
		Host.Run(1f);
		Assert.True(rescue == null);
		CombatManager combat = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		// Not yet a success; 1.6 s later the portal plays its EOLD clip, its audio and the
		// joystick are off, and Mission Complete shows.
		Assert.False(combat.missionSuccess);
		Host.Run(1.6f);
		Assert.True(evac.Portal.animation.IsPlaying("ANM_PortalArrive_EOLD"));
		Assert.False(evac.Portal.GetComponent<AudioSource>().enabled || joystick.activeSelf);
		Assert.True(combat.missionSuccess);
		Assert.Equal("Mission Complete", GameObject.Find("ObjectivePopout").GetComponent<UILabel>().text);
		Assert.Empty(Host.Errors);
	}

	static void Labels (Component panel)
	{
		// Each public UILabel field gets a child named after the field with a new UILabel, so the
		// code setting those labels has targets; Panel finds them by those names.
		foreach (FieldInfo f in panel.GetType().GetFields().Where(f => f.FieldType == typeof(UILabel)))
			f.SetValue(panel, ObjectiveTests.Child(panel.gameObject, f.Name, Vector3.zero).AddComponent<UILabel>());
	}

	static DatabaseObject Stored (string key)
	{
		DatabaseObject got = null;
		// The load answers through the callback; one frame is expected to deliver it, and got
		// stays null if it has not.
		PlayerIO.Connect("test").BigDB.Load("PlayerLevel", key, v => got = v);
		Host.Frame();
		return got;
	}

	static DatabaseObject[] RaidLogs ()
	{
		DatabaseObject[] got = null;
		// Reads up to 10 raid logs through the Performance index of Raids.
		PlayerIO.Connect("test").BigDB.LoadRange("Raids", "Performance", 10, v => got = v);
		Host.Frame();
		return got;
	}

	/// <summary>A raid by a player (time machine level 4) on the defender's base (both records stored,
	/// 100 gold lost before): a core, a gold mine and a harvester, 300 gold and 200 dark matter to win.</summary>
	static TowerObject[] Raid (string defender, int skill, int defenderSkill, int defenderLevel)
	{
		PlayerIO.Clear();
		// The raider's record goes under this device's id and the defender's under its key, each
		// with 100 gold lost.
		foreach (string key in new[] { SystemInfo.deviceUniqueIdentifier, defender })
		{
			DatabaseObject o = new DatabaseObject();
			o.Set("RankedSkill", key == defender ? defenderSkill : skill);
			o.Set("GoldCurrencyLost", 100);
			PlayerIO.Connect("test").BigDB.CreateObject("PlayerLevel", key, o, null);
		}
		string[] tags = { "MP_Base", "MP_GoldCollector", "MP_DMCollector" };
		TowerObject[] towers = new TowerObject[3];
		Host.Scene("MP Level 1", () => {
			ObjectiveTests.Level();
			ServerController server = new GameObject("ServerController").AddComponent<ServerController>();
			server.RaidingKey = defender;
			server.RaidingLevel = defenderLevel;
			server.rankedSkill = skill;
			server.GoldCanWin = 300;
			server.DMCanWin = 200;
			PlayerLevelCollection stats = new GameObject("PlayerStats").AddComponent<PlayerLevelCollection>();
			stats.XpPerLevel = Enumerable.Repeat(1000, 20).ToArray();
			stats.TMLevel = 4;
			GameObject buildings = new GameObject("Buildings");
			// Buildings at x 0, 10 and 20, z 60: index 0 the core, 1 the gold mine, 2 the
			// harvester, matching tags.
			for (int i = 0; i < 3; i++)
			{
				towers[i] = ObjectiveTests.Child(buildings, tags[i], new Vector3(10f * i, 0f, 60f)).AddComponent<TowerObject>();
				towers[i].tag = tags[i];
			}
			new GameObject("MultiplayerObj").AddComponent<MultiplayerObj>();
			MPRaidHUDManager raidHud = ObjectiveTests.Child(GameObject.Find("HUD"), "MPRaid", Vector3.zero).AddComponent<MPRaidHUDManager>();
			Labels(raidHud);
			raidHud.opponentButton = ObjectiveTests.Child(raidHud.gameObject, "Opponent", Vector3.zero);
			// This Evacuation has no portal; its post-raid panel is the prefab the callback
			// builds, with labels and three stars.
			Evacuation(false).postMPRaid_go = Host.Prefab("HUD/PostMPRaid", p => {
				PostMPPanelManager panel = p.AddComponent<PostMPPanelManager>();
				Labels(panel);
				panel.stars = new[] { 1, 2, 3 }.Select(i => ObjectiveTests.Child(p, "Star", Vector3.zero)).ToArray();
			});
		});
		Host.Load("MP Level 1");
		Host.Run(0.1f);
		return towers;
	}

	static string[] Panel (params string[] labels)
	{
		return labels.Select(l => GameObject.Find("PostMPRaid(Clone)/" + l + "Label").GetComponent<UILabel>().text).ToArray();
	}

	/// <summary>2 stars (core and gold mine): gold and the core's share for 2 levels (500) won; the
	/// defender: a 12 h shield, -16 trophies; the raider: 16 * 2/3. A second message is ignored.</summary>
	[Fact]
	public void RaidWonWith2StarsPaysTheLootAndMovesBothRankings()
	{
		TestKit.Fresh();
		TowerObject[] towers = Raid("Defender", 1000, 1000, 2);
		towers[0].TakeDamage(1000f);
		// Destroying the core and the gold mine earns the 2 stars sent below.
		towers[1].TakeDamage(1000f);
		Host.Run(0.1f);
		GameObject.Find("Evacuation").SendMessage("ActivateMPSuccess", 2);
		Host.Run(0.1f);
		GameObject.Find("Evacuation").SendMessage("ActivateMPSuccess", 2);
		Host.Run(3f);
		// Gold 800 is the mine's 300 plus the 500 share; dark matter 500 is that share alone, as
		// the harvester stands, its 200 listed as remaining.
		Assert.Equal(new[] { 800, 500 }, new[] { ItemManager.Instance.GetGold(), ItemManager.Instance.GetDarkMatter() });
		DatabaseObject defender = Stored("Defender");
		// The defender's 100 lost becomes 400, and its skill drops 16, from 1000 to 984.
		Assert.Equal(new[] { 400, 0, 0, 984 }, new[] { "GoldCurrencyLost", "DMCurrencyLost", "DefenseVictory", "RankedSkill" }.Select(defender.GetInt));
		Assert.True(defender.GetBool("isShielded"));
		Assert.InRange((defender.GetDateTime("ShieldEndTime") - System.DateTime.UtcNow).TotalHours, 11.9, 12);
		DatabaseObject raider = Stored(SystemInfo.deviceUniqueIdentifier);
		// The raider gains 16 * 2/3, about 10.67, kept as 10, and one raiding victory.
		Assert.Equal(new[] { 1010, 1 }, new[] { raider.GetInt("RankedSkill"), raider.GetInt("RaidingVictory") });
		DatabaseObject log = Assert.Single(RaidLogs());
		Assert.Equal(new[] { 800, 500, 2 }, new[] { "GoldCurrencyChange", "DMCurrencyChange", "Performance" }.Select(log.GetInt));
		Assert.Single(GameObject.Find("HUD").GetComponentsInChildren<PostMPPanelManager>());
		Assert.Equal(new[] { "800", "500", "+10", "0", "200", "Victory" }, Panel("gold", "darkMatter", "trophy", "remainingGold", "remainingDarkMatter", "result"));
		Assert.True(GameObject.Find("Combat Manager").GetComponent<CombatManager>().missionSuccess);
		Assert.Empty(Host.Errors);
	}

	/// <summary>Lost with 0 stars (failed each frame, as TimerObj sends it) between equals of 10
	/// trophies: the defender gets a victory and 16 trophies; the raider's 10 - 16 stops at 0. A later
	/// 3-star win is ignored.</summary>
	[Fact]
	public void RaidLostWith0StarsGivesTheDefenderAVictoryAndFloorsTheRaiderAt0()
	{
		TestKit.Fresh();
		Raid("Defender", 10, 10, 2);
		// Ten fail messages, one per frame, are expected to count once.
		for (int i = 0; i < 10; i++)
		{
			GameObject.Find("Evacuation").SendMessage("ActivateMPFail");
			Host.Frame();
		}
		GameObject.Find("Evacuation").SendMessage("ActivateMPSuccess", 3);
		Host.Run(3f);
		DatabaseObject defender = Stored("Defender");
		// The defender keeps 100 lost and goes from 10 to 26; the raider's 10 - 16 = -6 is floored
		// at 0.
		Assert.Equal(new[] { 100, 1, 26 }, new[] { "GoldCurrencyLost", "DefenseVictory", "RankedSkill" }.Select(defender.GetInt));
		Assert.False(defender.GetBool("isShielded"));
		Assert.Equal(0, Stored(SystemInfo.deviceUniqueIdentifier).GetInt("RankedSkill"));
		Assert.False(Assert.Single(RaidLogs()).GetBool("RaiderWon"));
		Assert.Equal(new[] { "0", "-16", "Defeat" }, Panel("gold", "trophy", "result"));
		Assert.Empty(Host.Errors);
	}

	/// <summary>All destroyed on "FakeAccount" (4 levels below): 3 stars at once, the core's 5% share;
	/// +16 trophies against its 6; neither its record nor a battle log is written.</summary>
	[Fact]
	public void RaidWonWith3StarsOnTheFakeAccountWritesNoLog()
	{
		TestKit.Fresh();
		// Destroying all three buildings gives 3 stars without a success message.
		foreach (TowerObject tower in Raid("FakeAccount", 6, 500, 0))
			tower.TakeDamage(1000f);
		Host.Run(3f);
		// 350 and 250 are the 300 and 200 to win plus a share of 50 each.
		Assert.Equal(new[] { 350, 250 }, new[] { ItemManager.Instance.GetGold(), ItemManager.Instance.GetDarkMatter() });
		DatabaseObject fake = Stored("FakeAccount");
		Assert.Equal(new[] { 100, 500 }, new[] { fake.GetInt("GoldCurrencyLost"), fake.GetInt("RankedSkill") });
		// The raider's 6 trophies rise by 16 to 22, while the FakeAccount record keeps its 100
		// lost and 500 skill.
		Assert.Equal(22, Stored(SystemInfo.deviceUniqueIdentifier).GetInt("RankedSkill"));
		Assert.Empty(RaidLogs());
		Assert.Equal(new[] { "350", "+16", "Victory" }, Panel("gold", "trophy", "result"));
		Assert.Empty(Host.Errors);
	}

	/// <summary>The server answers after the 2.5 s the panel waits (frames of 3 s): one panel, with the
	/// gold won, and the rankings are still saved.</summary>
	[Fact]
	public void ARaidsLateServerReplyShowsNoSecondPanel()
	{
		TestKit.Fresh();
		TowerObject[] towers = Raid("Defender", 1000, 1000, 2);
		// Only the gold mine falls before the fail, so the panel shows its 300 gold and a defeat.
		towers[1].TakeDamage(1000f);
		GameObject.Find("Evacuation").SendMessage("ActivateMPFail");
		Host.Frame();
		// At timeScale 150 each frame covers seconds of game time, so the panel's 2.5 s wait
		// passes before the reply; the scale is restored after.
		Time.timeScale = 150f;
		Host.Run(0.1f);
		Time.timeScale = 1f;
		Assert.Single(GameObject.Find("HUD").GetComponentsInChildren<PostMPPanelManager>());
		Assert.Equal(new[] { "300", "0", "Defeat" }, Panel("gold", "darkMatter", "result"));
		Assert.Equal(984, Stored(SystemInfo.deviceUniqueIdentifier).GetInt("RankedSkill"));
		Assert.Empty(Host.Errors);
	}
}
