// Tests of the guns in TestSceneWeaponFire: pooled and spawned shots, bursts, expiry and which side a shot hurts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GunTests
{
	/// <summary>The example's TestSceneWeaponFire scene with a weapon of type T in place of its rifle.</summary>
	internal static T Swap<T>(Action<T> setup) where T : Weapon
	{
		Host.Load(Program.BuildWeaponScene());
		TestSceneWeaponFire test = GameObject.Find("TestSceneWeaponFire").GetComponent<TestSceneWeaponFire>();
		GameObject gun = test.weapon.gameObject;
		// DestroyImmediate removes the rifle at once, before T is added to the same object;
		// Destroy would wait until the frame's end.
		Object.DestroyImmediate(test.weapon);
		T w = gun.AddComponent<T>();
		w.muzzleJoint = gun.transform.Find("MuzzleJoint").gameObject;
		w.hitEffect = (GameObject)Resources.Load("Weapons/LaserHit");
		setup(w);
		// The scene's driver fires test.weapon, so it now fires the new gun.
		test.weapon = w;
		return w;
	}

	static GameObject Shot { get { return (GameObject)Resources.Load("Weapons/LaserProjectile"); } }
	static Enemy Target { get { return GameObject.Find("Enemy").GetComponent<Enemy>(); } }
	static LaserRifle Rifle { get { return GameObject.Find("LaserRifle").GetComponent<LaserRifle>(); } }
	/// <summary>
	/// Full accuracy and a range of 20; damage and fire rate vary by test.
	/// </summary>
	static WeaponItem Stats(float damage, float fireRate) { return new WeaponItem { damage = damage, fireRate = fireRate, range = 20f, accuracy = 100f }; }
	static GameObject Body(string name, Vector3 at, float width)
	{
		GameObject body = new GameObject(name);
		body.transform.position = at;
		body.AddComponent<BoxCollider>().size = new Vector3(width, 10f, 1f);
		return body;
	}

	[Fact]
	public void TestSceneWeaponFireHurtsTheEnemy()
	{
		TestKit.Fresh();
		Host.Load(Program.BuildWeaponScene());
		Enemy enemy = GameObject.Find("Enemy").GetComponent<Enemy>();
		Host.Run(3f);
		Assert.True(enemy.health < enemy.GetMaxHealth());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PooledShotsAreParkedAndReusedBurstAfterBurst()
	{
		TestKit.Fresh();
		Host.Load(Program.BuildWeaponScene());
		Host.Frame();
		// Copied before firing so the pool after the bursts can be compared with it.
		List<GameObject> pool = Rifle.m_Projectiles.ToList();
		Assert.Equal(4, pool.Count);
		Assert.All(pool, p => Assert.True(!p.activeSelf && p.transform.position.y == 1000f));
		Host.Run(3f);
		// Six hits from the same four shots.
		Assert.Equal(40f, Target.health);
		// Equal compares element by element, so no shot was added or replaced.
		Assert.Equal(pool, Rifle.m_Projectiles);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ShotgunAndShurikenatorFireSeveralPooledShotsPerCall()
	{
		TestKit.Fresh();
		Shotgun shotgun = Swap<Shotgun>(g => { g.weaponProjectile = Shot; g.numberOfBullets = 3; g.spread = 0f; g.projectileSpeed = 20f; g.gunShotAudio = g.gameObject.AddComponent<AudioSource>(); g.weaponInfo = Stats(5f, 20f); g.SetForPlayer(); });
		Host.Run(0.04f);
		// The first blast grows the pool to 6 and launches 3.
		Assert.Equal(6, shotgun.m_Projectiles.Count);
		Assert.Equal(3, shotgun.m_Projectiles.Count(p => p.activeSelf));
		Host.Run(0.6f);
		// 85 is 100 less three pellets of 5.
		Assert.Equal(85f, Target.health);

		// A blast with spread spreads its pellets to both sides of the target.
		TestKit.Fresh();
		shotgun = Swap<Shotgun>(g => { g.weaponProjectile = Shot; g.numberOfBullets = 6; g.spread = 4f; g.gunShotAudio = g.gameObject.AddComponent<AudioSource>(); g.weaponInfo = Stats(5f, 20f); g.SetForPlayer(); });
		Host.Run(0.04f);
		float[] sideways = shotgun.m_Projectiles.Where(p => p.activeSelf).Select(p => p.GetComponent<Projectiles>().direction.x).ToArray();
		Assert.Equal(6, sideways.Length);
		Assert.Contains(sideways, x => x < 0f);
		Assert.Contains(sideways, x => x > 0f);

		TestKit.Fresh();
		Shurikenator stars = Swap<Shurikenator>(g => { g.weaponProjectile = Shot; g.projectileSpeed = 20f; g.gunShotAudio = g.gameObject.AddComponent<AudioSource>(); g.weaponInfo = Stats(5f, 60f); g.SetForPlayer(); });
		Host.Run(0.04f);
		Assert.Equal(6, stars.m_Projectiles.Count);
		Assert.Equal(3, stars.m_Projectiles.Count(p => p.activeSelf));
		Host.Run(0.7f);
		Assert.Equal(85f, Target.health);
		Assert.Empty(Host.Errors);

		// Ten stars: three calls of three, then one of a single star.
		TestKit.Fresh();
		stars = Swap<Shurikenator>(g => { g.weaponProjectile = Shot; g.projectileSpeed = 20f; g.gunShotAudio = g.gameObject.AddComponent<AudioSource>(); g.weaponInfo = Stats(5f, 100f); g.SetForPlayer(); });
		Host.Frame();
		// Switching the driver off after one frame leaves only the burst it started.
		GameObject.Find("TestSceneWeaponFire").SetActive(false);
		Host.Run(3f);
		Assert.Equal(50f, Target.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BurstEndsAfterItsCountOrOnCeaseFire()
	{
		TestKit.Fresh();
		Host.Load(Program.BuildWeaponScene());
		Host.Frame();
		GameObject.Find("TestSceneWeaponFire").SetActive(false);
		Host.Run(3f);
		Assert.False(Rifle.IsFiring());
		// 60 is 100 less a burst of four 10-damage shots, after which the rifle stops firing.
		Assert.Equal(60f, Target.health);

		TestKit.Fresh();
		Host.Load(Program.BuildWeaponScene());
		Host.Frame();
		GameObject.Find("TestSceneWeaponFire").SetActive(false);
		Host.Run(0.6f);
		// Ceasing fire at 0.6 s leaves two hits, 80.
		Rifle.CeaseFire();
		Host.Run(2.4f);
		Assert.Equal(80f, Target.health);

		// A pistol spawns a new shot per shot, fireRate + 1 of them.
		TestKit.Fresh();
		GameObject solid = Host.Prefab("Weapons/Solid", p => { p.AddComponent<Rigidbody>().useGravity = false; p.AddComponent<SphereCollider>().isTrigger = true; });
		Swap<Pistol>(g => { g.weaponProjectile = solid; g.projectileSpeed = 20f; g.gunShotAudio = g.gameObject.AddComponent<AudioSource>(); g.damage = 10f; g.fireRate = 4f; });
		GameObject.Find("EnemyInput").GetComponent<BoxCollider>().size = new Vector3(6f, 4f, 1f);
		Host.Frame();
		GameObject.Find("TestSceneWeaponFire").SetActive(false);
		Host.Run(4f);
		// Five shots of 10 leave 50, and each spawned shot has been destroyed.
		Assert.Equal(50f, Target.health);
		Assert.Null(GameObject.Find("Solid(Clone)"));
		Assert.Empty(Host.Errors);
	}

	/// <summary>Calls Fire every frame without asking IsFiring first; counts the pooled shots launched.</summary>
	static int ShotsUsedFiringEveryFrame(Weapon w, float seconds)
	{
		// A set, so a shot reused across frames counts once.
		HashSet<GameObject> used = new HashSet<GameObject>();
		w.target = Target.transform;
		for(float end = Time.time + seconds; Time.time < end; Host.Frame())
		{
			w.Fire();
			used.UnionWith(w.m_Projectiles.Where(p => p.activeSelf));
		}
		return used.Count;
	}

	[Fact]
	public void FiringEveryFrameStillRunsEachVolleyThroughItsPool()
	{
		TestKit.Fresh();
		GatlingGun gatling = Swap<GatlingGun>(g => { g.weaponProjectile = Shot; g.gunShotAudio = g.gameObject.AddComponent<AudioSource>(); g.weaponInfo = Stats(10f, 40f); g.SetForPlayer(); });
		// The driver is removed so only the loop fires.
		Object.DestroyImmediate(GameObject.Find("TestSceneWeaponFire"));
		Host.Frame();
		// Firing every frame for 2 s at fireRate 40 still uses only 4 pooled shots.
		Assert.Equal(4, ShotsUsedFiringEveryFrame(gatling, 2f));

		TestKit.Fresh();
		RPG rpg = Swap<RPG>(g => { g.weaponProjectile = Shot; g.gunShotAudio = g.gameObject.AddComponent<AudioSource>(); g.fireRate = 2f; });
		Object.DestroyImmediate(GameObject.Find("TestSceneWeaponFire"));
		Host.Frame();
		rpg.SetForPlayer();
		// The RPG at fireRate 2 uses 2 shots in 1.5 s.
		Assert.Equal(2, ShotsUsedFiringEveryFrame(rpg, 1.5f));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ShotsExpireAfterTheirLife()
	{
		TestKit.Fresh();
		Host.Load(Program.BuildWeaponScene());
		// A target at z 30 is beyond the range of 20.
		Target.transform.position = new Vector3(0f, 0f, 30f);
		Host.Run(0.5f);
		GameObject first = Rifle.m_Projectiles[0];
		Assert.True(first.activeSelf);
		// range 20 at speed 20: gone after 1 s, well short of the target.
		Host.Run(0.6f);
		Assert.False(first.activeSelf);
		// The expired shot is parked back at y 1000 and the target is unhurt.
		Assert.Equal(1000f, first.transform.position.y);
		Assert.Equal(100f, Target.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HeroShotsHurtTowersAndPassHeroesBy()
	{
		TestKit.Fresh();
		Host.Load(Program.BuildWeaponScene());
		// A hero at z 5 in the line of fire, and a tower at z 12 with 20 health.
		GameObject buddy = Body("Buddy", new Vector3(0f, 2f, 5f), 1f);
		Player player = buddy.AddComponent<Player>();
		GameObject tower = Body("Tower", new Vector3(0f, 0f, 12f), 1f);
		TowerObject building = tower.AddComponent<TowerObject>();
		building.m_MaxHealth = 20f;
		Object.Destroy(GameObject.Find("Enemy"));
		GameObject.Find("TestSceneWeaponFire").GetComponent<TestSceneWeaponFire>().target = tower;
		Host.Run(2f);
		Assert.True(building.isDestroyed);
		// The tower is destroyed while the hero in between keeps 100 health.
		Assert.Equal(100f, player.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EnemyWeaponShotsHurtTheHeroThroughItsTrigger()
	{
		TestKit.Fresh();
		Host.Load(Program.BuildWeaponScene());
		Object.DestroyImmediate(GameObject.Find("TestSceneWeaponFire"));
		GameObject hero = GameObject.Find("Hero");
		Player player = hero.AddComponent<Player>();
		// The hero's body is a separate trigger whose TriggerHelper points at the hero, so hits
		// reach its Player.
		Body("HeroBody", new Vector3(0f, 2f, 0f), 1f).AddComponent<TriggerHelper>().toAttach = hero;
		// The rifle moves onto the enemy and faces back toward the hero.
		Rifle.transform.parent = Target.transform;
		Rifle.transform.localPosition = Vector3.zero;
		Rifle.transform.forward = Vector3.back;
		Host.Run(1.2f);
		Assert.True(Rifle.isEnemy);
		// Two hits of 10 in 1.2 s; the enemy holding the rifle takes none.
		Assert.Equal(80f, player.health);
		Assert.Equal(100f, Target.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EnemyRpgRocketFliesToTheHero()
	{
		TestKit.Fresh();
		RPG rpg = Swap<RPG>(g => { g.weaponProjectile = Shot; g.gunShotAudio = g.gameObject.AddComponent<AudioSource>(); g.damage = 10f; g.fireRate = 1f; });
		Object.DestroyImmediate(GameObject.Find("TestSceneWeaponFire"));
		Player player = GameObject.Find("Hero").AddComponent<Player>();
		Body("HeroBody", new Vector3(0f, 2f, 0f), 1f).AddComponent<TriggerHelper>().toAttach = player.gameObject;
		rpg.transform.parent = Target.transform;
		rpg.transform.localPosition = Vector3.zero;
		rpg.transform.forward = Vector3.back;
		// One rocket a volley, each flying 1.5 s to the hero: two hits in 4 s.
		Host.Run(4f);
		Assert.Equal(80f, player.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TargetDestroyedMidBurstStopsTheBurst()
	{
		TestKit.Fresh();
		TankRifle tank = Swap<TankRifle>(g => { g.weaponProjectile = Shot; g.projectileSpeed = 20f; g.gunShotAudio = g.gameObject.AddComponent<AudioSource>(); });
		// The tank rifle destroys the enemy within 1 s; its burst then stops and every shot is
		// parked.
		Host.Run(1f);
		Assert.Null(GameObject.Find("Enemy"));
		Assert.False(tank.IsFiring());
		Assert.All(tank.m_Projectiles, p => Assert.False(p.activeSelf));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SilentDeadlyGasDriftsThroughEnemiesAndHidesTheHero()
	{
		TestKit.Fresh();
		GameObject gas = Host.Prefab("Weapons/Gas", p => { GameObject cloud = new GameObject("Cloud"); cloud.transform.parent = p.transform; cloud.AddComponent<ParticleSystem>(); });
		SilentDeadly gun = Swap<SilentDeadly>(g => { g.weaponProjectile = gas; g.projectileSpeed = 20f; g.gunShotAudio = g.gameObject.AddComponent<AudioSource>(); g.weaponInfo = Stats(10f, 40f); g.SetForPlayer(); });
		Player hero = GameObject.Find("Hero").AddComponent<Player>();
		GameObject back = Body("Back", new Vector3(0f, 2f, 13f), 1f);
		// A second enemy at z 13, behind the target.
		back.AddComponent<EnemyInput>().rootObject = back.AddComponent<Enemy>().gameObject;
		Host.Run(0.8f);
		Assert.True(hero.HasStealthWeapon());
		Assert.Equal("Gas", gun.m_Projectiles[0].tag);
		// One gas shot of 10 is expected to take both enemies from 100 to 90 as it passes through
		// the first.
		Assert.Equal(90f, Target.health);
		Assert.Equal(90f, back.GetComponent<Enemy>().health);
		Assert.Empty(Host.Errors);
	}
}
