// The start: does the engine's part for the scripts' own test scene, TestSceneWeaponFire. It
// registers the prefabs the scene loads (blank placeholders for art), builds the scene, runs about
// 3 seconds of frames and prints each hit and the target's health as it falls.
using System;
using UnityEngine;

/// <summary>
/// Builds the weapon test scene in code and drives it frame by frame. BuildWeaponScene registers
/// two prefabs and a scene builder with Host and returns the scene's name for Main to pass to
/// Host.Load, and Main looks up Enemy only after that load. Main then steps up to 150 frames,
/// comparing health with the last value seen so that each drop prints once, and finally lists the
/// errors Host collected.
/// </summary>
public static class Program
{
	/// <summary>Registers the prefabs and the scene; returns the scene's name.</summary>
	public static string BuildWeaponScene()
	{
		GameObject projectile = Host.Prefab("Weapons/LaserProjectile", p =>
		{
			GameObject mod = new GameObject("MODifyer");
			mod.transform.parent = p.transform;
			GameObject animator = new GameObject("Animator");
			animator.transform.parent = mod.transform;
			animator.AddComponent<Animation>().AddClip(new AnimationClip("Eject", 0.2f), "Eject");
		});
		GameObject hit = Host.Prefab("Weapons/LaserHit", h => h.AddComponent<ParticleSystem>().playOnAwake = false);

		Host.Scene("TestSceneWeaponFire", () =>
		{
			// CombatManager comes first because EnemyController.Awake finds "Combat Manager" to
			// sign the enemy up, and the tagged hero is what GetPlayerArray returns.
			new GameObject("Combat Manager").AddComponent<CombatManager>();
			GameObject hero = new GameObject("Hero");
			hero.tag = "Player";

			GameObject gun = new GameObject("LaserRifle");
			LaserRifle rifle = gun.AddComponent<LaserRifle>();
			GameObject muzzle = new GameObject("MuzzleJoint");
			muzzle.transform.parent = gun.transform;
			muzzle.transform.localPosition = new Vector3(0f, 2f, 0.5f);
			rifle.muzzleJoint = muzzle;
			rifle.weaponProjectile = projectile;
			rifle.hitEffect = hit;
			rifle.projectileSpeed = 20f;
			rifle.weaponInfo = new WeaponItem { itemName = "Purple Laser Rifle", damage = 10f, fireRate = 40f, range = 20f, accuracy = 100f };
			rifle.SetForPlayer();

			GameObject enemy = new GameObject("Enemy");
			enemy.transform.position = new Vector3(0f, 0f, 10f);
			// Enemy keeps the default maxHealth of 100, so 10-damage hits take ten shots: 100 to
			// 90 prints "hit for 10", and the tenth leaves 0, which calls Die. With no Weapon
			// child, it never fires back.
			enemy.AddComponent<Enemy>();
			GameObject body = new GameObject("EnemyInput");
			body.transform.parent = enemy.transform;
			body.transform.localPosition = new Vector3(0f, 2f, 0f);
			// The box sits at world (0, 2, 10) and spans heights 0 to 4, so a shot from the muzzle
			// at height 2 passes through it.
			body.AddComponent<BoxCollider>().size = new Vector3(1f, 4f, 1f);
			body.AddComponent<EnemyInput>().rootObject = enemy;

			TestSceneWeaponFire test = new GameObject("TestSceneWeaponFire").AddComponent<TestSceneWeaponFire>();
			test.weapon = rifle;
			test.target = enemy;
		});
		return "TestSceneWeaponFire";
	}

	public static void Main()
	{
		Host.Reset();
		Host.Load(BuildWeaponScene());
		Enemy enemy = GameObject.Find("Enemy").GetComponent<Enemy>();
		Console.WriteLine("Enemy 10 units ahead, health " + enemy.GetMaxHealth());
		float last = enemy.GetMaxHealth();
		for(int frame = 0; frame < 150 && enemy != null; frame++)
		{
			Host.Frame();
			// This is checked again because Die can destroy the enemy during the frame just run.
			if(enemy != null && enemy.health != last)
			{
				Console.WriteLine(string.Format("t={0:F2}s hit for {1}: enemy health {2}", Time.time, last - enemy.health, enemy.health));
				last = enemy.health;
			}
		}
		Console.WriteLine(enemy == null ? "Enemy destroyed." : "Enemy health after 3 s: " + enemy.health);
		foreach(string e in Host.Errors)
			Console.WriteLine("error: " + e);
	}
}
