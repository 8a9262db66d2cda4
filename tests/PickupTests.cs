// Tests of pickups and status effects: heroes walking into pickups, taps on them, and the effects they give.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PickupTests
{
	/// <summary>
	/// Maps each pickup name to its prefab, then Level overwrites each entry with the scene
	/// instance. The tests read the instances, and Unity's == null shows when one was destroyed.
	/// </summary>
	static Dictionary<string, GameObject> pickups = new Dictionary<string, GameObject>();

	static GameObject Child (GameObject parent, string name)
	{
		GameObject c = new GameObject(name);
		c.transform.parent = parent.transform;
		return c;
	}

	static GameObject Tagged (string name, string tag, bool body = false)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		// Unity raises trigger events only when one of the two colliders has a Rigidbody.
		// Kinematic bodies let these objects set off the pickups' triggers without physics moving
		// them.
		if (body) { go.AddComponent<Rigidbody>().isKinematic = true; go.AddComponent<SphereCollider>(); }
		return go;
	}

	// A pickup prefab "Pickups/<name>": trigger, model, vanish effect (MODifyer/Animator, 0.5 s).
	static void Prefab<T> (string name, int value, Action<T> set) where T : Pickup
	{
		pickups[name] = Host.Prefab("Pickups/" + name, go =>
		{
			go.AddComponent<SphereCollider>().isTrigger = true;
			T p = go.AddComponent<T>();
			p.pickupValue = value;
			p.floatingTextPrefab = Host.Prefab("FloatingText", t => t.AddComponent<HUDText>());
			p.m_model = Child(go, "Model");
			p.m_pickupEffect = Child(go, "Effect");
			// The vanish clip lasts 0.5 s, so tests wait 0.6 s before checking that a pickup is
			// hidden.
			Child(Child(p.m_pickupEffect, "MODifyer"), "Animator").AddComponent<Animation>().AddClip(new AnimationClip("Vanish", 0.5f), "Vanish");
			p.m_pickupEffect.SetActive(false);
			set(p);
		});
	}

	// A status pickup; its effect prefab carries T, 3 s of particles (then 1 s of their lifetime) and
	// 1 s force-field clips. T = Player: no effect prefab (the callback goes to each hero's Player).
	static void Status<T> (string name, int value, string callBack) where T : Component
	{
		Prefab<StatusPickup>(name, value, p =>
		{
			p.callBackMethod = callBack;
			if (typeof(T) == typeof(Player)) return;
			p.statusEffectPrefab = Host.Prefab("Effects/" + name, e =>
			{
				e.AddComponent<ParticleSystem>().duration = 3f;
				Animation a = e.AddComponent<Animation>();
				a.playAutomatically = false;
				foreach (string c in new[] { "Start_L01_01", "Loop_L01_01", "End_L01_02" })
					a.AddClip(new AnimationClip("ANM_ForceField_" + c, 1f, c[0] == 'L' ? WrapMode.Loop : WrapMode.Default), "ANM_ForceField_" + c);
				// AddComponent returns the new T. For Invincibility it is given the force-field
				// animation to play.
				if (e.AddComponent<T>() is Invincibility) e.GetComponent<Invincibility>().anim = a;
			});
		});
	}

	// The level: Combat Manager, Hero0 (Player) at x = 0, Hero1 and Hero2 (Companions) at x = 50
	// and -50, cameras, the Store HUD, the move cursor, EasyTouch, and the pickups 10 apart along z.
	// The persistent MissionController and TutorialManager come from GameManager's prefabs.
	static void Level (string scene)
	{
		Host.Prefab("MissionController", p => p.AddComponent<MissionController>());
		Host.Prefab("Tutorial/TutorialManager", p =>
		{
			p.tag = "Tutorial";
			// The tutorial's single step waits for a gem pickup; the gem test sees it move on to
			// None.
			p.AddComponent<TutorialManager>().steps.Add(new TutorialStep { m_Action = TutorialStep.TutorialAction.PickUpGem });
		});
		Prefab<ResourcePickup>("Gold", 5, p => p.pickupType = ResourcePickup.Pickups.Gold);
		Prefab<ResourcePickup>("Antimatter", 7, p => p.pickupType = ResourcePickup.Pickups.Antimatter);
		Prefab<ResourcePickup>("Gem", 1, p =>
		{
			p.pickupType = ResourcePickup.Pickups.TimeGem;
			// The gem is saved by this id, so after a restart the level removes it.
			p.id = "Gem 1-1 A";
			p.textTarget = Child(p.gameObject, "TextTarget");
			p.textPopup = Child(p.gameObject, "TextPopup");
			p.textPopup.AddComponent<UIFollowTarget>();
		});
		Status<Player>("Pickup_Health Pack", 25, "SetHealAmount");
		Status<Player>("Speed", 1, "SetSpeedBoost");
		Status<Magnet>("Magnet", 1, "SetMagnet");
		Status<Invincibility>("Invincibility", 1, "SetInvincible");
		Status<Shield>("Shield", 0, "SetDamageModifier");
		Host.Scene(scene, () =>
		{
			new GameObject("Combat Manager").AddComponent<CombatManager>();
			new GameObject("EasyTouch").AddComponent<EasyTouch>();
			Tagged("Main Camera", "MainCamera").AddComponent<Camera>();
			Tagged("HUD Camera", "HUDCamera").AddComponent<Camera>();
			Tagged("Move Cursor", "MoveCursor");
			MPHUDManager hud = Tagged("HUD", "Store").AddComponent<MPHUDManager>();
			hud.goldLabel = hud.gameObject.AddComponent<UILabel>();
			hud.darkMatterLabel = hud.gameObject.AddComponent<UILabel>();
			for (int i = 0; i < 3; i++)
			{
				GameObject hero = Tagged("Hero" + i, i == 0 ? "Player" : "Companions", true);
				// x = 50 * ((i + 1) % 3 - 1): i = 0 gives 0, i = 1 gives 50, i = 2 gives -50.
				hero.transform.position = new Vector3(50f * ((i + 1) % 3 - 1), 0f, 0f);
				hero.AddComponent<Player>();
				hero.AddComponent<AstarAI>();
				Child(hero, "Turbo").AddComponent<SpeedBoost>().m_bInit = true;
			}
			int z = 0;
			// Walks a copy of the keys so the loop can overwrite entries without touching the
			// collection it iterates.
			foreach (string name in new List<string>(pickups.Keys))
				pickups[name] = (GameObject)UnityEngine.Object.Instantiate(pickups[name], new Vector3(0f, 0f, z += 10), Quaternion.identity);
		});
		Host.Load(scene);
		Host.Run(0.2f);
	}

	static GameObject Hero (int i) { return GameObject.Find("Hero" + i); }

	// Something walks into the pickup; the engine raises the trigger on the next physics step.
	static void Walk (GameObject who, string pickup)
	{
		// Teleports onto the pickup; the trigger fires on the following frame.
		who.transform.position = pickups[pickup].transform.position;
		Host.Frame();
	}

	[Fact]
	public void AHeroWalkingIntoGoldBanksIt ()
	{
		TestKit.Fresh();
		Level("Level 1-3");
		Walk(Hero(0), "Gold");
		Assert.Equal(5, ItemManager.Instance.GetGold());
		Assert.Equal("5", GameObject.Find("HUD").GetComponent<UILabel>().text);
		// Gold 5 is banked, the HUD label reads "5", and "+5" floats over the HUD camera.
		Assert.Equal("+5", GameObject.Find("HUD Camera").GetComponentInChildren<HUDText>().entries[0].text);
		Host.Run(0.6f);
		Assert.False(pickups["Gold"].activeSelf);
		// CheckPickups reactivates the gold that was hidden after its pickup.
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().CheckPickups();
		Assert.True(pickups["Gold"].activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ResourcesCountForHeroesAndDriversAndStatusOnlyForHeroes ()
	{
		TestKit.Fresh();
		Level("Level 1-3");
		GameObject crate = Tagged("Crate", "Untagged", true), driver = Tagged("Driver", "Vehicle_Control", true);
		// The untagged crate collects nothing. The Vehicle_Control driver does not set off the
		// health pack, whose collider stays enabled.
		Walk(crate, "Antimatter");
		Walk(crate, "Pickup_Health Pack");
		Walk(driver, "Pickup_Health Pack");
		Assert.Equal(0, ItemManager.Instance.GetDarkMatter());
		Assert.True(pickups["Pickup_Health Pack"].GetComponent<Collider>().enabled);
		Walk(driver, "Antimatter");
		Assert.Equal(7, ItemManager.Instance.GetDarkMatter());
		// The second UILabel on the HUD is darkMatterLabel, added after goldLabel.
		Assert.Equal("7", GameObject.Find("HUD").GetComponents<UILabel>()[1].text);

		foreach (int i in new[] { 0, 1, 2 }) Hero(i).GetComponent<Player>().health = 20f;
		Walk(Hero(0), "Pickup_Health Pack");
		// All three heroes end at 100 health, though only Hero0 touched the pack.
		foreach (int i in new[] { 0, 1, 2 }) Assert.Equal(100f, Hero(i).GetComponent<Player>().health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ATimeGemIsSavedByItsIdTurnsTheTutorialPageAndIsGoneNextTime ()
	{
		TestKit.Fresh();
		Level("Level 1-1");
		Walk(Hero(0), "Gem");
		Assert.Equal(1, PlayerPrefs.GetInt("TimeGems"));
		Assert.Equal(TutorialStep.TutorialAction.None, GameObject.FindGameObjectWithTag("Tutorial").GetComponent<TutorialManager>().GetCurrentStep().m_Action);
		Host.Run(0.6f);
		// Unity's == is true for a destroyed object, so the gem was destroyed, not just hidden.
		Assert.True(pickups["Gem"] == null);

		TestKit.Restart();
		Level("Level 1-1");
		// The new instance of the gem is gone at load because its id was saved; gold, which has no
		// id, stays.
		Assert.True(pickups["Gem"] == null);
		Assert.True(pickups["Gold"] != null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EachEffectEndsWithItsParticlesOrAnimation ()
	{
		TestKit.Fresh();
		Level("Level 1-3");
		Player p1 = Hero(1).GetComponent<Player>();
		Walk(Hero(0), "Shield");
		Walk(Hero(0), "Magnet");
		GameObject dust = pickups["Antimatter"];
		// Hero2 is at (-50, 0, 0), so the dust starts at z 8. In 0.1 s the magnet pulls it to 7.2.
		dust.transform.position = Hero(2).transform.position + new Vector3(0f, 0f, 8f);
		Host.Run(0.1f);
		Assert.Equal(7.2f, dust.transform.position.z, 2);
		p1.TakeDamage(10f);
		// The Shield's 10 damage leaves Hero1 at 100.
		Assert.Equal(100f, p1.health);
		Walk(Hero(0), "Invincibility");
		// 4.6 s covers the 3 s of particles plus their 1 s lifetime, so the magnet and shield
		// effects are gone. The dust then stays at z 8.
		Host.Run(4.6f);
		Assert.Null(Hero(2).transform.Find("Magnet(Clone)"));
		Assert.Null(Hero(1).transform.Find("Shield(Clone)"));
		dust.transform.position = Hero(2).transform.position + new Vector3(0f, 0f, 8f);
		Host.Run(0.1f);
		Assert.Equal(8f, dust.transform.position.z, 2);
		p1.TakeDamage(10f);
		// Invincibility still blocks the damage.
		Assert.Equal(100f, p1.health);
		Host.Run(28f);
		Assert.Null(Hero(1).transform.Find("Invincibility(Clone)"));
		p1.TakeDamage(10f);
		// After 28 s more, invincibility has ended and the same hit takes 100 to 90.
		Assert.Equal(90f, p1.health);

		Walk(Hero(0), "Speed");
		Hero(1).GetComponent<AstarAI>().DetermineTargetFormation(new Vector3(50f, 0f, -100f));
		Host.Run(1f);
		// Hero1 heads for z -100; it reaches z -10 after 1 s and -53.5 after 5.4 s.
		Assert.Equal(-10f, Hero(1).transform.position.z, 2);
		Host.Run(4.4f);
		Assert.Equal(-53.5f, Hero(1).transform.position.z, 1);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AHiddenPickupComesBackWholeWhenReused ()
	{
		TestKit.Fresh();
		Level("Level 1-1");
		Pickup gold = pickups["Gold"].GetComponent<Pickup>();
		// The gold has no model here, and a Points child is added to check that children come back
		// too.
		gold.m_model = null;
		GameObject points = Child(gold.gameObject, "Points");
		Walk(Hero(0), "Gold");
		Host.Run(0.6f);
		Assert.False(points.activeSelf);
		// In the tutorial level the next currency pickup puts the collected gold back.
		Walk(Hero(0), "Antimatter");
		Assert.True(pickups["Gold"].activeSelf);
		Assert.True(points.activeSelf);

		Pickup speed = pickups["Speed"].GetComponent<Pickup>();
		MeshRenderer mesh = speed.m_model.AddComponent<MeshRenderer>();
		// HideThis hides the pickup. ActivateResource brings back the model and re-enables its
		// renderer.
		speed.HideThis();
		Host.Run(0.6f);
		Assert.False(speed.gameObject.activeSelf);
		speed.ActivateResource();
		Assert.True(speed.m_model.activeSelf);
		Assert.True(mesh.enabled);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void APickupThatShowsUpWhileTheSquadIsDownSteersTheHeroUpAgain ()
	{
		TestKit.Fresh();
		Level("Level 1-3");
		// With the whole squad at 0 health, a gold copy is made at z 30 while nobody can move.
		foreach (int i in new[] { 0, 1, 2 }) Hero(i).GetComponent<Player>().health = 0f;
		GameObject gold = (GameObject)UnityEngine.Object.Instantiate(pickups["Gold"], new Vector3(0f, 0f, 30f), Quaternion.identity);
		Host.Run(0.2f);
		Hero(0).GetComponent<Player>().health = 100f;
		Host.Frame();
		// Once Hero0 is revived, a one-finger tap on the gold aimed at (0, 0, 10) sends it there
		// within 11 s.
		Host.Touch(gold, new Vector3(0f, 0f, 10f), 1);
		Host.Run(11f);
		Assert.Equal(new Vector3(0f, 0f, 10f), Hero(0).transform.position);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AOneFingerTapMovesTheSquadAndTwoFingersMoveNobody ()
	{
		TestKit.Fresh();
		Level("Level 1-3");
		Host.Touch(pickups["Gold"], new Vector3(0f, 0f, 10f), 2);
		// A two-finger tap moves no one. The one-finger tap aims at the origin, where Hero0
		// already stands, and Hero1 stays at x 50.
		Host.Touch(pickups["Gold"], Vector3.zero, 1);
		Host.Run(0.5f);
		Assert.Equal(Vector3.zero, Hero(0).transform.position);
		Assert.Equal(new Vector3(50f, 0f, 0f), Hero(1).transform.position);

		Host.Touch(pickups["Gold"], new Vector3(0f, 0f, 10f), 1);
		Transform cursor = GameObject.Find("Move Cursor").transform;
		// The cursor sits 0.1 above the tapped point at half scale and shrinks to zero within a
		// second.
		Assert.Equal(new Vector3(0f, 0.1f, 10f), cursor.position);
		Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), cursor.localScale);
		Host.Run(1f);
		Assert.Equal(Vector3.zero, cursor.localScale);
		Host.Run(11f);
		Assert.Equal(new Vector3(0f, 0f, 10f), Hero(0).transform.position);
		// Hero0 ends on the target; Hero1 stops 2 units away from it.
		Assert.Equal(2f, Vector3.Distance(Hero(1).transform.position, new Vector3(0f, 0f, 10f)), 2);
		// 5 is the value of one Gold pickup, banked during the move.
		Assert.Equal(5, ItemManager.Instance.GetGold());
		Assert.Empty(Host.Errors);
	}
}
