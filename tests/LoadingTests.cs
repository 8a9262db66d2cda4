// Tests of scene loading: behind the loading screen with the music fade, the MP editor loads and the load events.
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using Xunit;

public class LoadingTests
{
	/// <summary>
	/// The order matters. Game registers the scenes in this order, and it gives the index the load
	/// events use (4 is Blank). The theory's result string also lists markers in this order.
	/// </summary>
	static readonly string[] Levels = { "Level 1-1", "Level 1-2", "MP Editor", "SquadSetup", "Blank" };

	// The game's prefabs and scenes; each scene holds one object named "In <scene>".
	static void Game()
	{
		// The Music tag lets Music() find the source whose volume the fades change.
		Host.Prefab("BackgroundMusic", b => { b.tag = "Music"; b.AddComponent<AudioSource>(); b.AddComponent<MusicManager>(); });
		Host.Prefab("UI/LoadingUI", u => {
			u.AddComponent<LoadingUIManager>();
			u.AddComponent<LevelLoader>();
			// LoadingUIManager writes its progress into this child, which the test finds by name.
			new GameObject("PercentageLabel", typeof(UILabel)).transform.parent = u.transform;
		});
		// The tutorial prefab starts inactive; the video test checks that it ends up active.
		Host.Prefab("Tutorial/TutorialManager", t => { t.AddComponent<TutorialManager>(); t.SetActive(false); });
		// n is a copy made for each iteration, so each scene lambda names its own scene and not
		// the last one.
		foreach (string name in Levels) { string n = name; Host.Scene(n, () => new GameObject("In " + n)); }
	}

	static AudioSource Music() { return GameObject.FindWithTag("Music").audio; }

	[Fact]
	public void LoadingScreenLoadsTheSceneWhileTheMusicFadesAndPlainLoadWaitsForSilence()
	{
		TestKit.Fresh();
		Game();
		Host.Load("Level 1-1");
		// Only the Instance access matters here, as it makes the GameManager exist before the
		// loads; the ToString result is dropped.
		GameManager.Instance.ToString();
		Host.Run(0.1f);

		// true asks for the loading screen, which appears at once, before any frame runs.
		LoadManager.Instance.LoadScene("Level 1-2", true);
		Assert.NotNull(GameObject.Find("LoadingUI"));
		Host.Frame();
		Assert.Equal("0%\nLoading", GameObject.Find("PercentageLabel").GetComponent<UILabel>().text);
		Assert.True(Music().volume < 1f);
		// Within 0.04 s the new scene is in and the loading screen is gone; the music is back at
		// full volume 0.2 s later.
		Host.Run(0.04f);
		Assert.Equal("Level 1-2", Application.loadedLevelName);
		Assert.Null(GameObject.Find("LoadingUI"));
		Host.Run(0.2f);
		Assert.Equal(1f, Music().volume);

		// Without the loading screen, the load waits for the music to fade. After 0.5 s the volume
		// is 0.5, as with a linear one-second fade, and the old scene is still loaded. By 1.02 s
		// the new scene is in, and one second later the music is at 1 again.
		LoadManager.Instance.LoadScene("Level 1-1");
		Host.Run(0.5f);
		Assert.Equal(0.5f, Music().volume, 3);
		Assert.Equal("Level 1-2", Application.loadedLevelName);
		Host.Run(0.52f);
		Assert.Equal("Level 1-1", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("In Level 1-1"));
		Host.Run(1f);
		Assert.Equal(1f, Music().volume, 3);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AskingAgainForTheSceneBeingLoadedOrJustLoadedIsIgnored()
	{
		TestKit.Fresh();
		Game();
		Host.Load("Level 1-1");
		GameManager.Instance.ToString();
		int loads = 0;
		// Re-registers Level 1-2 with a counter so repeated requests can be counted.
		Host.Scene("Level 1-2", () => { loads++; new GameObject("In Level 1-2"); });
		LoadManager.Instance.LoadScene("Level 1-2", true);
		Host.Frame();
		// A request for the scene that is still loading is ignored: loads stays 1.
		LoadManager.Instance.LoadScene("Level 1-2", true);
		Host.Run(1f);
		Assert.Equal(1, loads);
		// A request for the scene that has just loaded shows no loading screen and loads nothing,
		// and the music keeps its full volume.
		LoadManager.Instance.LoadScene("Level 1-2", true);
		Assert.Null(GameObject.Find("LoadingUI"));
		Host.Run(1f);
		Assert.Equal(1, loads);
		Assert.Equal(1f, Music().volume);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MpEditorLoadsFetchTheSavedBaseOnFirstStart()
	{
		TestKit.Fresh();
		PlayerIO.Clear();
		DatabaseObject record = new DatabaseObject();
		record.Set("GoldCurrencyLost", 7);
		// Stores GoldCurrencyLost 7 under this device's id. The frame lets the create finish
		// before the game starts.
		PlayerIO.Connect("").BigDB.CreateObject("PlayerLevel", SystemInfo.deviceUniqueIdentifier, record, null);
		Host.Frame();
		Game();
		Host.Scene("Menu", () => new GameObject("ServerController", typeof(ServerController)));
		Host.Load("Menu");
		GameManager.Instance.ToString();
		PlayerPrefs.SetInt("MPFirstStart", 1);
		ServerController server = GameObject.Find("ServerController").GetComponent<ServerController>();

		LoadManager.Instance.ReloadMPEditor();
		Host.Run(0.1f);
		Assert.Equal("MP Editor", Application.loadedLevelName);
		// goldStolen 7 shows the saved record was fetched when the editor loaded.
		Assert.Equal(7, server.goldStolen);
		// Reset so the 7 at the later check can only come from a new fetch.
		server.goldStolen = 0;
		LoadManager.Instance.LoadSceneAndMPLevel();
		Host.Run(0.1f);
		Assert.Equal("SquadSetup", Application.loadedLevelName);
		LoadManager.Instance.LoadSceneAndMPEditor();
		Host.Run(0.1f);
		Assert.Equal("MP Editor", Application.loadedLevelName);
		Assert.Equal(7, server.goldStolen);
		LoadManager.Instance.ReloadMPEditor();
		Host.Run(0.1f);
		Assert.Equal("MP Editor", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
		PlayerIO.Clear();
	}

	// levelIndex 4 is "Blank"; 5 is past the five scenes.
	[Theory]
	[InlineData(false, "Level 1-2", 4, "In Blank")]
	[InlineData(false, "Level 1-2", 5, "In Level 1-1")]
	[InlineData(true, "Level 1-2", 4, "In Level 1-1,In Level 1-2,In Blank")]
	[InlineData(true, "Level 1-2", 5, "In Level 1-1")]
	public void LoadEventsLoadByNameThenByIndexAndNothingPastTheSceneCount(bool additive, string name, int index, string present)
	{
		// Non-additive with index 4 ends with only Blank, as the index load replaces the named
		// one. Additive with index 4 adds Level 1-2 and Blank beside Level 1-1. Index 5 leaves
		// only Level 1-1, so an index past the scene count stops the name load too.
		TestKit.Fresh();
		Game();
		Host.Load("Level 1-1");
		USSequencer seq = new GameObject("Sequence").AddComponent<USSequencer>();
		// A one-second sequence; the 0.1 s run is enough for the load event to have fired.
		seq.Duration = 1f;
		GameObject go = new GameObject("Load");
		go.transform.parent = seq.transform;
		if (additive) { USLoadLevelAdditiveEvent e = go.AddComponent<USLoadLevelAdditiveEvent>(); e.levelName = name; e.levelIndex = index; }
		else { USLoadLevelEvent e = go.AddComponent<USLoadLevelEvent>(); e.levelName = name; e.levelIndex = index; }
		seq.Play();
		Host.Run(0.1f);
		// Joins the "In <scene>" markers still present, in Levels order, with commas.
		Assert.Equal(present, string.Join(",", Levels.Select(l => "In " + l).Where(n => GameObject.Find(n) != null)));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FinishedVideoSwitchesTheTutorialOnAndLoadsTheFirstLevel()
	{
		TestKit.Fresh();
		Game();
		Host.Scene("Intro", () => {
			GameObject video = new GameObject("Video", typeof(IYoutubeDelegate));
			video.AddComponent<IYoutubeDemo>().m_youtubeDel = video.GetComponent<IYoutubeDelegate>();
		});
		Host.Load("Intro");
		// At 4.9 s the video is still playing. By 5.1 s it has finished, the tutorial is active
		// and Level 1-1 is loaded.
		Host.Run(4.9f);
		Assert.Equal("Intro", Application.loadedLevelName);
		Host.Run(0.2f);
		Assert.True(GameManager.Instance.m_TutorialManager.activeSelf);
		Assert.Equal("Level 1-1", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}
}
