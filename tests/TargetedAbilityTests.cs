// Tests of the targeted abilities (WreckingBall, Kite, HeatSeekingMissile and its missiles), released on a point through their HUD handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TargetedAbilityTests
{
	static readonly Vector3 Point = new Vector3(0f, 0f, 20f), Empty = new Vector3(-40f, 0f, -40f);

	static GameObject Child(GameObject parent, string name)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g;
	}

	static GameObject Box(string name, int layer, Vector3 at, Vector3 size)
	{
		GameObject g = new GameObject(name);
		g.layer = layer;
		g.transform.position = at;
		g.AddComponent<BoxCollider>().size = size;
		return g;
	}

	static Animation Anim(GameObject g, params string[] clips)
	{
		Animation a = g.AddComponent<Animation>();
		foreach(string c in clips)
			a.AddClip(new AnimationClip(c, 2f), c);
		return a;
	}

	static T Foe<T>(string name, Vector3 at) where T : EnemyController
	{
		GameObject root = new GameObject(name);
		root.transform.position = at;
		GameObject body = Box(name + "Body", 15, at + Vector3.up, new Vector3(1f, 2f, 1f));
		body.transform.parent = root.transform;
		body.AddComponent<EnemyInput>().rootObject = root;
		return root.AddComponent<T>();
	}

	static float Hp(string name)
	{
		GameObject g = GameObject.Find(name);
		return g == null ? 0f : g.GetComponent<EnemyController>().health;
	}

	// A level with a hero, the camera, the HUD containers, the ground (layer 8), a boss, an Enemy,
	// an EnemyMonkey, a vehicle and a tower around Point, and an enemy far off; the MissionController
	// spawns the ability and its HUD handler from their prefabs.
	static void Level(string name, float damage, float radius, float length, Action<GameObject> build)
	{
		TestKit.Fresh();
		Host.Prefab("Abilities/" + name + "_Test", build);
		Host.Prefab("Abilities/Ability_0", h =>
		{
			h.AddComponent<UIDragObject>();
			AbilityHandler a = h.AddComponent<AbilityHandler>();
			a.abilityIcon = Child(h, "Icon").AddComponent<UISprite>();
			a.background = Child(h, "Background").AddComponent<UISprite>();
		});
		Host.Scene("Level", () =>
		{
			new GameObject("Combat Manager").AddComponent<CombatManager>();
			new GameObject("Hero").tag = "Player";
			new GameObject("Main Camera", typeof(Camera), typeof(CameraFollow)).tag = "MainCamera";
			new GameObject("AbilityContainer");
			Child(new GameObject("AbilityHandlerContainer"), "Crosshairs");
			Box("Ground", 8, new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 400f));
			Foe<Enemy>("Boss", Point + Vector3.forward * 2f).isBoss = true;
			Foe<Enemy>("Enemy", Point + Vector3.right * 2f);
			Foe<EnemyMonkey>("Monkey", Point + Vector3.left * 2f);
			Box("Vehicle", 15, Point + Vector3.back * 2f, Vector3.one * 2f).AddComponent<VehicleEnemy>();
			Box("Tower", 22, Point + new Vector3(3f, 0f, 3f), new Vector3(2f, 4f, 2f)).AddComponent<TowerObject>();
			Foe<Enemy>("Far", Point + Vector3.forward * 40f);
		});
		Host.Load("Level");
		MissionController mission = new GameObject("MissionController").AddComponent<MissionController>();
		mission.abilities.Add(new AbilityItem { prefabName = name + "_Test", damage = damage, radius = radius, length = length });
		mission.SpawnAbilities();
		Host.Run(0.1f);
	}

	// The player lets go of the handler with its crosshair dragged onto the point.
	static void Release(Vector3 point)
	{
		GameObject.Find("Crosshairs").transform.position = point;
		GameObject.Find("Ability_0").SendMessage("OnPress", false);
	}

	[Fact]
	public void WreckingBallReleasedOnAPointWrecksWhatIsAroundIt()
	{
		Level("WreckingBall", 50f, 15f, 0f, g =>
		{
			WreckingBall w = g.AddComponent<WreckingBall>();
			w.wreckFx = Anim(Child(g, "Fx"), "ANM_Wreck");
			w.audioEffect = g.AddComponent<AudioSource>();
		});
		Release(Point);
		Host.Run(0.9f);
		Assert.Equal(100f, Hp("Enemy"));
		Host.Run(0.2f);
		Assert.Equal(new[] { 75f, 30f, 30f, 30f, 100f }, new[] { Hp("Boss"), Hp("Enemy"), Hp("Monkey"), Hp("Vehicle"), Hp("Far") });
		Assert.False(GameObject.Find("Tower").GetComponent<TowerObject>().isDestroyed);

		// When its animation ends the ball is back in its container, and it never started a cooldown.
		Host.Run(1f);
		WreckingBall ball = GameObject.Find("WreckingBall").GetComponent<WreckingBall>();
		Assert.False(ball.isActive);
		Assert.Equal(Vector3.zero, ball.transform.position);
		Release(Point);
		Host.Run(1.1f);
		Assert.Equal(new[] { 50f, 0f, 0f, 0f }, new[] { Hp("Boss"), Hp("Enemy"), Hp("Monkey"), Hp("Vehicle") });
		Assert.True(GameObject.Find("Tower").GetComponent<TowerObject>().isDestroyed);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void KiteStrikesAtMostLengthFoesAboutASecondIntoItsStrikeThenResets()
	{
		Level("Kite", 30f, 8f, 2f, g =>
		{
			Kite k = g.AddComponent<Kite>();
			k.lightningStart = Anim(Child(g, "Model"), "ANM_KiteStart_S01", "ANM_KiteAttack_S01");
			k.m_LightningStrike = Child(g, "Strike").AddComponent<AudioSource>();
			k.audioEffect = g.AddComponent<AudioSource>();
		});
		Kite kite = GameObject.Find("Kite").GetComponent<Kite>();
		Release(Empty);
		Host.Run(3f);
		Assert.False(kite.isActive);

		Release(Point);
		Host.Run(1.3f);
		float[] hp = { Hp("Boss"), Hp("Enemy"), Hp("Monkey"), Hp("Vehicle") };
		Assert.All(hp, h => Assert.Equal(100f, h));
		Host.Run(0.3f);
		hp = new[] { Hp("Boss"), Hp("Enemy"), Hp("Monkey"), Hp("Vehicle") };
		Assert.Equal(2, hp.Count(h => h == 70f));
		Assert.Equal(2, hp.Count(h => h == 100f));
		Host.Run(1f);
		Assert.False(kite.isActive);
		Assert.False(kite.lightningStart.gameObject.activeSelf);
		Assert.Equal(100f, Hp("Far"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MissilesPickTheirTargetsAroundThePointAndAreParkedTwoSecondsAfterAllExplosions()
	{
		Level("HeatSeekingMissile", 0f, 0f, 0f, g =>
		{
			HeatSeekingMissile m = g.AddComponent<HeatSeekingMissile>();
			Child(g, "NoTarget");
			m.missileCount = 6;
			m._impactSound = g.AddComponent<AudioSource>();
			m.missiles = new List<GameObject>();
			m.explosions = new List<GameObject>();
			for(int i = 0; i < 6; i++)
			{
				GameObject missile = Child(g, "Missile" + i);
				missile.AddComponent<Missile>();
				Anim(Child(missile, "Model"), "ANM_HSMissilePRJ_Start_S01", "ANM_HSMissilePRJ_End_S01");
				GameObject contact = Child(missile, "Contact");
				contact.AddComponent<SphereCollider>().isTrigger = true;
				contact.AddComponent<Rigidbody>().isKinematic = true;
				contact.AddComponent<MissileContact>();
				m.missiles.Add(missile);
				GameObject explosion = Child(g, "Explosion" + i);
				Anim(Child(explosion, "Model"), "ANM_HSMissileHIT_S01");
				m.explosions.Add(explosion);
			}
		});
		HeatSeekingMissile hsm = GameObject.Find("HeatSeekingMissile").GetComponent<HeatSeekingMissile>();
		Release(Point);
		// Layers 15 and 22 within 25 units (not the ground, not the far enemy); the sixth missile
		// has no target of its own and takes the first.
		Assert.Equal(new[] { "BossBody", "EnemyBody", "MonkeyBody", "Vehicle", "Tower", "BossBody" },
			hsm.missiles.Select(x => x.GetComponent<Missile>().target.name));

		for(int i = 0; i < 100 && !hsm.explosions.All(x => x.activeSelf); i++)
			Host.Frame();
		Assert.Equal(new[] { 40f, 0f, 0f, 30f, 100f }, new[] { Hp("Boss"), Hp("Enemy"), Hp("Monkey"), Hp("Vehicle"), Hp("Far") }.Select(h => (float)Math.Round(h)));
		Host.Run(1.9f);
		Assert.All(hsm.explosions, x => Assert.True(x.activeSelf));
		Host.Run(0.2f);
		Assert.All(hsm.missiles.Concat(hsm.explosions), x =>
		{
			Assert.False(x.activeSelf);
			Assert.Equal(new Vector3(999f, 999f, 999f), x.transform.position);
		});

		// Nothing near the point: one missile flies at the marker put there, and hurts nobody.
		Release(Empty);
		Assert.Equal(new[] { true, false, false, false, false, false }, hsm.missiles.Select(x => x.activeSelf));
		Host.Run(1.5f);
		Assert.Equal(Empty, hsm.explosions[0].transform.position);
		Host.Run(2f);
		Assert.Equal(new Vector3(999f, 999f, 999f), hsm.explosions[0].transform.position);
		Assert.Equal(new[] { 40f, 30f }, new[] { Hp("Boss"), Hp("Vehicle") }.Select(h => (float)Math.Round(h)));

		// Cast again before the last cast is parked: this volley still lands.
		Release(Empty);
		Host.Run(2.6f);
		Release(Point);
		Host.Run(1.5f);
		Assert.Equal(new[] { 0f, 0f }, new[] { Hp("Boss"), Hp("Vehicle") });

		// The ability goes away while a cast is under way: the foe it aimed at stays.
		Release(Point + Vector3.forward * 40f);
		UnityEngine.Object.Destroy(hsm.gameObject);
		Host.Run(0.1f);
		Assert.NotNull(GameObject.Find("FarBody"));
		Assert.Empty(Host.Errors);
	}
}
