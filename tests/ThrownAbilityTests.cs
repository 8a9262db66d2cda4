// Tests of the thrown abilities: a grenade released from its HUD handler, or thrown by an enemy, explodes and hurts what is in range.
using System;
using UnityEngine;
using Xunit;

public class ThrownAbilityTests
{
	/// <summary>
	/// Target point for most releases: 10 units ahead of the hero along z, on the ground's top face
	/// at y 0.
	/// </summary>
	static readonly Vector3 Point = new Vector3(0f, 0f, 10f);

	/// <summary>
	/// Creates a named object under the parent at zero local offset; the helpers use it for meshes,
	/// a hand, and the MODifyer/Animator path that the explosion prefabs are given.
	/// </summary>
	static GameObject Child (GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	// Grenade: trigger and body on layer 19, a mesh with a solid collider, a 1 s explosion.
	static Grenade Grenade (GameObject g, bool impact)
	{
		// Layers in use: ground 8, enemy bodies 15, hero 16, abilities 19.
		g.layer = 19;
		Grenade grenade = g.AddComponent<Grenade>();
		grenade.rBody = g.AddComponent<Rigidbody>();
		g.AddComponent<SphereCollider>().isTrigger = true;
		g.AddComponent<TrailRenderer>();
		grenade.audioEffect = g.AddComponent<AudioSource>();
		grenade.grenadeMesh = Child(g, "Mesh");
		grenade.grenadeMesh.AddComponent<SphereCollider>();
		// Host.Prefab registers a builder under "FX/GrenadeExpl"; the builder puts a one-second
		// "Boom" clip on the MODifyer/Animator child.
		grenade.explosion = Host.Prefab("FX/GrenadeExpl", p => Child(Child(p, "MODifyer"), "Animator").AddComponent<Animation>().AddClip(new AnimationClip("Boom", 1f), "Boom"));
		// Spawn passes false only for prefab names containing "Fuse", so "Grenade_Fuse" does not
		// burst on contact and "Grenade_Impact" does.
		grenade.explodeOnImpact = impact;
		return grenade;
	}

	// Gravitizer, Minimizer, Rocket or TimeBomb, built like the grenade; the explosion's Animator
	// holds the clips each of them plays, 1 s each.
	static void Bomb (GameObject g, string kind)
	{
		g.layer = 19;
		g.AddComponent<SphereCollider>().isTrigger = true;
		// Adds the component by its type name, for example "Rocket". The cast to Ability lets the
		// shared audio field be set before the switch below fills in the fields of each kind.
		Ability a = (Ability)g.AddComponent(kind);
		a.audioEffect = g.AddComponent<AudioSource>();
		Rigidbody body = g.AddComponent<Rigidbody>();
		GameObject mesh = Child(g, "Mesh"), fx = Host.Prefab("FX/BombExpl", p =>
		{
			Animation anim = Child(Child(p, "MODifyer"), "Animator").AddComponent<Animation>();
			// Every bomb's explosion gets all five clips, whatever its kind.
			foreach(string clip in new[] { "ANM_GravitizerHIT_Start_L01_01", "ANM_GravitizerHIT_Loop_L01_01", "ANM_GravitizerHIT_End_L01_01", "ANM_MinimizerIMP_L01_03", "ANM_TimeBombExplosion01" })
				anim.AddClip(new AnimationClip(clip, 1f), clip);
		});
		// Switches on the runtime type. A kind other than these four is left without mesh,
		// explosion or body.
		switch(a)
		{
			// For the Gravitizer, one extra AudioSource serves as both the hit loop and the fire
			// sound.
			case Gravitizer x: x.gravitizerMesh = mesh; x.explosion = fx; x.rBody = body; x.m_HitLoop = x.m_FireAudio = g.AddComponent<AudioSource>(); break;
			case Minimizer x: x.minimizerMesh = mesh; x.explosion = fx; x.rBody = body; break;
			// For the Rocket, the ability's own audioEffect doubles as the fire sound, and its
			// Animation sits on the mesh.
			case Rocket x: x.RocketMesh = mesh; x.explosion = fx; x.rBody = body; x.RocketAnim = mesh.AddComponent<Animation>(); x.RocketFire = a.audioEffect; break;
			case TimeBomb x: x.bombMesh = mesh; x.explosion = fx; x.rBody = body; break;
		}
	}

	// Ground (layer 8, top at y 0), the hero at the origin with its hit collider, the camera, the
	// HUD containers and the Mission Controller; build adds the rest.
	static void Level (Action build)
	{
		// Handler later looks up handlers by the names Ability_0, Ability_1 and so on. The handler
		// needs an icon and a background sprite as children.
		Host.Prefab("Abilities/Ability_0", h =>
		{
			AbilityHandler handler = h.AddComponent<AbilityHandler>();
			h.AddComponent<UIDragObject>();
			handler.abilityIcon = Child(h, "Icon").AddComponent<UISprite>();
			handler.background = Child(h, "Background").AddComponent<UISprite>();
		});
		// Registers the builder for the level; Host.Load at the end of Level loads it.
		Host.Scene("Level 2-1", () =>
		{
			new GameObject("Combat Manager").AddComponent<CombatManager>();
			BoxCollider ground = new GameObject("Ground").AddComponent<BoxCollider>();
			ground.gameObject.layer = 8;
			// A centre at -0.5 with a height of 1 puts the top face at y 0. The 200 by 200 extent
			// covers every enemy placed in these tests, up to z 40.
			ground.center = new Vector3(0f, -0.5f, 0f);
			ground.size = new Vector3(200f, 1f, 200f);
			GameObject hero = new GameObject("Hero", typeof(Player), typeof(SphereCollider));
			hero.tag = "Player";
			hero.layer = 16;
			hero.AddComponent<TriggerHelper>().toAttach = hero;
			new GameObject("Main Camera", typeof(Camera), typeof(CameraFollow)).tag = "MainCamera";
			// Idle abilities sit under this container, 100 units above the ground. The first test
			// expects the grenade back under it after its explosion.
			new GameObject("AbilityContainer").transform.position = new Vector3(0f, 100f, 0f);
			Child(new GameObject("AbilityHandlerContainer"), "Crosshairs");
			new GameObject("MissionController").AddComponent<MissionController>();
			build();
		});
		Host.Load("Level 2-1");
	}

	static void Hostile<T> (string name, float x, float z) where T : EnemyController
	{
		GameObject root = new GameObject(name);
		root.transform.position = new Vector3(x, 0f, z);
		// isBoss is true only for an enemy named "Boss". The falloff test expects the boss to take
		// a 0.15 share of the damage.
		root.AddComponent<T>().isBoss = name == "Boss";
		// A VehicleEnemy carries its collider on the root. Other enemies get a child "Body" whose
		// EnemyInput points back to the root.
		GameObject body = typeof(T) == typeof(VehicleEnemy) ? root : Child(root, "Body");
		if(body != root)
			body.AddComponent<EnemyInput>().rootObject = root;
		body.layer = 15;
		body.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
	}

	// The Mission Controller spawns the abilities (a catalogue ID, or "prefab:length") and handlers.
	static Grenade Spawn (params string[] prefabs)
	{
		MissionController mission = GameObject.Find("MissionController").GetComponent<MissionController>();
		foreach(string prefab in prefabs)
		{
			// "Grenade_Impact:3" splits into the prefab name and a length of 3, giving an item
			// with damage 150 and radius 8. A single part such as "Cannonball" is looked up in the
			// catalogue instead.
			string[] p = prefab.Split(':');
			AbilityItem item = p.Length == 1 ? ItemManager.Instance.GetAbilityByID(p[0])
				: new AbilityItem { prefabName = p[0], damage = 150f, radius = 8f, length = float.Parse(p[1]) };
			Host.Prefab("Abilities/" + item.prefabName, g => Grenade(g, !item.prefabName.Contains("Fuse")));
			mission.abilities.Add(item);
		}
		mission.SpawnAbilities();
		// One frame runs after spawning before the grenade in slot 0 is read.
		Host.Frame();
		return Handler(0).ability.GetComponent<Grenade>();
	}

	static AbilityHandler Handler (int slot)
	{
		return GameObject.Find("Ability_" + slot).GetComponent<AbilityHandler>();
	}

	// The player drags the crosshair to the point and lets go: NGUI sends OnPress(false).
	static void Release (int slot, Vector3 point)
	{
		Handler(slot).crosshair.transform.position = point;
		// The crosshair is moved first, so the release aims at the new point.
		Handler(slot).SendMessage("OnPress", false);
	}

	// The engine stand-in has no contact solver: here the ground stops the grenades' solid
	// colliders (radius 0.5), as the engine would.
	static void RunOnGround (float seconds, params Grenade[] grenades)
	{
		// Seconds become a frame count. At a frame time of 0.02 s, 1.6 s gives 80 frames.
		for(int i = 0; i < Mathf.RoundToInt(seconds / Host.FrameTime); i++)
		{
			Host.Frame();
			foreach(Grenade g in grenades)
				if(g.transform.position.y < 0.5f && g.rBody.velocity.y < 0f)
				{
					g.transform.position += Vector3.up * (0.5f - g.transform.position.y);
					g.rBody.velocity = Vector3.zero;
				}
		}
	}

	static float Health (string name)
	{
		GameObject go = GameObject.Find(name);
		// A Player component decides which health is read; any other object must carry an
		// EnemyController.
		return go.GetComponent<Player>() ? go.GetComponent<Player>().health : go.GetComponent<EnemyController>().health;
	}

	static GameObject[] Clones ()
	{
		// Clones are told apart from the original by the name "Grenade(Clone)".
		return Array.FindAll(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "Grenade(Clone)");
	}

	[Fact]
	public void CannonballReleasedFromItsHandlerHurtsTheEnemiesInItsRadius ()
	{
		TestKit.Fresh();
		Level(() => { Hostile<Enemy>("Near", 1f, 8f); Hostile<Enemy>("Far", 0f, 25f); });
		Grenade grenade = Spawn("Cannonball");

		Release(0, Point);
		// A release puts the grenade 3 units above the hero, with the velocity that
		// GrenadeVelocity gives for the target.
		Assert.Equal(new Vector3(0f, 3f, 0f), grenade.transform.position);
		Assert.Equal(grenade.GrenadeVelocity(Point), grenade.rBody.velocity);
		Host.Run(0.5f);
		Vector3 inFlight = grenade.transform.position;
		// A second release while the grenade is in flight must not move it.
		Release(0, new Vector3(0f, 0f, 20f));
		Assert.Equal(inFlight, grenade.transform.position);
		Host.Run(1.5f);

		// Near stands about 2.2 units from Point, so it is hurt but survives. Far stands 15 units
		// away, outside the radius of 8.
		Assert.InRange(Health("Near"), 1f, 99f);
		Assert.Equal(100f, Health("Far"));
		Assert.False(grenade.IsReady());
		Assert.Equal("AbilityContainer", grenade.transform.parent.name);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GrenadeDamageFallsOffWithDistanceAndTakesSharesOfBossesAndVehicles ()
	{
		TestKit.Fresh();
		Level(() =>
		{
			Hostile<Enemy>("Close", 0f, 8f);
			Hostile<Enemy>("Edge", 5f, 8f);
			Hostile<Enemy>("Out", 0f, 17f);
			Hostile<Enemy>("Boss", -3f, 7f);
			Hostile<VehicleEnemy>("Car", 3f, 5f);
			Hostile<Enemy>("Rim", 8.3f, 7f);
		});
		Grenade grenade = Spawn("Grenade_Impact:1");
		Release(0, Point);
		Host.Run(2f);

		Vector3 blast = grenade.transform.position;
		// Expected health is 100 minus 100 times the share times the falloff. An enemy 2 units
		// from the blast with a 0.7 share keeps 100 - 70 * 0.75 = 47.5. The car ends at 60
		// whatever its distance.
		Func<string, float, float> left = (name, share) => 100f - 100f * share * (1f - Vector3.Distance(blast, GameObject.Find(name).transform.position) / 8f);
		Assert.Equal(left("Close", 0.7f), Health("Close"), 3);
		Assert.Equal(left("Edge", 0.7f), Health("Edge"), 3);
		Assert.Equal(left("Boss", 0.15f), Health("Boss"), 3);
		Assert.Equal(60f, Health("Car"), 3);
		Assert.Equal(100f, Health("Out"));
		// Its body is in the blast but its root beyond the radius: no damage, and no healing.
		Assert.Equal(100f, Health("Rim"));
		Assert.Equal(100f, Health("Hero"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ImpactGrenadeBurstsOnTheGroundWhileAFuseGrenadeWaitsThreeSecondsAndHurtsHeroes ()
	{
		TestKit.Fresh();
		Level(() => { });
		// Two slots are spawned: an impact grenade in slot 0 and a fuse grenade in slot 1.
		Grenade impact = Spawn("Grenade_Impact:1", "Grenade_Fuse:1"), fuse = Handler(1).ability.GetComponent<Grenade>();
		Release(0, Point);
		Release(1, Point);

		RunOnGround(1.6f, impact, fuse);
		Assert.False(impact.isActive);
		Assert.True(fuse.isActive);
		Assert.Equal(100f, Health("Hero"));
		// The fuse must still be active 2.9 s after release and gone by 3.1 s.
		RunOnGround(1.3f, impact, fuse);
		Assert.True(fuse.isActive);
		RunOnGround(0.2f, impact, fuse);
		Assert.False(fuse.isActive);
		// The hero takes the full damage of 150 with linear falloff and no share.
		Assert.Equal(100f - 150f * (1f - fuse.transform.position.magnitude / 8f), Health("Hero"), 3);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GrenadeOfLengthThreeThrowsTwoClonesThatSpreadAndDestroyThemselves ()
	{
		TestKit.Fresh();
		Level(() => { });
		Grenade grenade = Spawn("Grenade_Impact:3");
		Release(0, Point);

		// Length 3 throws two clones besides the original. Each clone aims off Point but within
		// the radius.
		Assert.Equal(2, Clones().Length);
		foreach(GameObject clone in Clones())
			Assert.InRange(Vector3.Distance(clone.GetComponent<Grenade>().abilityTarget, Point), 0.001f, 8f);
		Host.Run(4f);
		Assert.Empty(Clones());
		Assert.True(grenade != null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EnemyGrenadeRidesTheHandThenHurtsOnlyHeroesWithoutCooldown ()
	{
		TestKit.Fresh();
		Level(() =>
		{
			Hostile<Enemy>("Thrower", 0f, 12f);
			Child(GameObject.Find("Thrower"), "Hand").transform.localPosition = new Vector3(0f, 2f, 0f);
			Hostile<Enemy>("Mate", 0f, 5f);
			// This grenade is built directly in the scene rather than spawned by the Mission
			// Controller.
			Grenade(new GameObject("EnemyGrenade"), false).radius = 8f;
		});
		Host.Frame();
		Grenade grenade = GameObject.Find("EnemyGrenade").GetComponent<Grenade>();
		GameObject hand = GameObject.Find("Thrower/Hand");

		// The thrower's damage, 40, replaces the item damage.
		grenade.SetasEnemy(GameObject.Find("Thrower"), 40f);
		grenade.EnemyActivate(GameObject.Find("Hero"), hand);
		Host.Run(0.7f);
		// 0.7 s after activation the grenade still rides the hand.
		Assert.Equal(hand.transform, grenade.transform.parent);
		RunOnGround(4f, grenade);
		Assert.Null(grenade.transform.parent);
		Assert.True(grenade.isActive);
		RunOnGround(0.2f, grenade);

		Assert.False(grenade.isActive);
		Assert.Equal(100f - 40f * (1f - grenade.transform.position.magnitude / 8f), Health("Hero"), 3);
		// The grenade hurts the hero but not the Mate, an enemy standing within its radius.
		Assert.Equal(100f, Health("Mate"));
		// Unlike the player's grenade, it is ready again right after exploding, with no cooldown.
		Assert.True(grenade.IsReady());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GravitizerMinimizerRocketAndTimeBombGoOffOnceAThrowAndNeverIdle ()
	{
		// Each kind gets a fresh world, so no state carries from one kind to the next.
		foreach(string kind in new[] { "Gravitizer", "Minimizer", "Rocket", "TimeBomb" })
		{
			TestKit.Fresh();
			Level(() => Hostile<Enemy>("Walker", 0f, 40f));
			Host.Prefab("Abilities/" + kind, g => Bomb(g, kind));
			MissionController mission = GameObject.Find("MissionController").GetComponent<MissionController>();
			mission.abilities.Add(new AbilityItem { prefabName = kind, damage = 5f, radius = 8f, length = 1f });
			mission.SpawnAbilities();
			Host.Frame();
			Ability ability = Handler(0).ability.GetComponent<Ability>();
			Transform walker = GameObject.Find("Walker").transform;

			// An enemy walks through the idle ability in its container.
			walker.position = ability.transform.position;
			Host.Run(0.1f);
			walker.position = new Vector3(0f, 0f, 40f);
			Assert.True(ability.IsReady(), kind);

			// Thrown, it goes off on the ground; the enemy then walks into it while it explodes.
			Release(0, Point);
			// Waits at most 100 frames for the ability to go off.
			for(int i = 0; i < 100 && ability.isActive; i++)
				Host.Frame();
			Assert.False(ability.isActive, kind);
			float blast = Time.time;
			Host.Run(0.5f);
			walker.position = ability.transform.position;
			Host.Run(0.2f);
			walker.position = new Vector3(0f, 0f, 40f);
			// Runs until 10.2 s after the blast. The walker's pass through the explosion must not
			// set off a second explosion, and the ability must then be ready.
			Host.Run(blast + 10.2f - Time.time);
			Assert.True(ability.IsReady(), kind);
			Assert.Empty(Host.Errors);
		}
	}
}
