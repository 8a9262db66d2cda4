/*
 * Runs a multiplayer base scene in one of two modes picked by isEditor: editing the player's own
 * base, or raiding another base. Start removes any spawned buildings, enemies and obstacles, then
 * has the ServerController object respawn saved buildings and actors and load player info. On an
 * edit-mode first start it instead grants a three-day shield and saves. Coroutines poll the
 * connection, show a being-raided warning and advance the tutorial. Pausing, resuming and
 * destruction save or clear state through ServerController, and resuming after a long absence
 * reloads PlayScreen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NTPMP;

public class MPManager : MonoBehaviour {
	
	public enum Weapons {PurpleLaser, BlueLaser, RedLaser, OrangeLaser, Shotgun, PlasmaCannon, GatlingLaser, Shurikenator, ThorsHammer, DragonFire, SilentButDeadly};
	
	/// <summary>
	/// Cached by WaitAndCheckRaided; the other methods look ServerController up again each time.
	/// </summary>
	private ServerController m_Database;
	
	public List<LevelActorDatabase> m_Actors = new List<LevelActorDatabase>();
	public List<LevelObjDatabase> m_LevelObjects = new List<LevelObjDatabase>();
	
	public bool hasLoadedDB;
	
	/// <summary>
	/// Selects edit mode (true) or raid mode (false) for every branch below.
	/// </summary>
	public bool isEditor;
	/// <summary>
	/// Set when Start shows an interstitial, so the resume that follows the ad is not counted as
	/// time away.
	/// </summary>
	private bool showingAd;
	public GameObject EditorUI;
	
	public string RaidName = string.Empty;
	
	/// <summary>
	/// Stamped on each pause and compared on resume to measure the absence.
	/// </summary>
	private System.DateTime _lastTimePlayed = System.DateTime.UtcNow;
	
	/// <summary>
	/// Once a reload has begun, later pauses skip the edit-mode save.
	/// </summary>
	private bool isReloading;
	
	/// <summary>
	/// Obstacles are searched under the Buildings root, not a root of their own. Both roots must
	/// exist, or GetComponentsInChildren is called on null. Destroy only takes effect at the end of
	/// the frame, so the old objects still exist while the server respawns in the same Start.
	/// </summary>
	private void ClearOldPrefabs()
	{
		GameObject buildingsRoot = GameObject.Find("Buildings");
		GameObject enemiesRoot = GameObject.Find("Enemies");
		
		MPEStructureItem[] buildings = buildingsRoot.GetComponentsInChildren<MPEStructureItem>();
		TimeGuardianEnemy[] enemies = enemiesRoot.GetComponentsInChildren<TimeGuardianEnemy>();
		MPEObstacle[] obstacles = buildingsRoot.GetComponentsInChildren<MPEObstacle>();
		
		for(int i = 0; i < buildings.Length; i ++) 
		{
			Destroy(buildings[i].gameObject);	
		}
		
		for(int i = 0; i < enemies.Length; i ++) 
		{
			Destroy(enemies[i].gameObject);	
		}
		
		for(int i = 0; i < obstacles.Length; i ++) 
		{
			Destroy(obstacles[i].gameObject);	
		}
		
		
	}
	
	/// <summary>
	/// Raid mode clears the raid flag and reports no attack. Edit mode saves buildings and online
	/// status, passing true to both calls only while isRaiding is set.
	/// </summary>
	void OnDestroy(){
		Destroy(EditorUI);
		Resources.UnloadUnusedAssets();
		
		GameObject database = GameObject.Find("ServerController");
		if(!isEditor)
		{
			if(database != null)
			{
				database.GetComponent<ServerController>().isRaiding = false;
				database.GetComponent<ServerController>().ReportRaiderAttacked(false);
			}
		}
		else if(isEditor)
		{
			if(database != null)
			{
				if(!database.GetComponent<ServerController>().isRaiding)
				{
					database.GetComponent<ServerController>().SaveBuildingsAndWait(false, false);
					database.GetComponent<ServerController>().SaveOnlineStatus(false);
				}
				else
				{
					database.GetComponent<ServerController>().SaveBuildingsAndWait(true, false);
					database.GetComponent<ServerController>().SaveOnlineStatus(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Unity accepts this message as a coroutine; bState is true when the app goes to the
	/// background.
	/// </summary>
	IEnumerator OnApplicationPause(bool bState){
		if(bState){
			GameObject database = GameObject.Find("ServerController");
			if(isEditor && ! isReloading)
			{
				
				database.GetComponent<ServerController>().SavePlayerInfo();
				database.GetComponent<ServerController>().SaveBuildingsAndWait(false, false);
				database.GetComponent<ServerController>().SaveOnlineStatus(false);
			}
			_lastTimePlayed = System.DateTime.UtcNow;
		}else {
			
			//First check to see that the app hasn't just displayed the ad
			if(showingAd){
				showingAd = false;
			}
			else
			{
				System.TimeSpan timeAway = System.DateTime.UtcNow - _lastTimePlayed;
				
				Debug.Log("Was away for: "+timeAway+" Total minutes is: "+timeAway.Minutes+" total seconds is: "+timeAway.Seconds);
				
				// The condition amounts to at least 30 whole seconds away. For 45s, Seconds is 45
				// and the scene reloads. For 1m10s, TotalMinutes is above 1 and it reloads. For
				// 20s, neither holds and the short-absence branch saves instead.
				if(timeAway.TotalMinutes >= 1  || timeAway.Seconds >= 30)
				{
					
					// Resets the tutorial's saved progress so it restarts after the reload.
					GameObject tutorial = GameObject.Find("MPTutorialManager");
					if(tutorial){
						MPTutorialManager.hasStarted = false;
						PlayerPrefs.SetInt("MPtutorialhasStarted", 0);
						PlayerPrefs.SetInt("MPFirstStart", 0);
						PlayerPrefs.Save();
						Destroy(tutorial);
					}
					
					isReloading = true;
					// Restores normal time in case the scene was paused before reloading.
					Time.timeScale = 1;
					
					// A raider who has been away long enough gives up the raid and goes offline.
					if(!isEditor)
					{
						GameObject database = GameObject.Find("ServerController");
						database.GetComponent<ServerController>().isRaiding = false;
						database.GetComponent<ServerController>().ReportRaiderAttacked(false);
						database.GetComponent<ServerController>().SaveOnlineStatus(false);
						
					}
					
					LoadManager.Instance.LoadScene("PlayScreen",true);
					
				}else
				{
					GameObject database = GameObject.Find("ServerController");
					// The edit-mode save after a short absence marks the player online again.
					if(isEditor && ! isReloading)
					{
						Debug.Log("Saving");
						database.GetComponent<ServerController>().SavePlayerInfo();
						database.GetComponent<ServerController>().SaveBuildingsAndWait(true, false);
						database.GetComponent<ServerController>().SaveOnlineStatus(true);
					}
					
				
				}
			}
		}
		yield return new WaitForSeconds(1.0f);
	}
	
	/// <summary>
	/// Waits 2 seconds before reading the attack flag, then shows the warning once and clears the
	/// flag so it is not shown again.
	/// </summary>
	IEnumerator WaitAndCheckRaided(){
		
		yield return new WaitForSeconds(2.0f);
		
		m_Database = GameObject.Find("ServerController").GetComponent<ServerController>();
		
		Debug.Log(m_Database.isBeingAttacked +" is BEING ATTACKED!");
		if(m_Database.isBeingAttacked)
		{
			GameObject camera = GameObject.FindGameObjectWithTag("HUDCamera");
			
			GameObject warning = (GameObject)Instantiate(Resources.Load("HUD/BeingRaided"));		
			warning.transform.parent = camera.transform;
			warning.transform.localScale = new Vector3(1,1,1);
			
			// Anchors inside the instantiated prefab are pointed at the HUD camera so they lay out
			// against it.
			UIAnchor[] anchors = warning.GetComponentsInChildren<UIAnchor>();
			
			for(int i = 0; i < anchors.Length; i++) {
					
				anchors[i].uiCamera = camera.GetComponent<Camera>();
			}
			
			m_Database.isBeingAttacked = false;
		}
	}
	
	/// <summary>
	/// After 10 seconds in raid mode, if the tutorial is waiting on its LoadRaid step, it advances
	/// the page and passes 45 to every tower and enemy health setter.
	/// </summary>
	IEnumerator WaitAndDisplayTutorial(){
		
		
		yield return new WaitForSeconds(10.0f);
		
		GameObject tutorial = GameObject.Find("MPTutorialManager");
		if(tutorial != null && tutorial.GetComponent<MPTutorialManager>().GetCurrentStep() != null && 
			tutorial.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.LoadRaid){
			tutorial.GetComponent<MPTutorialManager>().NextPage();
			
			TowerObject[] towers = GameObject.Find("Buildings").GetComponentsInChildren<TowerObject>();
			for(int i = 0; i < towers.Length; i++) {
					
				towers[i].SetHealthMP(45);
			}
			
			TimeGuardianEnemy[] enemies = GameObject.Find("Enemies").GetComponentsInChildren<TimeGuardianEnemy>();
			for(int i = 0; i < enemies.Length; i++) {
					
				enemies[i].SetPortalEnemyHealth(45);
			}
		}
	}
	
	/// <summary>
	/// Loops for the component's lifetime. While offline it shows the warning again every 20
	/// seconds and resets the tutorial each time.
	/// </summary>
	IEnumerator WaitAndCheckInternet (){
		while(true)
		{
			yield return new WaitForSeconds(20.0f);
			if(! ServerController.CheckInternet())
			{
				GameObject tutorial = GameObject.Find("MPTutorialManager");
				
				if(tutorial){
					MPTutorialManager.hasStarted = false;
					PlayerPrefs.SetInt("MPtutorialhasStarted", 0);
					PlayerPrefs.SetInt("MPFirstStart", 0);
					PlayerPrefs.Save();
					Destroy(tutorial);
				}
					
				GameObject.Find("NoInternet").GetComponent<NoInternetManager>().DisplayNoConnectionWarning();
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		// The polling coroutine first checks only after 20 seconds, so the check at the end of
		// Start covers the opening moment.
		StartCoroutine(WaitAndCheckInternet());
		if(isEditor)
		{
			ServerController server = GameObject.Find("ServerController").GetComponent<ServerController>();
			
			// An interstitial plays only if the tutorial is complete and no-ads was not bought.
			// The showAd flag is cleared either way, so each request is consumed once.
			if(server.showAd){
				
				
				int tutorialCompletion = PlayerPrefs.GetInt("MPtutorialComplete");
				
				if(tutorialCompletion == 1 && PlayerPrefs.GetInt("BoughtNoAds") == 0)
				{
					ChartboostAndroid.showInterstitial(CBLocation.Menu);
					showingAd = true;
				}
				server.showAd = false;
			}
			
			EditorUI = (GameObject)Instantiate(Resources.Load("UI/MPEditorUI"));
			GameObject camera = GameObject.FindGameObjectWithTag("HUDCamera");
			
			EditorUI.transform.parent = camera.transform;
			EditorUI.transform.localScale = new Vector3(1,1,1);
			
			UIAnchor[] anchors = EditorUI.GetComponentsInChildren<UIAnchor>();
			
			for(int i = 0; i < anchors.Length; i++) {
					
				anchors[i].uiCamera = camera.GetComponent<Camera>();
			}
			// Lets any child that handles UpdateCurrency refresh its display; children without the
			// method are ignored.
			EditorUI.BroadcastMessage("UpdateCurrency",SendMessageOptions.DontRequireReceiver);
			
		
			GameObject tutorial = GameObject.Find("MPTutorialManager");
			if(tutorial != null && tutorial.GetComponent<MPTutorialManager>().GetCurrentStep() != null && 
				tutorial.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.LoadEditMode){
				tutorial.GetComponent<MPTutorialManager>().NextPage();
			}	
			StartCoroutine(WaitAndCheckRaided());
		}else
		{
			StartCoroutine(WaitAndDisplayTutorial());
		}
		
		// Going offline at start also abandons the tutorial.
		if(!ServerController.CheckInternet())
		{
			GameObject.Find("NoInternet").GetComponent<NoInternetManager>().DisplayNoConnectionWarning();
			
			GameObject tutorial = GameObject.Find("MPTutorialManager");
				
			if(tutorial){
				MPTutorialManager.hasStarted = false;
				PlayerPrefs.SetInt("MPFirstStart", 0);
				PlayerPrefs.SetInt("MPtutorialhasStarted", 0);
				PlayerPrefs.Save();
				Destroy(tutorial);
			}
		}
		
		GameObject database = GameObject.Find("ServerController");
		
		if(isEditor)
		{
			int tutorialCompletion = PlayerPrefs.GetInt("MPtutorialComplete");
			int firstStart = PlayerPrefs.GetInt("MPFirstStart");
			// Runs on the first start, or when the tutorial has neither started nor been
			// completed. MPFirstStart is set to 1 right away, so this path does not repeat once
			// the tutorial has begun or been completed.
			if(firstStart == 0 || ( ! MPTutorialManager.hasStarted && tutorialCompletion == 0)){
				
				Debug.Log("Currently enabling shield again");
				
				PlayerPrefs.SetInt("MPFirstStart", 1);
				PlayerPrefs.Save();
				
				database.GetComponent<ServerController>().isShielded = true;
				// Example: starting at 10:00 UTC gives a shield ending three days later at 10:00
				// UTC.
				database.GetComponent<ServerController>().shieldEndTime = System.DateTime.UtcNow.AddDays(3.0f);
				
				database.GetComponent<ServerController>().SaveBuildingsAndActors(false, true, true);
				database.GetComponent<ServerController>().SavePlayerInfo();
				database.GetComponent<ServerController>().SaveOnlineStatus(true);
			}else {
				
				// Returning players get their saved base rebuilt over an emptied scene.
				ClearOldPrefabs();
				database.GetComponent<ServerController>().DisplayAttackedTimes();
				database.GetComponent<ServerController>().SpawnBuildingsAndActors();
				database.GetComponent<ServerController>().RetrievePlayerInfo();
				database.GetComponent<ServerController>().SaveOnlineStatus(true);
			}
			
		}else{
			
			ClearOldPrefabs();
			database.GetComponent<ServerController>().SpawnBuildingsAndActors();
			Debug.Log("RETRIEVED");
			
			database.GetComponent<ServerController>().RetrievePlayerInfo();
			
			database.GetComponent<ServerController>().SaveOnlineStatus(true);
		}
	}
}
