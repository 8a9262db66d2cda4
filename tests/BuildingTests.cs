// Tests of the base's buildings: production, upgrades and the player's level (ProductionCollection, UpgradeStatCollection, PlayerLevelCollection).
using System;
using System.Linq;
using NTPMP;
using PlayerIOClient;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests build their scenes through Open or Load and find buildings by x through At; each test
/// begins with TestKit.Fresh and PlayerIO.Clear, directly or through Load, so no scene or stored
/// record carries over.
/// </summary>
public class BuildingTests
{
	// The editor with the selected-building panel and buildings of four levels, built in 10 minutes, upgraded in 1, 30
	// and 120 minutes: a mine makes 100 gold an hour up to 250 at the first level, an economy building's upgrade is a
	// new copy of its prefab, and the tower's soldier has a gun.
	static void Open (Action<GameObject> editor)
	{
		// The callback builds the selected-building panel with its Upgrade and Finish children and
		// hands it to a new MPEController as selectUI before giving b to the caller's editor.
		BaseScene.Register(null, b => {
			MPESelectedUI ui = new GameObject("Selected").AddComponent<MPESelectedUI>();
			ui.upgradeButton = BaseScene.Child(ui.gameObject, "Upgrade");
			ui.finishButton = BaseScene.Child(ui.gameObject, "Finish");
			new GameObject("MPEController").AddComponent<MPEController>().selectUI = ui.gameObject;
			if(editor != null)
				editor(b);
		});
		// The Bar and Time children get the sprite and label whose fillAmount and text the upgrade
		// test reads.
		Host.Prefab("HUD/UpgradePanel", p => { BaseScene.Child(p, "Bar").AddComponent<UIFilledSprite>(); BaseScene.Child(p, "Time").AddComponent<UILabel>(); });
		Host.Prefab("HUD/MPCollect", p => { p.AddComponent<buttonHandler>(); BaseScene.Child(BaseScene.Child(p, "Offset"), "collectType").AddComponent<UISprite>(); });
		Host.Prefab("HUD/MPCollectLabel", p => BaseScene.Child(p, "Offset").AddComponent<UILabel>());
		// Each name becomes a prefab under the path that Saved writes into records and Building
		// stores in prefabPath, so saved and placed buildings both resolve to these prefabs.
		foreach(string name in new[] { "GoldMine", "Harvester", "Tower" })
			Host.Prefab("Destructible Buildings/" + name, b => Building(b, name));
		Host.Load("PlayScreen");
		Host.Load("MP Editor");
		Host.Run(0.1f);
	}

	/// <summary>
	/// The stat arrays are indexed by level index 0 to 3, which currentIndex reports; a tower
	/// finished into index 2 reads Health[2] 700 and Damage[2] 15.
	/// </summary>
	static void Building (GameObject b, string name)
	{
		b.AddComponent<MPEStructureItem>().prefabPath = "Destructible Buildings/" + name;
		b.AddComponent<BuildingProduction>().TimeToBuild = 10;
		UpgradeStatCollection s = b.AddComponent<UpgradeStatCollection>();
		s.Level = new[] { 1, 2, 3, 4 };
		s.Health = new[] { 500f, 600f, 700f, 800f };
		// TimeToUpgrade (minutes) and XP are indexed by the level being left, so they stop one
		// short: leaving index 0 takes 1 minute and pays 10 XP, index 1 takes 30 and pays 20,
		// index 2 takes 120, and index 3 is the last.
		s.TimeToUpgrade = new[] { 1, 30, 120 };
		s.XP = new[] { 10, 20, 30 };
		s.Damage = new[] { 5, 10, 15, 20 };
		s.UpgradeCost = new[] { 0, 100, 200, 300 };
		s.ProductionRate = new[] { 100, 200, 300, 400 };
		// Rates and caps are per hour: a mine at index 0 saved 3 hours ago has made 300 but holds
		// 250.
		s.ProductionCap = new[] { 250, 500, 750, 1000 };
		s.RequiredLevel = new[] { 0, 0, 0, 0 };
		// Towers return before the tag, economy type and ProductionCollection are set, so they
		// produce nothing; their level shows in health, XP and the soldier's gun damage.
		if(name == "Tower")
		{
			Enemy soldier = BaseScene.Child(b, "Soldier").AddComponent<Enemy>();
			BaseScene.Child(soldier.gameObject, "Gun").AddComponent<Weapon>();
			b.AddComponent<TowerObject>().m_Enemies = new[] { soldier };
			return;
		}
		b.tag = name == "GoldMine" ? "MP_GoldCollector" : "MP_DMCollector";
		s.bType = UpgradeStatCollection.BuildingType.Economy;
		s.upgradeObj = name;
		b.AddComponent<ProductionCollection>().pType = name == "GoldMine" ? ProductionCollection.ProductionType.Gold : ProductionCollection.ProductionType.DM;
	}

	// A later start with these buildings saved and the gold raiders took while away.
	static void Load (int goldStolen, params LevelObjDatabase[] saved)
	{
		TestKit.Fresh();
		PlayerIO.Clear();
		PlayerPrefs.SetInt("MPFirstStart", 1);
		PlayerPrefs.SetInt("MPtutorialComplete", 1);
		DatabaseObject b = new DatabaseObject(), player = new DatabaseObject();
		// The record keeps its count under Objects and each building under B0, B1 and so on, the
		// keys the upgrade test later searches.
		b.Set("Objects", saved.Length);
		for(int i = 0; i < saved.Length; i++)
			saved[i].Save(b, "B" + i);
		BaseScene.Write("Bases", SystemInfo.deviceUniqueIdentifier, b);
		player.Set("GoldCurrencyLost", goldStolen);
		BaseScene.Write("PlayerLevel", SystemInfo.deviceUniqueIdentifier, player);
		Open(null);
	}

	static LevelObjDatabase Saved (string name, float x, int level, double hoursAgo = 0)
	{
		// All three saved clocks share one UTC moment hoursAgo back, so production, an upgrade and
		// a boost all count from the same time; the default 0 means saved just now.
		DateTime then = DateTime.UtcNow.AddHours(-hoursAgo);
		return new LevelObjDatabase { prefabPath = "Destructible Buildings/" + name, position = new Vector3(x, 0, 0), level = level, productionTime = then, upgradeTime = then, boostTime = then };
	}

	static T At<T> (float x) where T : Component
	{
		// Single throws unless exactly one T under Buildings sits at x, so the tests give each
		// building its own x; the x values are small whole numbers, which float equality matches
		// exactly.
		return GameObject.Find("Buildings").GetComponentsInChildren<T>().Single(c => c.transform.position.x == x);
	}

	static PlayerLevelCollection Stats { get { return GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>(); } }

	[Fact]
	public void AMineProducesIsCollectedAndUpgraded()
	{
		TestKit.Fresh();
		PlayerIO.Clear();
		Open(b => ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Destructible Buildings/GoldMine"), new Vector3(10, 0, 0), Quaternion.identity)).transform.parent = b.transform);
		ProductionCollection mine = At<ProductionCollection>(10);
		mine.CollectProduction();	// nothing yet: nothing happens
		GameObject collect = mine.transform.Find("Collect").gameObject;
		// At 100 an hour, 40 s make about 1.11, so the whole amount is 1 and the collect button
		// stays hidden.
		Host.Run(40f);
		Assert.Equal(1, mine.currentProductionValue);
		Assert.False(collect.activeSelf);
		// After 75 s the amount is about 2.08, so 2, and the button is shown.
		Host.Run(35f);
		Assert.Equal(2, mine.currentProductionValue);
		Assert.True(collect.activeSelf);
		collect.SendMessage("OnClick");
		Assert.Equal(2, ItemManager.Instance.GetGold());
		Assert.Equal(0, mine.currentProductionValue);
		Assert.False(collect.activeSelf);
		// The HUD label is expected to show the new gold after a little over a second.
		Host.Run(1.1f);
		Assert.Equal("2", GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>().goldLabel.text);
		// Leaving index 0 takes TimeToUpgrade[0], 1 minute, so 61 s completes it and earns XP[0],
		// 10.
		mine.GetComponent<UpgradeStatCollection>().Upgrade();
		Host.Run(61f);
		// Unity's overloaded == makes a destroyed component equal null: the mine was replaced by a
		// new copy, found again at x 10.
		Assert.True(mine == null);
		UpgradeStatCollection upgraded = At<UpgradeStatCollection>(10);
		Assert.Equal(1, upgraded.currentIndex);
		Assert.Equal(200f, upgraded.GetComponent<ProductionCollection>().productionRatePerHour);
		Assert.Equal(10, Stats.PlayerCurrentXP);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ProductionAccruesByTheHourUpToTheCapDoublesWhenBoostedAndWaitsForConstruction()
	{
		// The two harvesters are at index 3 (400 an hour, cap 1000) and saved an hour ago; the
		// third record is a mine still being built.
		LevelObjDatabase boosted = Saved("Harvester", 2, 3, 1), expired = Saved("Harvester", 3, 3, 1), building = Saved("GoldMine", 5, 0, 1);
		boosted.boost = expired.boost = 1;
		// This boost began 25 hours ago and is expected to add nothing: 400 against the boosted
		// harvester's 800.
		expired.boostTime = DateTime.UtcNow.AddHours(-25);
		building.underConstruction = true;
		// Construction begins now, and the mine is expected to make nothing while it is built.
		building.buildStart = DateTime.UtcNow;
		Load(50, Saved("GoldMine", 1, 0, 3), boosted, expired, Saved("GoldMine", 4, 2), building);
		Assert.Equal(200, At<ProductionCollection>(1).currentProductionValue);	// 300 capped at 250, less 50 stolen
		Assert.Equal(800, At<ProductionCollection>(2).currentProductionValue);
		Assert.Equal(400, At<ProductionCollection>(3).currentProductionValue);
		At<UpgradeStatCollection>(4).RequestBoost();
		At<UpgradeStatCollection>(3).RequestBoost();
		Assert.False(At<ProductionCollection>(4).boostified);
		float level3 = At<ProductionCollection>(4).exactAmount, level4 = At<ProductionCollection>(3).exactAmount;
		Host.Run(40f);
		// Dividing the index-2 mine's gain by its per-second rate, 300/3600, counts the seconds it
		// accrued; the range allows for frame timing around the 40 s run.
		float ticks = (At<ProductionCollection>(4).exactAmount - level3) / (300f / 3600f);
		Assert.InRange(ticks, 38.5f, 40.5f);
		// The harvester at x 3 is expected to gain at twice its 400 an hour over the same seconds,
		// checked to three decimals.
		Assert.Equal(2 * ticks * 400f / 3600f, At<ProductionCollection>(3).exactAmount - level4, 3);
		Assert.Equal(0f, At<ProductionCollection>(5).exactAmount);
		Assert.Equal(0, BaseScene.Read("PlayerLevel", SystemInfo.deviceUniqueIdentifier).GetInt("GoldCurrencyLost"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ARaidOffersWhatTheRaidedCollectorsMadeSinceTheirSavedTime()
	{
		TestKit.Fresh();
		PlayerIO.Clear();
		Open(null);
		DatabaseObject b = new DatabaseObject();
		b.Set("Objects", 2);
		// The defender's mine (index 0, 2 hours) holds 200 and its harvester (index 1, 1 hour at
		// 200 an hour) holds 200, the amounts expected as winnable.
		Saved("GoldMine", 1, 0, 2).Save(b, "B0");
		Saved("Harvester", 2, 1, 1).Save(b, "B1");
		BaseScene.Write("Bases", "Defender", b);
		DatabaseObject defender = new DatabaseObject();
		defender.Set("RankedSkill", 0);
		BaseScene.Write("PlayerLevel", "Defender", defender);
		Host.Load("MP Level 1");
		Host.Run(1f);
		Assert.Equal(new[] { 200, 200 }, new[] { BaseScene.Controller.GoldCanWin, BaseScene.Controller.DMCanWin });
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AFullCollectorShowsItsCollectButton()
	{
		Load(0, Saved("GoldMine", 1, 0, 3));
		Host.Run(1.1f);
		Assert.Equal(250, At<ProductionCollection>(1).currentProductionValue);
		At<ProductionCollection>(1).transform.Find("Collect").gameObject.SendMessage("OnClick");
		Assert.Equal(250, ItemManager.Instance.GetGold());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnUpgradeShowsItsTimeFreezesProductionAndOnFinishingLevelsTheBuilding()
	{
		// Upgrades begun 29.75 minutes ago of 120, 24.5 of 30 (less a moment, as the clock runs on), 30 s of 1, and 2 h of 30;
		// and 0.1 s ago of 30 and of 120: a part-unit left is not rounded up to a whole one.
		LevelObjDatabase[] upgrading = { Saved("Tower", 1, 2, 29.75 / 60), Saved("Tower", 2, 1, (1470 - 0.45) / 3600), Saved("Tower", 6, 0, 30 / 3600.0), Saved("Tower", 3, 1, 2),
			Saved("Tower", 7, 1, 0.1 / 3600), Saved("Tower", 8, 2, 0.1 / 3600) };
		foreach(LevelObjDatabase u in upgrading)
			u.upgrading = true;
		// The mine at x 4 (index 0, an hour ago) holds 100; the tower at x 5 is at index 3, the
		// last level, so it is maxed.
		Load(0, upgrading.Concat(new[] { Saved("GoldMine", 4, 0, 1), Saved("Tower", 5, 3) }).ToArray());
		Host.Frame();
		// Times left: x 1 has 120 - 29.75 = 90.25 minutes, 1h 30m; x 2 has 5.5, 5m 30s; x 6 has 30
		// s of its minute; x 7 and x 8 have 0.1 s under 30 and 120 minutes.
		Assert.Equal(new[] { "1h 30m", "5m 30s", "30s", "29m 59s", "1h 59m" }, new[] { 1, 2, 6, 7, 8 }.Select(x => At<UpgradeStatCollection>(x).GetComponentInChildren<UILabel>().text));
		// The bar fills with the elapsed share: 29.75 / 120, about 0.248.
		Assert.Equal(29.75f / 120f, At<UpgradeStatCollection>(1).GetComponentInChildren<UIFilledSprite>().fillAmount, 3);
		// The tower at x 3, index 1, began its 30-minute upgrade 2 hours ago, so loading finishes
		// it into index 2 with 700 health, 15 damage and XP[1], 20.
		UpgradeStatCollection finished = At<UpgradeStatCollection>(3);
		Assert.Equal(2, finished.currentIndex);
		Assert.Equal(700f, finished.GetComponent<TowerObject>().GetMaxHealth());
		Assert.Equal(15f, finished.GetComponentInChildren<Weapon>().damage);
		Assert.Equal(20, Stats.PlayerCurrentXP);
		Assert.True(At<UpgradeStatCollection>(5).IsMaxed());
		Assert.False(At<UpgradeStatCollection>(5).upgradeInfoContainer.activeSelf);
		UpgradeStatCollection mine = At<UpgradeStatCollection>(4);
		Assert.Equal(100, mine.GetComponent<ProductionCollection>().currentProductionValue);
		mine.Upgrade();
		Host.Run(2f);
		// While upgrading, the mine's amount stays at 100 and its collect button is hidden.
		Assert.Equal(100, mine.GetComponent<ProductionCollection>().currentProductionValue);
		Assert.False(mine.transform.Find("Collect").gameObject.activeSelf);
		mine.CancelUpgrade();
		Host.Run(2f);
		Assert.Equal(0, mine.IsUpgrading());
		Assert.True(mine.transform.Find("Collect").gameObject.activeSelf);
		mine.Upgrade();
		// Completing at once adds XP[0]: 20 + 10 = 30.
		mine.AutoCompleteUpgrade();
		Assert.Equal(30, Stats.PlayerCurrentXP);	// reaches the 25 of level 0: a level up
		Host.Frame();
		// The level-up lands by the next frame, leaving level 1 with 0 XP.
		Assert.Equal(new[] { 1, 0 }, new[] { Stats.PlayerLevel, Stats.PlayerCurrentXP });
		UpgradeStatCollection next = At<UpgradeStatCollection>(4);
		Assert.NotSame(mine, next);
		Assert.Equal(1, next.currentIndex);
		// The new copy takes ProductionCap[1], 500, and keeps the 100 the old mine held plus the
		// little made since.
		Assert.Equal(500f, next.GetComponent<ProductionCollection>().productionCap);
		Assert.InRange(next.GetComponent<ProductionCollection>().exactAmount, 100f, 101f);
		// The HUD shows PlayerLevel 1 as 2.
		Assert.Equal("2", GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>().levelLabel.text);
		Stats.PlayerLevel = 19;
		Stats.AddXP(100);
		Host.Frame();
		Assert.Equal(new[] { 19, 100 }, new[] { Stats.PlayerLevel, Stats.PlayerCurrentXP });
		Host.Frame();
		// After a further frame the eight records, B0 to B7, are searched for the one at x 4,
		// whose saved level is expected to be 1.
		DatabaseObject saved = BaseScene.Read("Bases", SystemInfo.deviceUniqueIdentifier);
		Assert.Equal(1, saved.GetInt(Enumerable.Range(0, 8).Select(i => "B" + i).Single(p => saved.GetFloat(p + "X") == 4) + "Level"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheGemPriceFollowsTheTimeLeft()
	{
		LevelObjDatabase half = Saved("Tower", 2, 2, 1.5), last = Saved("Tower", 3, 0, 50 / 3600.0);
		half.upgrading = last.upgrading = true;
		Load(0, Saved("Tower", 1, 1), half, last);
		At<UpgradeStatCollection>(1).Upgrade();
		// A 30-minute upgrade just begun has 30 minutes left and costs 20.
		Assert.Equal(20, At<UpgradeStatCollection>(1).CalculateCost());
		// Index 2 after 1.5 of its 2 hours also has 30 minutes left and the same price, so the
		// price follows the time left, not the total.
		Assert.Equal(20, At<UpgradeStatCollection>(2).CalculateCost());
		// Index 0 after 50 s of its minute has 10 s left, which costs 1.
		Assert.Equal(1, At<UpgradeStatCollection>(3).CalculateCost());
		Assert.Empty(Host.Errors);
	}
}
