// Tests of the items dropped through the portal: PickupSpawner's magnet and Astral Giant drops.
using UnityEngine;
using Xunit;

public class PickupSpawnerTests
{
	// A level with the Combat Manager, a hero at (3, 0, 4), the persistent MissionController (it
	// makes the side-arm items) and the spawner with the portal prefab; pickups under Pickups/.
	static PickupSpawner Level ()
	{
		// The nested parents give the path PFB_PortalDrop/MODifyer/Animator that Anim() looks up.
		GameObject portal = Host.Prefab("Effects/Portal", p =>
		{
			GameObject animator = new GameObject("Animator");
			animator.transform.parent = new GameObject("MODifyer").transform;
			animator.transform.parent.parent = new GameObject("PFB_PortalDrop").transform;
			animator.transform.parent.parent.parent = p.transform;
			Animation anim = animator.AddComponent<Animation>();
			// Clips start only when the spawner plays them. Each lasts one second, and only the
			// loop clip wraps.
			anim.playAutomatically = false;
			anim.AddClip(new AnimationClip("ANM_PortalArrive_Start", 1f), "ANM_PortalArrive_Start");
			anim.AddClip(new AnimationClip("ANM_PortalArrive_Loop", 1f, WrapMode.Loop), "ANM_PortalArrive_Loop");
			anim.AddClip(new AnimationClip("ANM_PortalArrive_EOLD", 1f), "ANM_PortalArrive_EOLD");
			foreach (string sound in new[] { "PortalOpen", "PortalLoop", "PortalClose" })
			{
				GameObject s = new GameObject(sound);
				s.transform.parent = p.transform;
				// The loop sound is a two-second clip that repeats; the open and close sounds last
				// one second.
				s.AddComponent<AudioSource>().clip = new AudioClip(sound, sound == "PortalLoop" ? 2f : 1f);
				s.GetComponent<AudioSource>().loop = sound == "PortalLoop";
			}
		});
		// The prefab names are Pickup_ plus the side arm's name.
		Host.Prefab("Pickups/Pickup_Magnet", p => p.AddComponent<Pickup>());
		Host.Prefab("Pickups/Pickup_Astral Giant", p => p.AddComponent<Pickup>());
		Host.Scene("Level 1-2", () =>
		{
			new GameObject("MissionController").AddComponent<MissionController>();
			new GameObject("Combat Manager").AddComponent<CombatManager>();
			GameObject hero = new GameObject("Hero");
			hero.tag = "Player";
			// The portal is expected 10 units above this point.
			hero.transform.position = new Vector3(3f, 0f, 4f);
			new GameObject("PickupSpawner").AddComponent<PickupSpawner>().spawnEffect = portal;
		});
		Host.Load("Level 1-2");
		// The frame lets the scene's objects start before a drop is asked for.
		Host.Frame();
		return GameObject.Find("PickupSpawner").GetComponent<PickupSpawner>();
	}

	/// <summary>
	/// Instantiate names the copy with a "(Clone)" suffix.
	/// </summary>
	static Transform Portal () { return GameObject.Find("Portal(Clone)").transform; }
	static Animation Anim () { return Portal().Find("PFB_PortalDrop/MODifyer/Animator").GetComponent<Animation>(); }
	static AudioSource Sound (string name) { return Portal().Find(name).GetComponent<AudioSource>(); }

	[Fact]
	public void TheMagnetDropsFromAPortalAboveTheHero ()
	{
		TestKit.Fresh();
		PickupSpawner spawner = Level();
		spawner.SpawnMagnet();
		Assert.Equal(new Vector3(3f, 10f, 4f), Portal().position);
		Assert.True(Anim().IsPlaying("ANM_PortalArrive_Start"));
		Assert.True(Sound("PortalOpen").isPlaying);
		// The loop sound starts between 1.02 s and 1.06 s, just after the one-second start clip.
		Host.Run(1.02f);
		Assert.False(Sound("PortalLoop").isPlaying);
		Host.Run(0.04f);
		Assert.True(Sound("PortalLoop").isPlaying);
		Assert.True(Anim().IsPlaying("ANM_PortalArrive_Loop"));
		Host.Run(0.9f);
		Assert.Null(GameObject.Find("Pickup_Magnet(Clone)"));

		// The pickup appears between 1.96 s and 2.02 s, at y 8.5, 1.5 units below the portal. The
		// close clip and sound then replace the loop.
		Host.Run(0.06f);
		GameObject box = GameObject.Find("Pickup_Magnet(Clone)");
		Assert.Equal(new Vector3(3f, 8.5f, 4f), box.transform.position);
		Assert.Equal(1, box.GetComponent<Pickup>().pickupValue);
		Assert.True(Anim().IsPlaying("ANM_PortalArrive_EOLD"));
		Assert.True(Sound("PortalClose").isPlaying);
		Assert.False(Sound("PortalLoop").isPlaying);
		// At 2.92 s the portal still stands at y 10. By 3.12 s it is parked at (0, 10000, 0),
		// after the one-second close clip.
		Host.Run(0.9f);
		Assert.Equal(10f, Portal().position.y);
		Host.Run(0.2f);
		Assert.Equal(new Vector3(0f, 10000f, 0f), Portal().position);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheNextDropReusesTheParkedPortal ()
	{
		TestKit.Fresh();
		PickupSpawner spawner = Level();
		spawner.SpawnMagnet();
		Host.Run(4f);
		// The parked portal's transform is kept; the next drop moves this same object rather than
		// making a new one.
		Transform portal = Portal();
		GameObject.Find("Hero").transform.position = new Vector3(-5f, 0f, 0f);
		spawner.SpawnAstralGiant();
		Assert.Equal(new Vector3(-5f, 10f, 0f), portal.position);
		Assert.True(Anim().IsPlaying("ANM_PortalArrive_Start"));
		Host.Run(2f);
		GameObject giant = GameObject.Find("Pickup_Astral Giant(Clone)");
		Assert.Equal(new Vector3(-5f, 8.5f, 0f), giant.transform.position);
		Assert.Equal(1, giant.GetComponent<Pickup>().pickupValue);
		Host.Run(2f);
		Assert.Equal(new Vector3(0f, 10000f, 0f), portal.position);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ADropAskedForWhileAnotherIsRunningDropsAfterIt ()
	{
		TestKit.Fresh();
		PickupSpawner spawner = Level();
		MissionItem giants = ItemManager.Instance.GetSideArmByName("Astral Giant");
		giants.quantity = 2;
		// The store pickup comes as a list through SendMessage. Quantity 2 becomes the giant's
		// pickupValue.
		spawner.SendMessage("SpawnStorePickup", new System.Collections.Generic.List<MissionItem> { giants });
		Host.Run(1f);
		spawner.SpawnMagnet();
		// At 3.04 s the giant is down and the magnet asked for at 1 s has not dropped. By 4.04 s
		// it has, and by 7.04 s the portal is parked.
		Host.Run(2.04f);
		Assert.Equal(2, GameObject.Find("Pickup_Astral Giant(Clone)").GetComponent<Pickup>().pickupValue);
		Assert.Null(GameObject.Find("Pickup_Magnet(Clone)"));
		Host.Run(1f);
		Assert.Equal(1, GameObject.Find("Pickup_Magnet(Clone)").GetComponent<Pickup>().pickupValue);
		Host.Run(3f);
		Assert.Equal(new Vector3(0f, 10000f, 0f), Portal().position);
		Assert.Empty(Host.Errors);
	}
}
