using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PlayerIOClient;
using NTPMP;

/// <summary>
/// The link to the game server, kept across loads as "ServerController". Under the device id it keeps
/// the player's record (table "PlayerLevel") and base (table "Bases": the buildings, obstacles and
/// guardians with their level, upgrade, production and construction state). It also finds the base
/// to raid, reports the raid to its owner and answers the leaderboards.
/// </summary>
public class ServerController : MonoBehaviour {
	
	public bool isRaiding;
	public bool showAd;
	public bool isBeingAttacked;
	public bool isShielded;
	public DateTime shieldEndTime;
	public int rankedSkill;
	
	public string RaidingKey = string.Empty;
	public int RaidingLevel;
	public string RaidinguserName = string.Empty;
	public string userName = string.Empty;
	
	// Loot a raid can win from the raided base, and loot raiders took from ours while we were away.
	public int DMCanWin;
	public int GoldCanWin;
	public int DMStolen;
	public int goldStolen;
	
	public Client m_Client;
	
	private static ServerController instance;
	
	// The base last read from or saved to the server, and whose it is.
	private List<LevelObjDatabase> m_Objects = new List<LevelObjDatabase>();
	private List<LevelActorDatabase> m_Actors = new List<LevelActorDatabase>();
	private string m_BaseKey;
	private bool retrieving;
	private bool spawnPending;
	
	private string Me { get { return SystemInfo.deviceUniqueIdentifier; } }
	
	void Awake () {
		// A scene that holds the controller may be loaded again; the first one is kept.
		if(instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		m_Client = PlayerIO.Connect(Me);
	}
	
	public static bool CheckInternet ()
	{
		return PlayerIO.Reachable;
	}
	
	/// <summary>
	/// Flags the raided base as under attack (with the time the raid began) or no longer so.
	/// </summary>
	public void ReportRaiderAttacked (bool attacked)
	{
		if(RaidingKey == string.Empty || RaidingKey == "FakeAccount")
			return;
		m_Client.BigDB.Load("PlayerLevel", RaidingKey, delegate(DatabaseObject value) {
			if(value == null)
				return;
			value.Set("isBeingAttacked", attacked);
			if(attacked)
				value.Set("AttackTimeStart", DateTime.UtcNow);
			value.Save();
		});
	}
	
	public void SaveBuildingsAndWait (bool online, bool newBase)
	{
		SaveBuildingsAndActors(online, newBase, true);
	}
	
	/// <summary>
	/// Saves the base as it stands in the editor; when the editor is gone (the scene being torn down)
	/// the base last known is saved. newBase: the scene holds a new base, so the player's record starts
	/// afresh with it. online and wait are the callers' state: the online flag itself is written by
	/// SaveOnlineStatus, and the server takes the requests in order, so a later retrieval sees this save.
	/// </summary>
	public void SaveBuildingsAndActors (bool online, bool newBase, bool wait)
	{
		// While our base is still on its way, the editor holds only the scene's placeholders.
		if(spawnPending)
			return;
		GatherBase();
		if(m_BaseKey != Me)
			return;
		
		DatabaseObject baseObj = new DatabaseObject();
		baseObj.Set("Objects", m_Objects.Count);
		for(int i = 0; i < m_Objects.Count; i++)
			m_Objects[i].Save(baseObj, "B" + i);
		baseObj.Set("Actors", m_Actors.Count);
		for(int i = 0; i < m_Actors.Count; i++)
			m_Actors[i].Save(baseObj, "A" + i);
		m_Client.BigDB.CreateObject("Bases", Me, baseObj, null);
		
		if(newBase)
		{
			DatabaseObject player = new DatabaseObject();
			player.Set("RankedSkill", 0);
			rankedSkill = 0;
			m_Client.BigDB.CreateObject("PlayerLevel", Me, player, null);
		}
	}
	
	private void GatherBase ()
	{
		GameObject buildings = GameObject.Find("Buildings");
		GameObject enemies = GameObject.Find("Enemies");
		if(Application.loadedLevelName != "MP Editor" || buildings == null || enemies == null)
			return;
		
		m_Objects.Clear();
		m_Actors.Clear();
		foreach(MPEStructureItem item in buildings.GetComponentsInChildren<MPEStructureItem>())
			AddObject(new LevelObjDatabase(item.prefabPath, item.gameObject));
		foreach(MPEObstacle item in buildings.GetComponentsInChildren<MPEObstacle>())
			AddObject(new LevelObjDatabase(item.prefabPath, item.gameObject));
		foreach(TimeGuardianEnemy item in enemies.GetComponentsInChildren<TimeGuardianEnemy>())
			m_Actors.Add(new LevelActorDatabase(item.prefabPath, item.transform));
		m_BaseKey = Me;
	}
	
	private void AddObject (LevelObjDatabase obj)
	{
		// A building replaced by its upgrade this frame stays until the frame ends: the later one at a
		// spot is the one kept.
		m_Objects.RemoveAll(o => o.position == obj.position);
		m_Objects.Add(obj);
	}
	
	/// <summary>
	/// Writes whether the player is in the game; in the editor the base is saved too (on the next frame),
	/// so progress such as a finished upgrade is kept.
	/// </summary>
	public void SaveOnlineStatus (bool online)
	{
		m_Client.BigDB.LoadOrCreate("PlayerLevel", Me, delegate(DatabaseObject value) {
			value.Set("isOnline", online);
			value.Save();
		});
		if(Application.loadedLevelName == "MP Editor")
			StartCoroutine(SaveBaseNextFrame(online));
	}
	
	// Objects destroyed this frame (placeholders cleared, a building replaced by its upgrade) are gone
	// by the next one.
	private IEnumerator SaveBaseNextFrame (bool online)
	{
		yield return null;
		SaveBuildingsAndActors(online, false, false);
	}
	
	public void SavePlayerInfo ()
	{
		GameObject statsObj = GameObject.Find("PlayerStats");
		PlayerLevelCollection stats = statsObj != null ? statsObj.GetComponent<PlayerLevelCollection>() : null;
		bool hasStats = stats != null;
		int level = hasStats ? stats.PlayerLevel : 0;
		int xp = hasStats ? stats.PlayerCurrentXP : 0;
		int tmLevel = hasStats ? stats.TMLevel : 0;
		
		m_Client.BigDB.LoadOrCreate("PlayerLevel", Me, delegate(DatabaseObject value) {
			value.Set("UserName", userName);
			value.Set("isShielded", isShielded);
			value.Set("ShieldEndTime", shieldEndTime);
			if(hasStats)
			{
				value.Set("PlayerLevel", level);
				value.Set("PlayerXP", xp);
				value.Set("TMLevel", tmLevel);
			}
			// Trophies are changed on the server by raids, so only a missing count is written.
			if(!value.Contains("RankedSkill"))
				value.Set("RankedSkill", rankedSkill);
			value.Save();
		});
	}
	
	/// <summary>
	/// Reads the player's record back: name, trophies, shield (cleared once it has run out), whether a
	/// raid is under way, and the player's level into "PlayerStats".
	/// </summary>
	public void RetrievePlayerInfo ()
	{
		GameObject statsObj = GameObject.Find("PlayerStats");
		m_Client.BigDB.Load("PlayerLevel", Me, delegate(DatabaseObject value) {
			if(value == null)
				return;
			userName = value.GetString("UserName") ?? string.Empty;
			rankedSkill = value.GetInt("RankedSkill");
			shieldEndTime = value.GetDateTime("ShieldEndTime");
			isShielded = value.GetBool("isShielded") && shieldEndTime > DateTime.UtcNow;
			isBeingAttacked = value.GetBool("isBeingAttacked");
			if(statsObj != null && value.Contains("PlayerLevel"))
			{
				PlayerLevelCollection stats = statsObj.GetComponent<PlayerLevelCollection>();
				stats.PlayerLevel = value.GetInt("PlayerLevel");
				stats.PlayerCurrentXP = value.GetInt("PlayerXP");
				stats.TMLevel = value.GetInt("TMLevel");
			}
			if(Application.loadedLevelName == "MP Editor")
				GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>().UpdatePlayerInfo();
		});
	}
	
	/// <summary>
	/// Reads the base stored under key. For our own base the loot raiders took is read first; for
	/// another's, its owner's name and time machine level.
	/// </summary>
	public void RetrieveActorsAndBuildings (string key)
	{
		retrieving = true;
		m_Client.BigDB.Load("PlayerLevel", key, delegate(DatabaseObject player) {
			if(player != null && key == Me)
			{
				goldStolen = player.GetInt("GoldCurrencyLost");
				DMStolen = player.GetInt("DMCurrencyLost");
			}
			else if(player != null)
			{
				RaidingLevel = player.GetInt("TMLevel");
				RaidinguserName = player.GetString("UserName") ?? string.Empty;
			}
			m_Client.BigDB.Load("Bases", key, delegate(DatabaseObject baseObj) {
				retrieving = false;
				m_Objects.Clear();
				m_Actors.Clear();
				m_BaseKey = key;
				if(baseObj != null)
				{
					for(int i = 0; i < baseObj.GetInt("Objects"); i++)
					{
						LevelObjDatabase obj = new LevelObjDatabase();
						obj.Load(baseObj, "B" + i);
						m_Objects.Add(obj);
					}
					for(int i = 0; i < baseObj.GetInt("Actors"); i++)
					{
						LevelActorDatabase actor = new LevelActorDatabase();
						actor.Load(baseObj, "A" + i);
						m_Actors.Add(actor);
					}
				}
				if(spawnPending)
					Spawn();
			});
		});
	}
	
	/// <summary>
	/// In the editor, spawns our base (once it has been read); in a raid, finds the base to raid and
	/// spawns that.
	/// </summary>
	public void SpawnBuildingsAndActors ()
	{
		if(Application.loadedLevelName != "MP Editor")
		{
			FindOpponent();
			return;
		}
		if(m_BaseKey == Me && !retrieving)
		{
			Spawn();
			return;
		}
		spawnPending = true;
		if(!retrieving)
			RetrieveActorsAndBuildings(Me);
	}
	
	/// <summary>
	/// The opponent is the player nearest in trophies whose base is open to a raid: not online, not
	/// shielded and not already under attack. With none, the server's practice base "FakeAccount".
	/// </summary>
	private void FindOpponent ()
	{
		spawnPending = true;
		m_Client.BigDB.LoadRange("PlayerLevel", "RankedSkill", 100, delegate(DatabaseObject[] players) {
			DatabaseObject best = null;
			foreach(DatabaseObject p in players)
			{
				if(p.Key == Me || p.GetBool("isOnline") || p.GetBool("isBeingAttacked")
					|| (p.GetBool("isShielded") && p.GetDateTime("ShieldEndTime") > DateTime.UtcNow))
					continue;
				if(best == null || Math.Abs(p.GetInt("RankedSkill") - rankedSkill) < Math.Abs(best.GetInt("RankedSkill") - rankedSkill))
					best = p;
			}
			RaidingKey = best != null ? best.Key : "FakeAccount";
			isRaiding = true;
			ReportRaiderAttacked(true);
			RetrieveActorsAndBuildings(RaidingKey);
		});
	}
	
	private void Spawn ()
	{
		spawnPending = false;
		GameObject buildings = GameObject.Find("Buildings");
		GameObject enemies = GameObject.Find("Enemies");
		if(buildings == null || enemies == null)
			return;
		foreach(LevelObjDatabase obj in m_Objects)
			obj.Spawn(buildings.transform);
		foreach(LevelActorDatabase actor in m_Actors)
			actor.Spawn(enemies.transform);
		if(Application.loadedLevelName != "MP Editor")
			StartCoroutine(CountLoot());
	}
	
	/// <summary>
	/// Once the raided base's collectors have caught up on their production, what they hold is the
	/// loot the raid can win.
	/// </summary>
	private IEnumerator CountLoot ()
	{
		yield return new WaitForSeconds(0.5f);
		DMCanWin = 0;
		GoldCanWin = 0;
		foreach(ProductionCollection p in GameObject.Find("Buildings").GetComponentsInChildren<ProductionCollection>())
		{
			if(p.pType != ProductionCollection.ProductionType.Gold)
				DMCanWin += p.currentProductionValue;
			if(p.pType != ProductionCollection.ProductionType.DM)
				GoldCanWin += p.currentProductionValue;
		}
	}
	
	public void DisplayAttackedTimes ()
	{
		m_Client.BigDB.Load("PlayerLevel", Me, delegate(DatabaseObject value) {
			if(value != null && value.Contains("AttackTimeStart"))
				Debug.Log("Base last raided " + value.GetDateTime("AttackTimeStart") + ", raids held off: " + value.GetInt("DefenseVictory"));
		});
	}
	
	/// <summary>
	/// Brings the player's record up to date (called as a mission starts).
	/// </summary>
	public void UpdateDatabase ()
	{
		SavePlayerInfo();
	}
	
	/// <summary>
	/// Called by each collector once it has taken off the stolen loot: the server's count of lost loot
	/// is cleared so it is not taken again at the next start.
	/// </summary>
	public void UpdateLootStolen ()
	{
		m_Client.BigDB.Load("PlayerLevel", Me, delegate(DatabaseObject value) {
			if(value == null)
				return;
			value.Set("GoldCurrencyLost", 0);
			value.Set("DMCurrencyLost", 0);
			value.Save();
		});
	}
	
	/// <summary>
	/// Trophies won (or lost, negative) by a player of skill against one of oppSkill: the Elo rule with
	/// a factor of 32, e.g. +16 / -16 between equals.
	/// </summary>
	public int GetTrophyChange (int skill, int oppSkill, bool won)
	{
		float expected = 1f / (1f + Mathf.Pow(10f, (oppSkill - skill) / 400f));
		return Mathf.RoundToInt(32f * ((won ? 1f : 0f) - expected));
	}
	
	public void GetTopPlayers (LeaderboardManager.LeaderBoardEvent callback)
	{
		if(!CheckInternet())
		{
			callback(false, new List<DBPlayer>());
			return;
		}
		m_Client.BigDB.LoadRange("PlayerLevel", "RankedSkill", 100, delegate(DatabaseObject[] players) {
			callback(true, ToPlayers(players));
		});
	}
	
	/// <summary>
	/// The records stored under the friends' ids, most trophies first.
	/// </summary>
	public void GetFriends (LeaderboardManager.LeaderBoardEvent callback, List<string> ids)
	{
		if(!CheckInternet())
		{
			callback(false, new List<DBPlayer>());
			return;
		}
		m_Client.BigDB.LoadKeys("PlayerLevel", ids.ToArray(), delegate(DatabaseObject[] players) {
			List<DBPlayer> friends = ToPlayers(players);
			friends.Sort((a, b) => b.rankedSkill.CompareTo(a.rankedSkill));
			callback(true, friends);
		});
	}
	
	private List<DBPlayer> ToPlayers (DatabaseObject[] players)
	{
		List<DBPlayer> list = new List<DBPlayer>();
		foreach(DatabaseObject p in players)
		{
			if(p == null)
				continue;
			DBPlayer player = new DBPlayer();
			player.userName = p.GetString("UserName") ?? string.Empty;
			player.rankedSkill = p.GetInt("RankedSkill");
			player.level = p.GetInt("PlayerLevel") + 1;
			list.Add(player);
		}
		return list;
	}
}
