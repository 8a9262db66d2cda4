// Tests of the base-building scene and its saved base (MPManager, ServerController on the server stand-in).
using System;
using System.Linq;
using NTPMP;
using PlayerIOClient;
using UnityEngine;
using Xunit;

// The base scenes: "PlayScreen" holds the ServerController and the music (kept across loads); "MP Editor"
// (the editor, with PlayerStats at 25 XP a level, and what editor() adds) and "MP Level 1" (a raid) hold the
// MPManager, the base's placeholders under "Buildings" and "Enemies", the HUD camera, the no-internet warning
// and, if given, the tutorial.
public static class BaseScene
{
	/// <summary>
	/// The new object starts at the world origin, and the parent setter keeps that world position,
	/// so its local position is the negation of the parent's offset.
	/// </summary>
	public static GameObject Child (GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// Builders are only registered here, and Host.Load runs them later, so this must come before
	/// loading these scenes. The lambdas capture tutorial and editor, so every later load of "MP
	/// Editor" rebuilds the scene with the same arguments.
	/// </summary>
	public static void Register (MPTutorialStep.TutorialAction[] tutorial = null, Action<GameObject> editor = null)
	{
		Host.Prefab("UI/LoadingUI", p => { p.AddComponent<LoadingUIManager>(); p.AddComponent<LevelLoader>(); Child(p, "PercentageLabel").AddComponent<UILabel>(); });
		Host.Prefab("UI/MPEditorUI", p => {
			MPHUDManager hud = Child(p, "MPEditorHUD").AddComponent<MPHUDManager>();
			hud.darkMatterLabel = Child(hud.gameObject, "DM").AddComponent<UILabel>();
			hud.goldLabel = Child(hud.gameObject, "Gold").AddComponent<UILabel>();
			hud.levelLabel = Child(hud.gameObject, "Level").AddComponent<UILabel>();
			hud.xpLabel = Child(hud.gameObject, "XP").AddComponent<UILabel>();
			hud.gameObject.AddComponent<UIAnchor>();
		});
		Host.Prefab("HUD/BeingRaided", p => Child(p, "Panel").AddComponent<UIAnchor>());
		// Each prefab's prefabPath equals its own registered path and matches the path the
		// placeholders carry, so a saved base can name the prefab to spawn again, which gives the
		// "Tower(Clone)"-style names the tests look for.
		Host.Prefab("Base/Tower", p => p.AddComponent<MPEStructureItem>().prefabPath = "Base/Tower");
		Host.Prefab("Base/Rock", p => p.AddComponent<MPEObstacle>().prefabPath = "Base/Rock");
		Host.Prefab("Base/Guardian", p => p.AddComponent<TimeGuardianEnemy>().prefabPath = "Base/Guardian");
		// Controller finds this object by the name "ServerController", so that name must stay as
		// it is.
		Host.Scene("PlayScreen", () => {
			new GameObject("ServerController").AddComponent<ServerController>();
			GameObject music = new GameObject("Music");
			music.tag = "Music";
			music.AddComponent<AudioSource>();
			music.AddComponent<MusicManager>();
		});
		Host.Scene("MP Editor", () => MPScene(true, tutorial, editor));
		Host.Scene("MP Level 1", () => MPScene(false, tutorial, null));
	}

	/// <summary>
	/// Everything is created anew on each load, so reloading the editor always starts from the same
	/// two buildings and one enemy placeholder.
	/// </summary>
	static void MPScene (bool isEditor, MPTutorialStep.TutorialAction[] tutorial, Action<GameObject> editor)
	{
		GameObject buildings = new GameObject("Buildings"), enemies = new GameObject("Enemies");
		Child(buildings, "Placeholder").AddComponent<MPEStructureItem>().prefabPath = "Base/Tower";
		Child(buildings, "Placeholder").AddComponent<MPEObstacle>().prefabPath = "Base/Rock";
		// Index 1 is the rock, the second child added, and it is moved to x = 5 so a test can
		// check that the respawned rock comes back at (5, 0, 0).
		buildings.transform.GetChild(1).position = new Vector3(5, 0, 0);
		// The single enemy placeholder is why a saved base is expected to hold 1 actor, against 2
		// objects for the tower and rock.
		Child(enemies, "Placeholder").AddComponent<TimeGuardianEnemy>().prefabPath = "Base/Guardian";
		GameObject camera = new GameObject("HUD Camera");
		// Tests find the camera by this tag and expect the editor HUD and the raid warning to be
		// parented under it.
		camera.tag = "HUDCamera";
		camera.AddComponent<Camera>();
		GameObject noInternet = new GameObject("NoInternet");
		noInternet.AddComponent<NoInternetManager>().warning = Child(noInternet, "Warning");
		// The warning starts inactive.
		noInternet.GetComponent<NoInternetManager>().warning.SetActive(false);
		if(tutorial != null)
		{
			MPTutorialManager tutorialManager = new GameObject("MPTutorialManager").AddComponent<MPTutorialManager>();
			tutorialManager.actions = tutorial;
			// One text per action, taken from the enum name, so the tutorial's texts and actions
			// keep the same length.
			tutorialManager.texts = tutorial.Select(a => a.ToString()).ToArray();
			tutorialManager.popupLabel = Child(tutorialManager.gameObject, "Popup").AddComponent<UILabel>();
		}
		if(isEditor)
		{
			PlayerLevelCollection stats = new GameObject("PlayerStats").AddComponent<PlayerLevelCollection>();
			// Twenty levels of 25 XP each, which is why the HUD shows XP as "n/25".
			stats.XpPerLevel = Enumerable.Repeat(25, 20).ToArray();
		}
		new GameObject("MPManager").AddComponent<MPManager>().isEditor = isEditor;
		// The callback runs only in the editor scene, after MPManager has been added, and it
		// receives the Buildings root.
		if(editor != null && isEditor)
			editor(buildings);
	}

	/// <summary>
	/// A new connection is opened on each access; all of them use the same "test" key.
	/// </summary>
	public static BigDB Server { get { return PlayerIO.Connect("test").BigDB; } }

	/// <summary>Reads a record from the server stand-in (it answers on the next frame).</summary>
	public static DatabaseObject Read (string table, string key)
	{
		DatabaseObject found = null;
		Server.Load(table, key, o => found = o);
		// The Load callback runs on the next frame, so without this frame the result would still
		// be null.
		Host.Frame();
		return found;
	}

	public static void Write (string table, string key, DatabaseObject o)
	{
		// The frame lets the write land before a following Read.
		Server.CreateObject(table, key, o, null);
		Host.Frame();
	}

	/// <summary>
	/// GameObject.Find returns null when "PlayScreen" has not been loaded, so this then throws a
	/// NullReferenceException.
	/// </summary>
	public static ServerController Controller { get { return GameObject.Find("ServerController").GetComponent<ServerController>(); } }
}

public class BaseSceneTests
{
	/// <summary>
	/// Server records in "PlayerLevel" and "Bases" are keyed by this device id.
	/// </summary>
	static string Me { get { return SystemInfo.deviceUniqueIdentifier; } }

	/// <summary>
	/// PlayScreen is loaded first so that its ServerController exists when the editor scene starts.
	/// The 0.5 s of game time lets the scene's start-up and the server's next-frame answers
	/// complete.
	/// </summary>
	static ServerController Start (MPTutorialStep.TutorialAction[] tutorial = null)
	{
		BaseScene.Register(tutorial);
		Host.Load("PlayScreen");
		Host.Load("MP Editor");
		Host.Run(0.5f);
		return BaseScene.Controller;
	}

	[Fact]
	public void FirstStartShieldsTheBaseAndSavesIt()
	{
		TestKit.Fresh();
		PlayerIO.Clear();
		Start();
		Assert.Equal(1, PlayerPrefs.GetInt("MPFirstStart"));
		DatabaseObject player = BaseScene.Read("PlayerLevel", Me), baseObj = BaseScene.Read("Bases", Me);
		Assert.True(player.GetBool("isShielded") && player.GetBool("isOnline"));
		// The shield lasts 72 hours, with a tolerance of ±0.1 h (six minutes) for the time the
		// test takes.
		Assert.InRange((player.GetDateTime("ShieldEndTime") - DateTime.UtcNow).TotalHours, 71.9, 72.1);
		Assert.Equal(2, baseObj.GetInt("Objects"));
		Assert.Equal(1, baseObj.GetInt("Actors"));
		GameObject camera = GameObject.FindGameObjectWithTag("HUDCamera");
		GameObject ui = GameObject.Find("MPEditorHUD").transform.parent.gameObject;
		Assert.Same(camera.transform, ui.transform.parent);
		Assert.Same(camera.GetComponent<Camera>(), ui.GetComponentInChildren<UIAnchor>().uiCamera);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ALaterStartSpawnsTheSavedBaseInsteadOfThePlaceholdersAndWarnsOfARaid()
	{
		TestKit.Fresh();
		PlayerIO.Clear();
		PlayerPrefs.SetInt("MPtutorialComplete", 1);
		Start();
		DatabaseObject player = BaseScene.Read("PlayerLevel", Me);
		player.Set("isBeingAttacked", true);
		player.Set("AttackTimeStart", DateTime.UtcNow);
		player.Set("DefenseVictory", 2);
		player.Set("PlayerLevel", 2);
		// The stored level 2 is shown as "3" by the HUD, while the XP of 7 is shown over the 25 of
		// a level, which gives "3 7/25".
		player.Set("PlayerXP", 7);
		player.Save();
		Host.Frame();
		// The record changed above is what the second start reads.
		TestKit.Restart();
		ServerController server = Start();
		// Skip(1) drops the Buildings root itself, because GetComponentsInChildren includes the
		// object's own Transform.
		Assert.Equal(new[] { "Tower(Clone)", "Rock(Clone)" }, GameObject.Find("Buildings").GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name));
		Assert.Equal(new Vector3(5, 0, 0), GameObject.Find("Rock(Clone)").transform.position);
		Assert.Equal("Guardian(Clone)", GameObject.Find("Enemies").GetComponentsInChildren<TimeGuardianEnemy>().Single().name);
		Assert.True(server.isShielded);
		Assert.Contains(Host.Log, l => l.EndsWith("raids held off: 2"));
		// Right after the start no raid warning is shown yet. After 4 more seconds it sits under
		// the HUD camera and the attack flag has been cleared.
		Assert.Null(GameObject.Find("BeingRaided(Clone)"));
		MPHUDManager hud = GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>();
		Assert.Equal("3 7/25", hud.levelLabel.text + " " + hud.xpLabel.text);
		Host.Run(4f);
		Transform camera = GameObject.FindGameObjectWithTag("HUDCamera").transform;
		Transform warning = camera.GetComponentsInChildren<Transform>().Single(t => t.name == "BeingRaided(Clone)");
		Assert.Same(camera, warning.parent);
		Assert.Same(camera.GetComponent<Camera>(), warning.GetComponentInChildren<UIAnchor>().uiCamera);
		Assert.False(server.isBeingAttacked);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ReturningToTheEditorSavesTheBaseWithoutItsClearedPlaceholders()
	{
		TestKit.Fresh();
		PlayerIO.Clear();
		PlayerPrefs.SetInt("MPtutorialComplete", 1);
		Start();
		// Each round trip must still save exactly 1 actor, so the cleared placeholder is never
		// counted again next to the spawned guardian.
		for(int i = 0; i < 3; i++)
		{
			Host.Load("PlayScreen");
			Host.Load("MP Editor");
			Host.Run(0.5f);
			Assert.Equal(1, BaseScene.Read("Bases", Me).GetInt("Actors"));
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AResumeAfter30SecondsResetsTheTutorialAndReloadsAndAShorterOneSaves()
	{
		TestKit.Fresh();
		PlayerIO.Clear();
		Start();
		TestKit.Restart();
		// The first start saves a base, and the second start runs with a one-step tutorial, which
		// is the state that a long absence resets.
		Start(new[] { MPTutorialStep.TutorialAction.Next });
		MPManager manager = UnityEngine.Object.FindObjectOfType(typeof(MPManager)) as MPManager;
		System.Reflection.FieldInfo last = typeof(MPManager).GetField("_lastTimePlayed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		foreach(int away in new[] { 10, 45 })
		{
			BaseScene.Write("Bases", Me, new DatabaseObject());
			Host.Pause(true);
			// Pausing alone saves the base again, turning the emptied record back into 2 objects.
			Assert.Equal(2, BaseScene.Read("Bases", Me).GetInt("Objects"));
			// The record is emptied again so that only the resume decides what is in it
			// afterwards.
			BaseScene.Write("Bases", Me, new DatabaseObject());
			last.SetValue(manager, DateTime.UtcNow.AddSeconds(-away));	// the pause began this long ago
			Time.timeScale = 0;
			Host.Pause(false);
			Host.Frame();
			// For away = 10 (under 30 s) the resume saves the base, giving 2 objects. For away =
			// 45 it does not save, leaving 0, and resets the tutorial and reloads instead.
			Assert.Equal(away < 30 ? 2 : 0, BaseScene.Read("Bases", Me).GetInt("Objects"));
		}
		// The timeScale of 0 set before resuming must have been put back to 1.
		Assert.Equal(1f, Time.timeScale);
		Assert.False(MPTutorialManager.hasStarted);
		Assert.Equal(0, PlayerPrefs.GetInt("MPtutorialhasStarted") + PlayerPrefs.GetInt("MPFirstStart"));
		// After the reload the game is back in PlayScreen with no tutorial manager.
		Host.Run(0.5f);
		Assert.Equal("PlayScreen", Application.loadedLevelName);
		Assert.Null(GameObject.Find("MPTutorialManager"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheAdShownAtTheEditorsStartIsNotTakenForTimeAway()
	{
		TestKit.Fresh();
		PlayerIO.Clear();
		PlayerPrefs.SetInt("MPtutorialComplete", 1);
		BaseScene.Register();
		Host.Load("PlayScreen");
		// showAd is set on the controller before the editor loads, so the interstitial comes up at
		// the editor's start.
		BaseScene.Controller.showAd = true;
		Host.Load("MP Editor");
		Host.Run(0.5f);
		Assert.Equal(new[] { "showInterstitial Menu" }, ChartboostAndroid.told);
		Host.Pause(true);
		typeof(MPManager).GetField("_lastTimePlayed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.SetValue(UnityEngine.Object.FindObjectOfType(typeof(MPManager)), DateTime.UtcNow.AddSeconds(-45));	// the ad was watched 45 s
		Host.Pause(false);
		// Unlike the plain resume, 45 s spent on the ad leaves the editor loaded.
		Host.Run(0.5f);
		Assert.Equal("MP Editor", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}
}
