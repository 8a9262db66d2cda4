// Tests of the squad and its abilities spawned by MissionController when a level starts.
using System.Linq;
using UnityEngine;
using PlayerIOClient;
using Xunit;

public class SquadSpawnTests
{
	/// <summary>
	/// Squad() reports the slots in this order.
	/// </summary>
	static readonly string[] Slots = { "Player", "Companion1", "Companion2", "Companion3" };

	// A hero slot as the level holds it: its Player and AstarAI and four parts of its own.
	static void Slot(string name, string tag)
	{
		// The lead slot is tagged "Player" and the companion slots "Companions".
		GameObject s = new GameObject(name) { tag = tag };
		s.AddComponent<Player>();
		s.AddComponent<AstarAI>();
		// Squad() lists only active children. The expected strings name just the model and weapon,
		// so spawning must leave these four parts inactive or removed.
		for(int i = 0; i < 4; i++)
			new GameObject("Part" + i).transform.parent = s.transform;
	}

	// The assets, the play screen (with the server link), eight more menus, two levels at build
	// index 9 and 10, the raid at 11 and a level with one companion at 12; the game runs on the
	// play screen.
	static MissionController Game()
	{
		// The stored records are cleared so every test starts with none; the raid test relies on
		// this at 466.
		PlayerIO.Clear();
		Host.Prefab("MissionController", p => { p.tag = "MissionController"; p.AddComponent<MissionController>(); });
		Host.Prefab("BackgroundMusic", p => { p.tag = "Music"; p.AddComponent<AudioSource>(); p.AddComponent<MusicManager>(); });
		Host.Prefab("Tutorial/TutorialManager", p => { p.tag = "Tutorial"; p.AddComponent<TutorialManager>(); });
		foreach(string c in new[] { "Retro", "Blackbeard" })
			Host.Prefab("Characters/" + c, p =>
			{
				GameObject model = new GameObject("Model");
				model.transform.parent = p.transform;
				// The lead's AstarAI is expected to be playing this "Walk" clip (373).
				model.AddComponent<Animation>().AddClip(new AnimationClip("Walk", 1f), "Walk");
				model.AddComponent<SkinnedMeshRenderer>();
				// The "HeadSlot" tag marks where customizables attach; the helmet at 376 ends up
				// under "Head".
				new GameObject("Head") { tag = "HeadSlot" }.transform.parent = model.transform;
			});
		// Each rifle has three tiers, and the weapon level chooses one. Level 3 and 5 give the
		// base prefab, 6 to 10 give "_lvl2", and 11 gives "_lvl3".
		foreach(string w in new[] { "PurpleLaserRifle", "BlueLaserRifle" })
			foreach(string tier in new[] { "", "_lvl2", "_lvl3" })
				Host.Prefab("Weapons/Mission/" + w + tier, p => p.AddComponent<Weapon>());
		// Each ability item gets a prefab named by its prefabName, so every item in GetAbilities()
		// can spawn.
		foreach(AbilityItem a in ItemManager.Instance.GetAbilities())
			Host.Prefab("Abilities/" + a.prefabName, p => p.AddComponent<Ability>());
		// "Ability_0" is the HUD handler prefab; each spawned ability gets one, with an icon and a
		// background sprite.
		Host.Prefab("Abilities/Ability_0", p =>
		{
			AbilityHandler h = p.AddComponent<AbilityHandler>();
			p.AddComponent<UIDragObject>();
			h.abilityIcon = new GameObject("Icon").AddComponent<UISprite>();
			h.abilityIcon.transform.parent = p.transform;
			h.background = new GameObject("Background").AddComponent<UISprite>();
			h.background.transform.parent = p.transform;
		});
		Host.Scene("PlayScreen", () => new GameObject("ServerController").AddComponent<ServerController>());
		// These empty scenes only occupy build indices so the levels that follow land at 9 to 12.
		for(int i = 1; i <= 8; i++)
			Host.Scene("Menu " + i, () => { });
		foreach(string l in new[] { "Level 1-1", "Level 2-3", "MP Level 1", "Level 3-1" })
			Host.Scene(l, () =>
			{
				new GameObject("Cutscene").transform.parent = new GameObject("Level Start").transform;
				Slot("Player", "Player");
				// "Level 3-1" has one companion slot; the other levels have three.
				for(int i = 1; i <= (l == "Level 3-1" ? 1 : 3); i++)
					Slot("Companion" + i, "Companions");
				new GameObject("AbilityContainer");
				new GameObject("Crosshairs").transform.parent = new GameObject("AbilityHandlerContainer").transform;
				new GameObject("Combat Manager").AddComponent<CombatManager>();
			});
		Host.Load("PlayScreen");
		// The play screen is expected to have created the MissionController through GameManager by
		// the time it loads.
		return GameManager.Instance.m_MissionController.GetComponent<MissionController>();
	}

	static void Choose(MissionController mc, string character, WeaponItem weapon, int level)
	{
		// Characters and weapons are parallel lists, so the nth character carries the nth weapon.
		// Choose appends to both to keep them aligned. The level is saved before the weapon is
		// added.
		mc.characters.Add(ItemManager.Instance.GetCharacterByName(character));
		ItemManager.Instance.SaveItemLevel(weapon, level);
		mc.weapons.Add(weapon);
	}

	// Per slot: the character model and weapon spawned under it, "gone" for a destroyed slot.
	static string[] Squad()
	{
		// Find returns null for a destroyed slot, which is reported as "gone". Otherwise the
		// active children's names are joined in child order.
		return Slots.Select(n => GameObject.Find(n) == null ? "gone" : string.Join(",", GameObject.Find(n).transform.Cast<Transform>()
			.Where(t => t.gameObject.activeSelf).Select(t => t.name))).ToArray();
	}

	[Fact]
	public void ChosenSquadAndAbilitiesAppearWhenTheLevelLoads()
	{
		TestKit.Fresh();
		MissionController mc = Game();
		Choose(mc, "Blackbeard", ItemManager.Instance.GetWeaponByName("Purple Laser Rifle"), 3);
		Choose(mc, "Retro", ItemManager.Instance.GetWeaponByName("Blue Laser Rifle"), 7);
		mc.abilities.AddRange(ItemManager.Instance.GetAbilities());
		mc.customizables.Add(new CustomizeItem { prefabName = "Helmet" });
		mc.collectedScrolls = 3;
		Host.Load("Level 2-3");
		Host.Frame();

		// Two choices fill Player and Companion1, and the unused companion slots are destroyed.
		// Level 3 spawns the base rifle and level 7 the "_lvl2" one.
		Assert.Equal(new[] { "Blackbeard,PurpleLaserRifle(Clone)", "Retro,BlueLaserRifle_lvl2(Clone)", "gone", "gone" }, Squad());
		GameObject lead = GameObject.Find("Player");
		// The lead is expected to be moved under the "Cutscene" object.
		Assert.Equal("Cutscene", lead.transform.parent.name);
		Assert.Equal(132f, lead.GetComponent<Player>().health, 3);
		Assert.Equal(110f, GameObject.Find("Companion1").GetComponent<Player>().health, 3);
		Assert.Equal(1, GameObject.Find("Companion1").GetComponent<Player>().slotID);
		Assert.True(lead.GetComponent<AstarAI>().anim.IsPlaying("Walk"));
		Assert.Same(lead.GetComponentInChildren<SkinnedMeshRenderer>(), lead.GetComponent<Player>().model);
		Assert.Equal(7, GameObject.Find("Companion1").GetComponentInChildren<Weapon>().weaponInfo.curLevel);
		Assert.Equal("Head", GameObject.Find("Helmet(Clone)").transform.parent.name);

		// Abilities are spawned under "AbilityContainer" in list order.
		Assert.Equal(new[] { "Gravitizer", "Grenade", "Lightning" }, GameObject.Find("AbilityContainer").transform.Cast<Transform>().Select(t => t.name));
		Assert.Equal(8f, GameObject.Find("Grenade").GetComponent<Ability>().radius);
		// The handlers stack 115 units apart from -37: -37, then -37 - 115 = -152, then -152 - 115
		// = -267.
		Assert.Equal(new[] { -37f, -152f, -267f }, mc.abilityHandlers.Select(h => h.transform.localPosition.y));
		AbilityHandler second = mc.abilityHandlers[1].GetComponent<AbilityHandler>();
		Assert.Equal("Grenade", second.ability.name);
		Assert.Equal("ability_cannonball", second.abilityIcon.spriteName);
		Assert.Equal("ability_bg_damage", second.background.spriteName);
		Assert.Equal("Crosshairs", mc.abilityHandlers[1].GetComponent<UIDragObject>().target.name);
		// The collected scrolls are reset to 0 when the level starts.
		Assert.Equal(0, mc.collectedScrolls);

		DatabaseObject record = null;
		// A "PlayerLevel" record under the device id shows the level start saved it.
		PlayerIO.Connect("check").BigDB.Load("PlayerLevel", SystemInfo.deviceUniqueIdentifier, v => record = v);
		Host.Frame();
		Assert.NotNull(record);

		// The next start gives the 10% again, once.
		Host.Load("Level 2-3");
		Host.Frame();
		Assert.Equal(132f, GameObject.Find("Player").GetComponent<Player>().health, 3);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WeaponTierFollowsTheWeaponLevel()
	{
		TestKit.Fresh();
		MissionController mc = Game();
		// These levels straddle the tier limits: 5 gives the base rifle, 6 and 10 give "_lvl2",
		// and 11 gives "_lvl3". Each item gets its own itemID so its level is stored apart, while
		// the prefab and upgrade values are shared.
		int[] levels = { 5, 6, 10, 11 };
		foreach(int level in levels)
		{
			WeaponItem w = new WeaponItem { itemID = "Rifle" + level, prefabName = "PurpleLaserRifle", upgradeValues = ItemManager.Instance.GetWeaponByName("Purple Laser Rifle").upgradeValues };
			Choose(mc, "Retro", w, level);
		}
		Host.Load("Level 2-3");
		Host.Frame();

		Assert.Equal(new[] { "Retro,PurpleLaserRifle(Clone)", "Retro,PurpleLaserRifle_lvl2(Clone)", "Retro,PurpleLaserRifle_lvl2(Clone)", "Retro,PurpleLaserRifle_lvl3(Clone)" }, Squad());

		// A level with one companion: the later characters take its slot in turn and the last one stays.
		Host.Load("Level 3-1");
		Host.Frame();
		// Companion1 ends up with the last character, level 11 with the "_lvl3" rifle. Its slotID
		// of 3 shows the fourth choice took the slot.
		Assert.Equal(new[] { "Retro,PurpleLaserRifle(Clone)", "Retro,PurpleLaserRifle_lvl3(Clone)", "gone", "gone" }, Squad());
		Assert.Equal(3, GameObject.Find("Companion1").GetComponent<Player>().slotID);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DefaultSquadComesWithoutAChoiceOrInTheTutorial()
	{
		TestKit.Fresh();
		MissionController mc = Game();
		// With nothing chosen, the squad is Retro with the purple rifle and Blackbeard with the
		// blue rifle, at base tier. Only two abilities are given (433).
		string[] defaults = { "Retro,PurpleLaserRifle(Clone)", "Blackbeard,BlueLaserRifle(Clone)", "gone", "gone" };
		Host.Load("Level 2-3");
		Host.Frame();
		Assert.Equal(defaults, Squad());
		Assert.Equal(new[] { "Gravitizer", "Grenade" }, GameObject.Find("AbilityContainer").transform.Cast<Transform>().Select(t => t.name));

		// In 1-1 before the tutorial is done the chosen squad is replaced, afterwards it is kept.
		mc.characters.Clear();
		mc.weapons.Clear();
		Choose(mc, "Blackbeard", ItemManager.Instance.GetWeaponByName("Blue Laser Rifle"), 1);
		// The third ability is added, yet the tutorial start still yields two handlers, so the
		// defaults replaced the choice.
		mc.abilities.Add(ItemManager.Instance.GetAbilities()[2]);
		Host.Load("Level 1-1");
		Host.Frame();
		Assert.Equal(defaults, Squad());
		Assert.Equal(2, mc.abilityHandlers.Count);

		// Had the lists still held the single choice, dropping it would bring back the two-member
		// default. The one-member result at 450 shows the tutorial start wrote the two defaults
		// into the lists, and removing Retro leaves Blackbeard.
		mc.characters.RemoveAt(0);
		mc.weapons.RemoveAt(0);
		// Setting "tutorialComplete" to 1 marks the tutorial as done.
		PlayerPrefs.SetInt("tutorialComplete", 1);
		Host.Load("Level 1-1");
		Host.Frame();
		Assert.Equal(new[] { "Blackbeard,BlueLaserRifle(Clone)", "gone", "gone", "gone" }, Squad());
		Assert.Empty(Host.Errors);
	}

	/// <summary>The raid's squad leaves the raider's stored record as it is; a mission's squad saves it again.</summary>
	[Fact]
	public void ARaidsSquadLeavesTheRaidersRecordAlone()
	{
		TestKit.Fresh();
		Game();
		DatabaseObject me = new DatabaseObject();
		me.Set("UserName", "Raider");
		// The raider's record is stored with a known UserName before the raid level loads.
		BaseScene.Write("PlayerLevel", SystemInfo.deviceUniqueIdentifier, me);
		Host.Load("MP Level 1");
		Host.Frame();
		Assert.Equal("Raider", BaseScene.Read("PlayerLevel", SystemInfo.deviceUniqueIdentifier).GetString("UserName"));
		// The records are cleared so the non-null read at 469 can only come from the mission level
		// saving a new one.
		PlayerIO.Clear();
		Host.Load("Level 2-3");
		Host.Frame();
		Assert.NotNull(BaseScene.Read("PlayerLevel", SystemInfo.deviceUniqueIdentifier));
		Assert.Empty(Host.Errors);
	}
}
