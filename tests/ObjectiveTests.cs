// Tests of the mission objectives (timer, stealth, survive) under their ObjectiveManager, and the level parts the end tests share.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ObjectiveTests
{
	/// <summary>A level's parts: combat manager, main camera, touch, the HUD camera (objective popout,
	/// comm link, letterboxes), the objective manager "Objectives" and the hero (tag Player).</summary>
	public static GameObject Level ()
	{
		// Registered before the level's objects, under the path Resources.Load serves it by;
		// objects built inside its callback belong to the asset and do not enter the scene.
		Host.Prefab("HUD/PrimaryIcon", p => p.AddComponent<UIFollowTarget>());
		new GameObject("Combat Manager").AddComponent<CombatManager>();
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<TerrainInput>();
		cam.AddComponent<CameraFollow>();
		new GameObject("EasyTouch").AddComponent<EasyTouch>();
		GameObject hud = new GameObject("HUD");
		hud.tag = "HUDCamera";
		hud.AddComponent<Camera>();
		GameObject pop = Child(hud, "ObjectivePopout", Vector3.zero);
		// The status label is the UILabel on the popout object itself, the same label Popout()
		// reads back.
		pop.AddComponent<ObjectivePopoutManager>().statusLabel = pop.AddComponent<UILabel>();
		GameObject link = Child(hud, "CommLink", Vector3.zero);
		link.AddComponent<CommLinkHandler>();
		link.AddComponent<UILabel>();
		GameObject box = Child(hud, "LetterBoxPanel", Vector3.zero);
		Child(box, "Top", Vector3.zero).AddComponent<UIFilledSprite>();
		Child(box, "Bottom", Vector3.zero).AddComponent<UIFilledSprite>();
		new GameObject("Objectives").AddComponent<ObjectiveManager>();
		// Level returns the hero, so each test can move it by setting its position.
		return Hero("Hero", "Player", Vector3.zero);
	}

	public static GameObject Hero (string name, string tag, Vector3 at)
	{
		GameObject hero = new GameObject(name);
		hero.tag = tag;
		hero.transform.position = at;
		hero.AddComponent<Player>();
		// In Unity a trigger reports contacts only when one side has a Rigidbody; this one is
		// kinematic, and the tests move the hero only by setting its position.
		hero.AddComponent<Rigidbody>().isKinematic = true;
		hero.AddComponent<SphereCollider>();
		return hero;
	}

	public static GameObject Child (GameObject parent, string name, Vector3 at)
	{
		GameObject go = new GameObject(name);
		// Parented first, then placed: position is a world position, so a trigger made at z 5 sits
		// at world z 5 wherever its parent is.
		go.transform.parent = parent.transform;
		go.transform.position = at;
		return go;
	}

	/// <summary>An objective of type T under "Objectives".</summary>
	static T Objective<T> (string name) where T : Objective
	{
		// Needs the "Objectives" object from Level(), so Level() must run first in the scene
		// build; the popout texts the tests expect begin with this name.
		T obj = Child(GameObject.Find("Objectives"), name, Vector3.zero).AddComponent<T>();
		obj.objectiveName = name;
		return obj;
	}

	/// <summary>A trigger child (a unit box at the point) of the objective, with its script.</summary>
	static void Trigger<T> (Objective obj, Vector3 at) where T : MonoBehaviour
	{
		GameObject t = Child(obj.gameObject, typeof(T).Name, at);
		t.AddComponent<BoxCollider>().isTrigger = true;
		t.AddComponent<T>();
	}

	/// <summary>A timer objective, its start trigger at z 5 and its end trigger at z 30.</summary>
	static TimerObj Timer (float seconds)
	{
		TimerObj timer = Objective<TimerObj>("Reach the Bridge");
		timer.TimeSet = seconds;
		timer.target = timer.transform;
		// The timer's HUD prefab is a root with one child named Label, which holds the countdown
		// text.
		timer.timerPrefab = Host.Prefab("HUD/Timer", p => { p.AddComponent<UIAnchor>(); Child(p, "Label", Vector3.zero).AddComponent<UILabel>(); });
		Trigger<StartTimerTrigger>(timer, new Vector3(0f, 0f, 5f));
		Trigger<EndTimerTrigger>(timer, new Vector3(0f, 0f, 30f));
		return timer;
	}

	static string Popout ()
	{
		return GameObject.Find("ObjectivePopout").GetComponent<UILabel>().text;
	}

	static UILabel TimerLabel ()
	{
		// The path shows the clone of HUD/Timer is expected as a child of the HUD object, named
		// with the "(Clone)" suffix.
		return GameObject.Find("HUD/Timer(Clone)/Label").GetComponent<UILabel>();
	}

	[Fact]
	public void TimerReachedInTimeCompletesAndOpensTheEvacuation()
	{
		TestKit.Fresh();
		GameObject hero = null;
		TimerObj timer = null;
		// The build runs inside Host.Load, so hero and timer are filled in through the lambda only
		// once the scene loads.
		Host.Scene("Level 1-3", () => { hero = Level(); timer = Timer(90f); EvacuationTests.Evacuation(); });
		Host.Load("Level 1-3");
		// 0.1 s is 5 frames of 0.02 s; before the hero reaches the start the label already shows
		// the full 90 s as 1:30.
		Host.Run(0.1f);
		Assert.Equal("1:30", TimerLabel().text);
		hero.transform.position = new Vector3(0f, 0f, 5f);
		// 61.5 s is 3075 frames; about 90 - 61.5 = 28.5 s remain, shown as 0:28, and by then the
		// label is no longer white.
		Host.Run(61.5f);
		Assert.Equal("0:28", TimerLabel().text);
		Assert.NotEqual(Color.white, TimerLabel().color);
		hero.transform.position = new Vector3(0f, 0f, 30f);
		Host.Run(0.1f);
		// Completing the timer leaves it with no icons.
		Assert.Empty(timer.icons);
		Assert.Equal("Reach the Bridge Complete", Popout());
		Assert.True(GameObject.Find("Evacuation").GetComponent<Evacuation>().Portal.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TimerRunningOutFailsAndKillsTheLevel2Point5SecondsLater()
	{
		TestKit.Fresh();
		GameObject hero = null;
		TimerObj timer = null;
		Host.Scene("Level 1-3", () => { hero = Level(); timer = Timer(20f); });
		Host.Load("Level 1-3");
		// Set before any frame runs, so the start trigger is entered on the first frame and the 20
		// s begin almost at once.
		hero.transform.position = new Vector3(0f, 0f, 5f);
		Host.Run(20.1f);
		Assert.True(timer.isFailed);
		Assert.Empty(timer.icons);
		Assert.Equal("Reach the Bridge Failed", Popout());
		// Failure turns into "Mission Failed" 2.5 s later: 2.3 s after the check it has not come,
		// at 2.6 s it has.
		Host.Run(2.3f);
		Assert.Equal("Reach the Bridge Failed", Popout());
		Host.Run(0.3f);
		Assert.Equal("Mission Failed", Popout());
		Assert.Empty(Host.Errors);
	}

	/// <summary>Stands for the Evacuation in a raid: records the messages TimerObj sends it.</summary>
	class RaidEnd : MonoBehaviour
	{
		/// <summary>
		/// The handlers are private and reached by message name; each call adds one string, so the
		/// test sees which message came and how often.
		/// </summary>
		public List<string> got = new List<string>();
		void ActivateMPSuccess (int stars) { got.Add("success " + stars); }
		void ActivateMPFail () { got.Add("fail"); }
	}

	/// <summary>A raid's delayed timer (30 s delay, then 20 s); the raided base: the core and a tower
	/// (the core destroyed wins 2 stars).</summary>
	[Theory]
	[InlineData(false, "fail")]
	[InlineData(true, "success 2")]
	public void DelayedRaidTimerEndsEarlyOnAnAttackThenFailsToTheEvacuation(bool coreDestroyed, string expected)
	{
		TestKit.Fresh();
		GameObject hero = null, core = null;
		TimerObj timer = null;
		RaidEnd end = null;
		Host.Scene("MP Level 1", () => {
			hero = Level();
			GameObject buildings = new GameObject("Buildings");
			core = Child(buildings, "Core", new Vector3(0f, 0f, 60f));
			core.tag = "MP_Base";
			core.AddComponent<TowerObject>();
			Child(buildings, "Tower", new Vector3(10f, 0f, 60f)).AddComponent<TowerObject>();
			new GameObject("MultiplayerObj").AddComponent<MultiplayerObj>();
			end = new GameObject("Evacuation").AddComponent<RaidEnd>();
			timer = Timer(20f);
			timer.StartWithDelay = true;
			timer.UseMultiplayerBehavior = true;
		});
		Host.Load("MP Level 1");
		// The hero stays at z 0 and never enters the start trigger, so after 5 s the label counts
		// the delay: about 25 of its 30 s left, shown as 0:24, with the core's tower still
		// disabled.
		Host.Run(5f);
		Assert.Equal("0:24", TimerLabel().text);
		Assert.False(core.GetComponent<TowerObject>().enabled);
		// A gun on the hero aimed at the core is an attack: within 0.1 s the core's tower is
		// enabled and the label reads 0:19, the 20 s countdown having begun.
		Child(hero, "Gun", Vector3.zero).AddComponent<Weapon>().target = core.transform;
		Host.Run(0.1f);
		Assert.True(core.GetComponent<TowerObject>().enabled);
		Assert.Equal("0:19", TimerLabel().text);
		// The expected "success 2" shows that 1000 damage destroys the core.
		if (coreDestroyed)
			core.GetComponent<TowerObject>().TakeDamage(1000f);
		// 20 s more runs the countdown out in both cases; Assert.Single checks that the Evacuation
		// got exactly one message.
		Host.Run(20f);
		Assert.True(timer.isFailed);
		Assert.Equal(expected, Assert.Single(end.got));
		Assert.Empty(Host.Errors);
	}

	/// <summary>A stealth run from z 5 to z 30; when seen, a tower turns its gun on the hero.</summary>
	[Theory]
	[InlineData(false, "Sneak In Complete", 1)]
	[InlineData(true, "Sneak In Failed", 0)]
	public void StealthCompletesUnseenAndFailsOnceAttackersAppear(bool seen, string popout, int achievement)
	{
		TestKit.Fresh();
		GameObject hero = null, tower = null;
		StealthObj stealth = null;
		Host.Scene("Level 1-3", () => {
			hero = Level();
			tower = new GameObject("Guard Tower");
			tower.AddComponent<TowerObject>();
			stealth = Objective<StealthObj>("Sneak In");
			Trigger<StealthStartTrigger>(stealth, new Vector3(0f, 0f, 5f));
			Trigger<StealthEndTrigger>(stealth, new Vector3(0f, 0f, 30f));
		});
		Host.Load("Level 1-3");
		// A guard who shoots before the hero reaches the start does not fail the objective.
		Weapon gun = Child(tower, "Gun", Vector3.zero).AddComponent<Weapon>();
		gun.target = hero.transform;
		Host.Run(0.5f);
		// The gun is cleared before the hero reaches the start, so no attack is going on when the
		// run begins.
		gun.target = null;
		hero.transform.position = new Vector3(0f, 0f, 5f);
		Host.Run(1f);
		// Only in the seen case does the gun turn on the hero during the run, for the 1 s before
		// the hero reaches the end.
		if (seen)
			gun.target = hero.transform;
		Host.Run(1f);
		hero.transform.position = new Vector3(0f, 0f, 30f);
		Host.Run(0.1f);
		Assert.Equal(seen, stealth.isFailed);
		Assert.Equal(!seen, stealth.CheckObjective());
		Assert.Equal(popout, Popout());
		// The achievement key reads 1 after an unseen run and 0 after a seen one.
		Assert.Equal(achievement, PlayerPrefs.GetInt("Stealth_Achievement"));
		Assert.Empty(Host.Errors);
	}

	/// <summary>Three survivors beside a timer (both primary): the end starts once the timer is done;
	/// then survive passes if all three live.</summary>
	[Theory]
	[InlineData(false, "Protect the Scientists Complete", true)]
	[InlineData(true, "Reach the Bridge Complete", false)]
	public void SurvivePassesAtTheEndWithAllAliveAndFailsOnALoss(bool lose, string popout, bool passed)
	{
		TestKit.Fresh();
		GameObject hero = null;
		SurviveObj survive = null;
		List<GameObject> scientists = new List<GameObject>();
		Host.Scene("Level 1-3", () => {
			hero = Level();
			for (int i = 0; i < 3; i++)
				scientists.Add(new GameObject("Scientist " + i));
			survive = Objective<SurviveObj>("Protect the Scientists");
			// A copy, so the test's own list still holds all three scientists after one is
			// destroyed.
			survive.survivors = new List<GameObject>(scientists);
			// The 90 s timer is the other primary objective: the hero at z 5 starts it and at z 30
			// completes it.
			Timer(90f);
			EvacuationTests.Evacuation();
		});
		Host.Load("Level 1-3");
		hero.transform.position = new Vector3(0f, 0f, 5f);
		Host.Run(1f);
		if (lose)
		{
			// Destroying one of the three fails survive within 0.1 s.
			Object.Destroy(scientists[1]);
			Host.Run(0.1f);
			Assert.True(survive.isFailed);
			Assert.Equal("Protect the Scientists Failed", Popout());
		}
		hero.transform.position = new Vector3(0f, 0f, 30f);
		Host.Run(0.1f);
		// After a loss, the last popout is the timer's completion rather than survive's, survive's
		// end never starts and the evacuation portal stays inactive.
		Assert.Equal(popout, Popout());
		Assert.Equal(lose, survive.isFailed);
		Assert.Equal(passed, survive.endStarted);
		Assert.Equal(passed, GameObject.Find("Evacuation").GetComponent<Evacuation>().Portal.activeSelf);
		Assert.Empty(Host.Errors);
	}
}
