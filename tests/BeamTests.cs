// Tests of the beam weapons (PlasmaBeam, ThorHammer) in TestSceneWeaponFire and of the eye laser.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BeamTests
{
	/// <summary>
	/// Every clip lasts 0.3 s, and the code under test plays them by these names.
	/// </summary>
	static Animation Clips(GameObject g, params string[] names)
	{
		Animation anim = g.AddComponent<Animation>();
		foreach(string n in names)
			anim.AddClip(new AnimationClip(n, 0.3f), n);
		return anim;
	}

	/// <summary>
	/// The clips sit on a child named "Fx", so the asserts reach them through
	/// GetComponentInChildren on the spawned clone.
	/// </summary>
	static GameObject Fx(string path, params string[] clips)
	{
		return Host.Prefab(path, h => { GameObject fx = new GameObject("Fx"); fx.transform.parent = h.transform; Clips(fx, clips); });
	}

	/// <summary>
	/// Three line renderers are made as children of the weapon, and beam tests check that the first
	/// one's points run from the muzzle.
	/// </summary>
	static LineRenderer[] Lines(Weapon w)
	{
		return Enumerable.Range(0, 3).Select(i => { GameObject l = new GameObject("Line" + i); l.transform.parent = w.transform; return l.AddComponent<LineRenderer>(); }).ToArray();
	}

	/// <summary>TestSceneWeaponFire with a beam weapon; damage 10, hit effect "BeamHit".</summary>
	static T Beam<T>(Action<T> setup) where T : Weapon
	{
		GameObject hit = Fx("Weapons/BeamHit", "HitStart", "HitLoop", "HitEnd");
		// setup runs after the shared settings, so it can override the damage or the hit effect.
		return GunTests.Swap<T>(w => { w.muzzleFlashAnim = Clips(w.muzzleJoint, "Start", "Loop", "End"); w.hitEffect = hit; w.damage = 10f; setup(w); });
	}

	static PlasmaBeam Plasma(Action<PlasmaBeam> setup = null)
	{
		return Beam<PlasmaBeam>(b => { b.lineRenderGroup = Lines(b); b.m_PlasmaBeamEffect = b.gameObject.AddComponent<AudioSource>(); if(setup != null) setup(b); });
	}

	/// <summary>
	/// One tick of 10 damage gives 90, which implies the scene's enemy starts with 100 health.
	/// </summary>
	static Enemy Target { get { return GameObject.Find("Enemy").GetComponent<Enemy>(); } }
	static TestSceneWeaponFire Test { get { return GameObject.Find("TestSceneWeaponFire").GetComponent<TestSceneWeaponFire>(); } }

	/// <summary>
	/// The collider and layer sit on a child whose EnemyInput points back to the root, so a hit on
	/// the body can be traced to the root Enemy.
	/// </summary>
	static Enemy Foe(string name, Vector3 at, int layer)
	{
		GameObject root = new GameObject(name);
		root.transform.position = at;
		GameObject body = new GameObject(name + "Input");
		body.transform.parent = root.transform;
		body.transform.localPosition = Vector3.zero;
		body.layer = layer;
		body.AddComponent<BoxCollider>();
		body.AddComponent<EnemyInput>().rootObject = root;
		return root.AddComponent<Enemy>();
	}

	[Fact]
	public void PlasmaBeamBurnsTheEnemyInTestSceneWeaponFire()
	{
		TestKit.Fresh();
		PlasmaBeam beam = Plasma();
		Host.Run(0.2f);
		GameObject hit = GameObject.Find("BeamHit(Clone)");
		Assert.Equal(Target.transform.position, hit.transform.position);
		Assert.All(beam.lineRenderGroup, l => Assert.True(l.enabled));
		Assert.Equal(10, beam.lineRenderGroup[0].positions.Length);
		Assert.Equal(beam.muzzleJoint.transform.position, beam.lineRenderGroup[0].positions[0]);
		// One tick of 10 damage after 0.2 s; a second tick by 1.4 s brings health to 80 as the end
		// clip plays.
		Assert.Equal(90f, Target.health);
		Host.Run(1.2f);
		Assert.True(beam.muzzleFlashAnim.IsPlaying("End"));
		Assert.False(beam.lineRenderGroup[0].enabled);
		Assert.Equal(80f, Target.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PlasmaBeamTicksEverySecondUntilItsEndThenResets()
	{
		TestKit.Fresh();
		// weaponInfo's damage of 7 is used instead of the 10 set by Beam: 100 → 93 after one
		// second, then 86.
		PlasmaBeam beam = Plasma(b => { b.fireTime = 2.2f; b.weaponInfo = new WeaponItem { damage = 7f }; });
		Host.Frame();
		// Turning the scene script off after one frame keeps it from firing again, so only the
		// first shot's ticks count.
		Test.enabled = false;
		Host.Run(1f);
		Assert.Equal(93f, Target.health);
		// The tick due at 2.12 s falls after the end (2 s in) and before the reset (2.2 s).
		Host.Run(2f);
		Assert.Equal(86f, Target.health);
		Assert.False(beam.IsFiring());
		Assert.False(beam.muzzleJoint.activeSelf);
		Assert.False(beam.lineRenderGroup[0].enabled);
		Assert.Null(GameObject.Find("BeamHit(Clone)"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BeamsAimAtTheNearestBlockerAndTheMonkeysNeck()
	{
		TestKit.Fresh();
		// A weaponDistance of 0 is reset to 100 when the beam fires.
		PlasmaBeam beam = Plasma(b => b.weaponDistance = 0);
		PrisonEvents prison = new GameObject("Prison").AddComponent<PrisonEvents>();
		prison.transform.position = new Vector3(0f, 0f, 12f);
		foreach(Vector3 at in new[] { new Vector3(3f, 0f, 12f), new Vector3(-1f, 0f, 9f) })
			prison.blocker.Add(new GameObject("Blocker") { transform = { position = at } });
		Test.target = prison.gameObject;
		Host.Run(0.2f);
		Assert.Equal(100, beam.weaponDistance);
		// Of the two blockers, the beam hits (-1, 0, 9), and the line then has 9 points instead of
		// 10.
		Assert.Equal(new Vector3(-1f, 0f, 9f), GameObject.Find("BeamHit(Clone)").transform.position);
		Assert.Equal(9, beam.lineRenderGroup[0].positions.Length);

		TestKit.Fresh();
		Plasma();
		EnemyMonkey monkey = new GameObject("Monkey").AddComponent<EnemyMonkey>();
		monkey.modelRoot = new GameObject("Model");
		GameObject chest = new GameObject("c_chest_jt"), neck = new GameObject("c_neck_jt");
		monkey.modelRoot.transform.parent = monkey.transform;
		chest.transform.parent = monkey.modelRoot.transform;
		neck.transform.parent = chest.transform;
		monkey.transform.position = new Vector3(0f, 0f, 8f);
		// The chest stays at the model's origin, so with the monkey at z = 8 the neck at local (0,
		// 3, 0) is at world (0, 3, 8), where the hit lands.
		neck.transform.localPosition = new Vector3(0f, 3f, 0f);
		Test.target = monkey.gameObject;
		Host.Run(0.2f);
		Assert.Equal(new Vector3(0f, 3f, 8f), GameObject.Find("BeamHit(Clone)").transform.position);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ThorHammerBeamsUpToTargetsAllowedSkippingSoldiersInTowers()
	{
		TestKit.Fresh();
		ThorHammer hammer = Beam<ThorHammer>(b => { b.lineRenderGroup = Lines(b); b.m_PlasmaBeamEffect = b.gameObject.AddComponent<AudioSource>(); b.targetsAllowed = 3; });
		Enemy posted = Foe("Posted", new Vector3(-8f, 0f, 12f), 15);
		Enemy other = Foe("Other", new Vector3(5f, 0f, 12f), 15);
		GameObject tower = new GameObject("Tower");
		tower.transform.position = new Vector3(-5f, 0f, 12f);
		tower.layer = 22;
		tower.AddComponent<BoxCollider>();
		// With 20 maximum health, the tower is destroyed by two ticks of 10.
		tower.AddComponent<TowerObject>().m_MaxHealth = 20f;
		// Posted becomes a child of the tower, so it is skipped as a target and stays at 100
		// health.
		posted.transform.parent = tower.transform;
		// The primary target's own body on layer 15 does not take a second beam.
		GameObject.Find("EnemyInput").layer = 15;
		Host.Frame();
		Test.enabled = false;
		Assert.Equal(new[] { "Enemy", "OtherInput", "Tower" }, hammer.targets.Select(t => t.name));
		// Two ticks each, at 0.1 s and 1.1 s, before the end at 1.3 s.
		Host.Run(1.5f);
		Assert.Equal(80f, Target.health);
		Assert.Equal(80f, other.health);
		Assert.True(tower.GetComponent<TowerObject>().isDestroyed);
		Assert.Equal(100f, posted.health);
		Assert.Empty(Host.Errors);

		TestKit.Fresh();
		// Without setting targetsAllowed the hammer takes only its primary target, and Other stays
		// unharmed.
		hammer = Beam<ThorHammer>(b => { b.lineRenderGroup = Lines(b); b.m_PlasmaBeamEffect = b.gameObject.AddComponent<AudioSource>(); });
		other = Foe("Other", new Vector3(5f, 0f, 12f), 15);
		Host.Run(0.2f);
		Assert.Single(hammer.targets);
		Assert.Equal(90f, Target.health);
		Assert.Equal(100f, other.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EyeLaserShowsItsHitAboveTheTargetUntilDisabled()
	{
		TestKit.Fresh();
		GameObject eye = new GameObject("Eye");
		Animation flash = Clips(eye, "ANM_MonkeyLaserMZL_L0_01");
		EyeLaser laser = eye.AddComponent<EyeLaser>();
		laser.hitEffect = Fx("Weapons/EyeHit", "ANM_MonkeyLaserHIT_L01_01");
		Host.Frame();
		// The laser hides its own object by the end of the first frame.
		Assert.False(eye.activeSelf);
		laser.target = new GameObject("Target") { transform = { position = new Vector3(1f, 0f, 6f) } };
		eye.SetActive(true);
		Host.Frame();
		GameObject hit = GameObject.Find("EyeHit(Clone)");
		Animation hitAnim = hit.GetComponentInChildren<Animation>();
		// The hit effect is placed 2 units above the target at (1, 0, 6).
		Assert.Equal(new Vector3(1f, 2f, 6f), hit.transform.position);
		Assert.True(flash.IsPlaying("ANM_MonkeyLaserMZL_L0_01") && hitAnim.IsPlaying("ANM_MonkeyLaserHIT_L01_01"));
		laser.Disable();
		Assert.False(eye.activeSelf || hit.activeSelf || flash.isPlaying || hitAnim.isPlaying);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RobotMonkeyShowsItsEyeLaserOnTheHeroItAimsAtUntilItStops()
	{
		TestKit.Fresh();
		new GameObject("Combat Manager").AddComponent<CombatManager>();
		// The hero is about 6.1 units from the monkey at the origin, within the gun's range of 10.
		GameObject hero = new GameObject("Hero") { tag = "Player", transform = { position = new Vector3(1f, 0f, 6f) } };
		EnemyMonkey monkey = new GameObject("Monkey").AddComponent<EnemyMonkey>();
		GameObject eye = new GameObject("Eye"), gun = new GameObject("Gun");
		// The chained assignment parents both the eye and the gun under the monkey.
		eye.transform.parent = gun.transform.parent = monkey.transform;
		gun.AddComponent<Weapon>().range = 10f;
		Animation flash = Clips(eye, "ANM_MonkeyLaserMZL_L0_01");
		monkey.eyeLaser = eye.AddComponent<EyeLaser>();
		monkey.eyeLaser.hitEffect = Fx("Weapons/EyeHit", "ANM_MonkeyLaserHIT_L01_01");
		Host.Run(0.1f);
		GameObject hit = GameObject.Find("EyeHit(Clone)");
		Assert.Equal(new Vector3(1f, 2f, 6f), hit.transform.position);
		Assert.True(flash.IsPlaying("ANM_MonkeyLaserMZL_L0_01") && hit.GetComponentInChildren<Animation>().IsPlaying("ANM_MonkeyLaserHIT_L01_01"));
		// Out of range: the monkey stops aiming and puts its laser away.
		hero.transform.position = new Vector3(0f, 0f, 20f);
		Host.Frame();
		Assert.False(eye.activeSelf || hit.activeSelf);
		Assert.Empty(Host.Errors);
	}
}
