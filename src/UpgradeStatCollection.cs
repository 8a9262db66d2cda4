/*
 * Tracks a building's level-by-level stats and runs its timed upgrade. Parallel per-level arrays
 * are indexed by currentIndex: SetValuesToCurrentIndex copies one level's entries into private
 * fields, and SetTrueValues pushes health, damage and production figures onto sibling components.
 * Upgrade starts a timer that Update advances each frame, but only in the MP Editor scene and
 * while no construction is in progress. An upgrade can complete by time, by the offline catch-up
 * in CalculateTimePassed or through AutoCompleteUpgrade; completion grants XP, raises the index,
 * logs analytics and saves through the ServerController. When upgradeObj names a prefab, finishing
 * spawns it, hands it the arrays and index through TranferStats, and destroys this object.
 */
using UnityEngine;
using System.Xml.Serialization; 
using System;

public class UpgradeStatCollection : MonoBehaviour {
	
	public enum BuildingType
	{
		Economy,
		Defense,
		Other
	}	
	

	public enum CurrencyCost
	{
		DM,
		Gold
	}
	
	public enum FinishFXSize
	{
		Small,
		Medium,
		Large
	}
	
	/// <summary>
	/// Entry i of each of these arrays is the value for level index i, so they are read in parallel
	/// with currentIndex; Level, Health, Damage, ProductionRate, ProductionCap and RequiredLevel
	/// need an entry for every index up to Level.Length - 1.
	/// </summary>
	[SerializeField]
	public int[] Level;
	[SerializeField]
	public float[] Health;
	/// <summary>
	/// Comparisons multiply this by 60 because localTimer counts seconds.
	/// </summary>
	[SerializeField]
	public int[] TimeToUpgrade; //Changed to minutes
	[SerializeField]
	public int[] XP;
	[SerializeField]
	public int[] Damage;
	[SerializeField]
	public int[] UpgradeCost;
	[SerializeField]
	public int[] ProductionRate;
	[SerializeField]
	public int[] ProductionCap;
	[SerializeField]
	public int[] RequiredLevel;
	[SerializeField]
	public int[] BoostCost;
	
	public MeshRenderer MeshRend;
	public string upgradeObj; 
	
	public GameObject ActiveFX; //FX that is visible when the building has finished the upgrade
	public GameObject PhaseFX; //Shown while upgrading, set to false when the upgrade finishes
	public GameObject Phase_1;
	public GameObject Phase_2;
	public GameObject FinishPhase; //FX object shown every time the upgrade is finished. 
	
	public GameObject upgradeInfoContainer; //GUI for the upgrade
	private UIFilledSprite upgradeBar;
	private UILabel upgradeLabel;
	
	public UpgradeStatCollection.BuildingType bType = UpgradeStatCollection.BuildingType.Defense; //MUST BE SET THROUGHT INSPECTOR
	public UpgradeStatCollection.CurrencyCost cCostType = UpgradeStatCollection.CurrencyCost.Gold; //MUST BE SET THROUGH INSPECTOR
	public UpgradeStatCollection.FinishFXSize fxSize;
	
	/// <summary>
	/// Index into the per-level arrays; at Level.Length - 1 the building is at its top level and
	/// Update stops running upgrade logic.
	/// </summary>
	public int currentIndex = 0;	
	/// <summary>
	/// Set by TranferStats on a freshly spawned replacement; while true, Start and the MP Editor
	/// load branches in Update do not reset or reapply the stats that were handed over.
	/// </summary>
	public bool transfered = false;
	
	/// <summary>
	/// Snapshot of the current level's values, filled by SetValuesToCurrentIndex and read by
	/// SetTrueValues.
	/// </summary>
	private int CurrentLevel;
	private float CurrentHealth;
	private int CurrentTimeToUpgrade;
	private int CurrentXP;
	private int CurrentDamage;
	private int CurrentUpgradeCost;
	private int CurrentRate;
	private int CurrentCap;
	private int CurrentRequire;
	
	
	/// <summary>
	/// Becomes true once the index reaches the last level; nothing in this class sets it back to
	/// false.
	/// </summary>
	private bool maxed = false;
	/// <summary>
	/// Seconds of upgrade progress, advanced by Time.deltaTime in Update and by the offline gap in
	/// CalculateTimePassed, and reset to zero on timed completion, auto-completion or cancel.
	/// </summary>
	private float localTimer = 0f;
	private bool upgrading = false;
	/// <summary>
	/// Raised when an upgrade completes so the cleanup block at the end of Update unfreezes
	/// production, restores meshes and hides FinishPhase, and then cleared there.
	/// </summary>
	private bool finishedUpgrade = false;
	/// <summary>
	/// UTC timestamp set by Upgrade when an upgrade starts, or supplied from outside through
	/// SetLastKnownTime; CalculateTimePassed measures the offline gap from it.
	/// </summary>
	private DateTime lastKnownTime;
	/// <summary>
	/// True only when Start ran in the MP Editor scene; the upgrade timer in Update and
	/// RemoveUpgradeMeshes do nothing without it.
	/// </summary>
	private bool inEditor;
	/// <summary>
	/// Set from outside through IsLoaded after saved state is restored, so Update reapplies the
	/// stored index once and then clears it.
	/// </summary>
	private bool loaded = false;
	private float activeTimer = 0f;
	
	//SFX 
	public AudioSource m_UpgradeSound;
	
	//Boost Index //Measured in minutes and minimum price of the gem multiplier
	private int[] TimeIndex = {4, 60, 120, 180, 240, 480, 720, 960, 1200, 1440, 2880, 4320, 5760, 7200, 8640, 10080}; 
	/// <summary>
	/// Paired by position with TimeIndex above: a remaining time at threshold TimeIndex[i] minutes
	/// is priced at TimeGemMultiplier[i] per minute, so longer waits cost less per minute; both
	/// arrays must keep the same length.
	/// </summary>
	private float[] TimeGemMultiplier = {1f, .330f, .250f, .220f, .2125f, .19375f, .1861f, .1833f, .18166f, .18055f, .1329861f, .1171296f, .109375f, .104583f, .101388f, .099206f};
	
	
	
	private BuildingProduction bProd;
	void Start() {
		// Everything here runs only in the MP Editor scene; elsewhere inEditor stays false and
		// Start leaves FinishPhase, the upgrade panel and bProd unset.
		if(Application.loadedLevelName == "MP Editor") {
			inEditor = true;
			// The finish effect prefab is picked by fxSize and kept inactive until an upgrade
			// completes.
			if(fxSize == FinishFXSize.Small) {
				FinishPhase = Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS01"), gameObject.transform.position, Quaternion.identity)as GameObject;
				FinishPhase.SetActive(false);
			}
			else if (fxSize == FinishFXSize.Medium) {
				FinishPhase = Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS02"), gameObject.transform.position, Quaternion.identity)as GameObject;
				FinishPhase.SetActive(false);
			}
			else if (fxSize == FinishFXSize.Large) {
				FinishPhase = Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS03"), gameObject.transform.position, Quaternion.identity)as GameObject;
				FinishPhase.SetActive(false);
			}
			
			// A building restored from a save or handed stats by TranferStats keeps its index; any
			// other starts at level index 0, and SetValuesToCurrentIndex(0) below rewrites the
			// same fields from index 0.
			if(!loaded && !transfered) {
				CurrentLevel = Level[0];
				CurrentHealth = Health[0];
				CurrentTimeToUpgrade = TimeToUpgrade[0];
				CurrentXP = XP[0];
				CurrentDamage = Damage[0];
				CurrentUpgradeCost = UpgradeCost[1];
				CurrentRate = ProductionRate[0];
				CurrentCap = ProductionCap[0];
				CurrentRequire = RequiredLevel[0];
				
				SetValuesToCurrentIndex(0);
				SetTrueValues(0);
			}
			
			bProd = gameObject.GetComponent<BuildingProduction>();
			// The upgrade panel is spawned per building and parented to it so it follows the
			// building; DisplayUpgradeBar fills its bar and label.
			upgradeInfoContainer = Instantiate(Resources.Load("HUD/UpgradePanel"), gameObject.transform.position, Quaternion.identity) as GameObject;
			upgradeInfoContainer.transform.parent = this.transform;
			upgradeBar = upgradeInfoContainer.GetComponentInChildren<UIFilledSprite>();
			upgradeLabel = upgradeInfoContainer.GetComponentInChildren<UILabel>();
		}		
	}
	
	public bool IsMaxed() 
	{
		return maxed;
	}
	
	public void IsLoaded(bool state) 
	{
		this.loaded = state;
	}
	
	/// <summary>
	/// Returns 1 while upgrading and 0 otherwise, the same integer form in which
	/// BuildingProduction.IsBuilding is compared in this class.
	/// </summary>
	public int IsUpgrading() 
	{
		if(upgrading)
			return 1;
		else 
			return 0;
	}
	
	/// <summary>
	/// Only a state of 1 starts upgrading and hides the mesh when MeshRend is set; any other value
	/// stops it without touching meshes, timer or production freeze. Unlike Upgrade it neither
	/// stamps lastKnownTime nor saves.
	/// </summary>
	public void StartUpgrading(int state) 
	{
		if(state == 1) {
			upgrading = true;
			if(this.MeshRend != null) {
				SetMeshesForUpgrading();
			}
		}
		else
			upgrading = false;
		
	}
	
	public DateTime GrabLatestTime() 
	{
		return lastKnownTime;
	}
	
	void Update () 
	{
		// bProd is fetched here as well because Start only assigns it in the MP Editor scene, and
		// bProd.IsBuilding is needed below.
		if(this.bProd == null) {
			this.bProd = gameObject.GetComponent<BuildingProduction>();
		}
		
		if(this.inEditor && bProd.IsBuilding() != 1) {		
			// Recreates the finish effect if it has been destroyed since Start.
			if(FinishPhase == null) {
			   if(fxSize == FinishFXSize.Small) {
					FinishPhase = Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS01"), gameObject.transform.position, Quaternion.identity)as GameObject;
					FinishPhase.SetActive(false);
				}
				else if (fxSize == FinishFXSize.Medium) {
					FinishPhase = Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS02"), gameObject.transform.position, Quaternion.identity)as GameObject;
					FinishPhase.SetActive(false);
				}
				else if (fxSize == FinishFXSize.Large) {
					FinishPhase = Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS03"), gameObject.transform.position, Quaternion.identity)as GameObject;
					FinishPhase.SetActive(false);
				}
			}
			
			// After a load, an upgrade that was in progress first catches up the offline time,
			// which may complete it, and then the stats for the resulting index are applied.
			if(loaded && upgrading && !transfered) {  
				CalculateTimePassed();
				
				SetValuesToCurrentIndex(currentIndex);
				SetTrueValues(currentIndex); 
				loaded = false;
			}
			else if (loaded && !transfered) {
				SetValuesToCurrentIndex(currentIndex);
				SetTrueValues(currentIndex); 
				
				if(bType == BuildingType.Economy) {
					GameObject sC = GameObject.Find("ServerController");
					gameObject.GetComponent<ProductionCollection>().CalculateTimePassed();
					gameObject.GetComponent<ProductionCollection>().UpdateCollectionStolen(sC.GetComponent<ServerController>());						
					sC.GetComponent<ServerController>().UpdateLootStolen();
				}
				loaded = false;
			}
			
			// At the last level nothing can be upgraded, so the panel is hidden and the rest of
			// Update is skipped; when a completion has just happened, the cleanup below still runs
			// this frame.
			if(currentIndex == Level.Length - 1 && !finishedUpgrade) {
				maxed = true;
				this.upgradeInfoContainer.SetActive(false);
				currentIndex = Level.Length - 1;
				return;
			}
			
			if(upgrading) {		
				// Economy production stays frozen and the collect label is reset on every frame of
				// the upgrade.
				if(bType == BuildingType.Economy) {
					 gameObject.GetComponent<ProductionCollection>().FreezeProduction(true);
					 gameObject.GetComponent<ProductionCollection>().ResetCollectLabel();
				}
				DisplayUpgradeBar();
				localTimer += Time.deltaTime;
				// When FinishPhase exists, completion takes two frames: the first frame past the
				// deadline only shows the effect, then advances the tutorial if its step is
				// FinishSniperTower or, with no tutorial manager, refreshes the selected-building
				// buttons, and returns; the next frame finds the effect active and completes.
				// Without FinishPhase it completes in one frame.
				if(localTimer >= TimeToUpgrade[currentIndex] * 60) {
					if(FinishPhase != null && FinishPhase.activeSelf == false) {
						FinishPhase.transform.position = gameObject.transform.position;
						FinishPhase.SetActive(true);
						
						GameObject MPTutMan = GameObject.Find("MPTutorialManager");
						if(MPTutMan != null) {
							if(MPTutMan.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.FinishSniperTower) {
								MPEController.instance.selectUI.GetComponent<MPESelectedUI>().TutorialUpgradeFinish();						
								MPTutMan.GetComponent<MPTutorialManager>().NextPage();
							}
						}
						else {
							MPEController.instance.selectUI.GetComponent<MPESelectedUI>().UpdateButtonOptions();
						}
						return;
					}
					localTimer = 0f;
					upgrading = false;
					if(this.m_UpgradeSound != null) {
						this.m_UpgradeSound.Play();
					}
					
					finishedUpgrade = true;
					// XP is granted for the level just finished, before the index moves up, so the
					// event names below report the new level.
					GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().AddXP(XP[currentIndex]);
					currentIndex += 1;
					// Economy and Other buildings may be replaced by a different prefab for the
					// new level; Destroy takes effect after the current Update loop, so the rest
					// of this Update still runs on the old object.
					if(bType == BuildingType.Economy || bType == BuildingType.Other) {					
						SetValuesToCurrentIndex(currentIndex);
						SetTrueValues(currentIndex);				
						
						// Event names are chosen by tag; tags other than these three log nothing.
						if(gameObject.tag == "MP_Base") {
							GA.API.Design.NewEvent("MP Upgrade: Waited Time: Time Machine: Level " + Level[currentIndex]);
							FlurryBinding.logEvent("MP Upgrade: Waited Time: Time Machine: Level " + Level[currentIndex], false);
						}
						else if (this.gameObject.tag == "MP_DMCollector") {
							GA.API.Design.NewEvent("MP Upgrade: Waited Time: Harvester: Level " + Level[currentIndex]);
							FlurryBinding.logEvent("MP Upgrade: Waited Time: Harvester: Level " + Level[currentIndex], false);
						} else if (this.gameObject.tag == "MP_GoldCollector") {
							GA.API.Design.NewEvent("MP Upgrade: Waited Time: Mine: Level " + Level[currentIndex]);
							FlurryBinding.logEvent("MP Upgrade: Waited Time: Mine: Level " + Level[currentIndex], false);
						}
						
						LoadNextUpgrade();			
						//Remove the old object when succesfully upgraded;
						if(upgradeObj != string.Empty) {
							Destroy(this.gameObject);
						}
					}
					else if (bType == BuildingType.Defense) {
						SetValuesToCurrentIndex(currentIndex);
						SetTrueValues(currentIndex); 
						
						// OpenBunker_MP is tested first because Bunker_MP is contained in it, so
						// the reverse order would log open bunkers as bunkers.
						if(this.gameObject.name.Contains("OpenBunker_MP")) {
							GA.API.Design.NewEvent("MP Upgrade: Waited Time: OpenBunker: Level " + Level[currentIndex]);
							FlurryBinding.logEvent("MP Upgrade: Waited Time: OpenBunker: Level " + Level[currentIndex], false);
						}
						else if (this.gameObject.name.Contains("Bunker_MP")) {
							GA.API.Design.NewEvent("MP Upgrade: Waited Time: Bunker: Level " + Level[currentIndex]);
							FlurryBinding.logEvent("MP Upgrade: Waited Time: Bunker: Level " + Level[currentIndex], false);
						} else if (this.gameObject.name.Contains("CoveredWoodenTower_MP")) {
							GA.API.Design.NewEvent("MP Upgrade: Waited Time: Sniper Tower: Level " + Level[currentIndex]);
							FlurryBinding.logEvent("MP Upgrade: Waited Time: Sniper Tower: Level " + Level[currentIndex], false);
						}					
					}

					// Online status is saved after every timed completion, whether or not the
					// object was replaced.
					GameObject.Find("ServerController").GetComponent<ServerController>().SaveOnlineStatus(true);
				}
				
			}
			else {
				this.upgradeInfoContainer.SetActive(false);
			}
			
			// Cleanup for any completion: unfreezes economy production, restores the mesh and
			// effects, and hides the finish effect that was shown for it.
			if (finishedUpgrade) {				
				if(bType == BuildingType.Economy) {
					gameObject.GetComponent<ProductionCollection>().FreezeProduction(false);
				}
				
				if(MeshRend != null) {
					RemoveUpgradeMeshes();
				}
				finishedUpgrade = false;
				if(FinishPhase != null) {
					FinishPhase.SetActive(false);	
				}
			}
		}
		else if(bProd.IsBuilding() != 1) {
			if(loaded) {
				SetValuesToCurrentIndex(currentIndex);
				SetTrueValues(currentIndex);
				if(bType == BuildingType.Economy) {
					gameObject.GetComponent<ProductionCollection>().CalculateTimePassed();
				}
				this.loaded = false;	
			}
			RemoveUpgradeMeshes();
		}
	}
	
	public void RequestBoost() 
	{
		// The boost is passed on to ProductionCollection only when the current level value is 4 or
		// more; otherwise the request does nothing.
		if(this.Level[currentIndex] >= 4) {
			ProductionCollection pCollection = this.gameObject.GetComponent<ProductionCollection>();
			if(pCollection != null) {
				pCollection.ApplyBoost();
			}
		}
	}
	
	/// <summary>
	/// Places the remaining minutes between two TimeIndex thresholds and interpolates the
	/// per-minute rate between their multipliers according to how close the remaining time is to
	/// the upper threshold; the result is at least 1.
	/// </summary>
	public int CalculateCost()
	{
		int minimumTime = TimeIndex[0];
		int maximumTime = TimeIndex[1];
		
		float priorMinTimeReq = 0;
		float maxTimeReq = 0f;
		float timeToCalculateFrom = 0f;
		float calculatedTime = 0f;
		float extraReq = 0f;
		float reduxRequired = 0f;
		
		
		timeToCalculateFrom =  TimeToUpgrade[currentIndex]*60 - localTimer;
		calculatedTime = timeToCalculateFrom/60;
		// Each threshold below the remaining time becomes the lower bound with its multiplier, and
		// the first one at or above it becomes the upper bound, after which i = 9999 ends the
		// loop. If the remaining time exceeds every threshold, the upper bound is the last
		// threshold and maxTimeReq stays 0.
		for(int i = 0; i < TimeIndex.Length; i++) {
			if(calculatedTime > TimeIndex[i]) {
				if(i == TimeIndex.Length - 1) {
					maximumTime = TimeIndex[i];
				}
				minimumTime = TimeIndex[i];
				priorMinTimeReq = TimeGemMultiplier[i];
			}
			else if (calculatedTime <= TimeIndex[i]) {
				maximumTime = TimeIndex[i];
				maxTimeReq = TimeGemMultiplier[i];
				i = 9999;
			}
		}
		
		Debug.Log("MIN: " + minimumTime);
		Debug.Log("MAX: " + maximumTime);
		
		// With 90 minutes left the bounds are 60 (.330) and 120 (.250); extraReq = -.08,
		// reduxRequired = 120/90 = 1.333, so extraReq becomes -.06 and the rate .31; 90 × .31 =
		// 27.9, rounded to 28. With 4 minutes or less the lower multiplier is 0, so 2 minutes
		// gives a rate of .5 and a cost of 1.
		extraReq = maxTimeReq - priorMinTimeReq;
		reduxRequired = maximumTime/calculatedTime;
		extraReq /= reduxRequired;
		maxTimeReq -= extraReq;
		calculatedTime *= maxTimeReq;
		if(calculatedTime < 1f) {
			calculatedTime = 1;
		}
		return Mathf.RoundToInt(calculatedTime);
	}
	
	/// <summary>
	/// Finishes the current upgrade at once with the same steps as the timed completion in Update,
	/// but without the sound or the two-frame delay, with Bought Boost event names, and saving
	/// player info and buildings as well as online status. The building must be below its last
	/// level, because Level is read at the raised index.
	/// </summary>
	public void AutoCompleteUpgrade() 
	{
		Debug.Log("Auto complete");
		if(FinishPhase != null) {
			FinishPhase.transform.position = gameObject.transform.position;
			FinishPhase.SetActive(true);
		}
		finishedUpgrade = true;
		upgrading = false;
		
		localTimer = 0f;
		GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().AddXP(XP[currentIndex]);
		currentIndex += 1;
		if(bType == BuildingType.Economy || bType == BuildingType.Other) {					
			SetValuesToCurrentIndex(currentIndex);
			SetTrueValues(currentIndex);	
			
			if(gameObject.tag == "MP_Base") {
				GA.API.Design.NewEvent("MP Upgrade: Bought Boost: Time Machine: Level " + Level[currentIndex]);
				FlurryBinding.logEvent("MP Upgrade: Bought Boost: Time Machine: Level " + Level[currentIndex], false);
			}
			else if (this.gameObject.tag == "MP_DMCollector") {
				GA.API.Design.NewEvent("MP Upgrade: Bought Boost: Harvester: Level " + Level[currentIndex]);
				FlurryBinding.logEvent("MP Upgrade: Bought Boost: Harvester: Level " + Level[currentIndex], false);
			} else if (this.gameObject.tag == "MP_GoldCollector") {
				GA.API.Design.NewEvent("MP Upgrade: Bought Boost: Mine: Level " + Level[currentIndex]);
				FlurryBinding.logEvent("MP Upgrade: Bought Boost: Mine: Level " + Level[currentIndex], false);
			}
			
			LoadNextUpgrade();			
			//Remove the old object when succesfully upgraded;
			if(upgradeObj != string.Empty) {
				Destroy(this.gameObject);
			}
		}
		else if (bType == BuildingType.Defense) {
			SetValuesToCurrentIndex(currentIndex);
			SetTrueValues(currentIndex); 
			
			if(this.gameObject.name.Contains("OpenBunker_MP")) {
				GA.API.Design.NewEvent("MP Upgrade: Bought Boost: OpenBunker: Level " + Level[currentIndex]);
				FlurryBinding.logEvent("MP Upgrade: Bought Boost: OpenBunker: Level " + Level[currentIndex], false);
			}
			else if (this.gameObject.name.Contains("Bunker_MP")) {
				GA.API.Design.NewEvent("MP Upgrade: Bought Boost: Bunker: Level " + Level[currentIndex]);
				FlurryBinding.logEvent("MP Upgrade: Bought Boost: Bunker: Level " + Level[currentIndex], false);
			} else if (this.gameObject.name.Contains("CoveredWoodenTower_MP")) {
				GA.API.Design.NewEvent("MP Upgrade: Bought Boost: Sniper Tower: Level " + Level[currentIndex]);
				FlurryBinding.logEvent("MP Upgrade: Bought Boost: Sniper Tower: Level " + Level[currentIndex], false);
			}						
		}
		GameObject sC = GameObject.Find("ServerController");
		sC.GetComponent<ServerController>().SaveOnlineStatus(true);
		sC.GetComponent<ServerController>().SavePlayerInfo();
		sC.GetComponent<ServerController>().SaveBuildingsAndActors(false, false, false);
	}
	
	/// <summary>
	/// Times here are in minutes: the upgrade duration minus localTimer/60, or BuildingProduction's
	/// build time and timer while the building is under construction.
	/// </summary>
	public void DisplayUpgradeBar() 
	{
		upgradeInfoContainer.SetActive(true);
		string timeRemainString = string.Empty;
		float timeRemainning;
		
		if(bProd.IsBuilding() != 1) {
			timeRemainning = (this.TimeToUpgrade[currentIndex]) - (localTimer)/60;
		}
		else {
			timeRemainning = (this.bProd.TimeToBuild)- (bProd.localTimer)/60;
		}
		
		// For example, 75.5 minutes shows "1h 15m", 12.25 minutes shows "12m 15s", and 0.5 minutes
		// shows "30s".
		if(timeRemainning >= 1) {
			float hoursRemainning = 	timeRemainning/60;
			float minRemainning = 		timeRemainning % 60;
			
			if(hoursRemainning >= 1) {
				timeRemainString += Mathf.FloorToInt(hoursRemainning) + "h ";
				timeRemainString += Mathf.FloorToInt(minRemainning) + "m";
			}
			else if (minRemainning >= 1) {
				timeRemainString += Mathf.FloorToInt(minRemainning) + "m ";
				timeRemainString += Mathf.FloorToInt((60 * (minRemainning%1))) + "s";
			}
		}
		else {
			timeRemainString = Mathf.CeilToInt(60 * timeRemainning) + "s";
		}
		
		upgradeLabel.text = timeRemainString;
		if(bProd.IsBuilding() != 1) {
			// The fill is the elapsed fraction, seconds over seconds, of the upgrade or of
			// construction.
			upgradeBar.fillAmount = this.localTimer / (this.TimeToUpgrade[currentIndex] * 60);
		}
		else {
			upgradeBar.fillAmount = this.bProd.localTimer / (this.bProd.TimeToBuild * 60);
		}
		this.upgradeInfoContainer.transform.parent = this.transform;
	}
	
	public void SetValuesToCurrentIndex(int index) 
	{
		// Also moves currentIndex to index and sets maxed at the last level. TimeToUpgrade and XP
		// may be shorter than Level; past their end, their last entry is used.
		currentIndex = index;
		if(currentIndex == Level.Length - 1) {
			maxed = true;
		}
		CurrentLevel = Level[currentIndex];
		CurrentHealth = Health[currentIndex];
		if(currentIndex <= (TimeToUpgrade.Length - 1)) {
			CurrentTimeToUpgrade = TimeToUpgrade[currentIndex];
			CurrentXP = XP[currentIndex];
		}
		else {
			CurrentTimeToUpgrade = TimeToUpgrade[TimeToUpgrade.Length - 1];
			CurrentXP = XP[XP.Length - 1];
		}
		CurrentDamage = Damage[currentIndex];
		CurrentRate = ProductionRate[currentIndex];
		CurrentCap = ProductionCap[currentIndex];
		CurrentRequire = RequiredLevel[currentIndex];
		
		// At the last level the previous upgrade cost is left in place, so UpgradeCost needs no
		// entry for the last index.
		if(!maxed) {
			CurrentUpgradeCost = UpgradeCost[currentIndex];
		}		
	}
	
	public void SetTrueValues(int index) 
	{
		// Reads the Current fields, so SetValuesToCurrentIndex must run first, as every caller
		// here does. Economy and Defense buildings with a TowerObject give it the health and give
		// every entry in m_Enemies the damage; Other buildings skip this, and economy buildings
		// with a ProductionCollection also get the cap and hourly rate.
		switch(bType) {
			case BuildingType.Economy: {
				if(gameObject.GetComponent<TowerObject>() !=null) {
					TowerObject settings = gameObject.GetComponent<TowerObject>();
					settings.SetHealthMP(CurrentHealth);
					for(int enemies = 0; enemies < settings.m_Enemies.Length; enemies++) {
						settings.m_Enemies[enemies].SetDamage(CurrentDamage);
					}
				}
				break;
			}
			
			case BuildingType.Defense: {
				if(gameObject.GetComponent<TowerObject>() !=null) {
					TowerObject settings = gameObject.GetComponent<TowerObject>();
					settings.SetHealthMP(CurrentHealth);
					for(int enemies = 0; enemies < settings.m_Enemies.Length; enemies++) {
						settings.m_Enemies[enemies].SetDamage(CurrentDamage);
					}
				}
				break;
			}
		}
		if(gameObject.GetComponent<ProductionCollection>()!=null) {
			if(this.bType == BuildingType.Economy) {
				gameObject.GetComponent<ProductionCollection>().productionCap = CurrentCap;
				gameObject.GetComponent<ProductionCollection>().productionRatePerHour = CurrentRate;
			}
		}
	}
	
	public void CalculateTimePassed() 
	{		
		// Converts the time since lastKnownTime to seconds and adds it to localTimer. If the total
		// exceeds the duration, the upgrade completes as in Update; otherwise the timer absorbs
		// the gap. At most one level completes per call, and lastKnownTime is not moved, so each
		// call counts from the same stamp. For example, 30 minutes away plus 600 s done on a
		// 20-minute upgrade gives 1800 + 600 > 1200, so it completes.
		DateTime currentTime = DateTime.UtcNow;
		Debug.Log("Current: " + currentTime);
		Debug.Log("Logged: " + lastKnownTime);
		double timeDifference = currentTime.Subtract(lastKnownTime).TotalMinutes;
		
		if((timeDifference * 60) + localTimer > TimeToUpgrade[currentIndex] * 60) {
			if(this.FinishPhase != null) {
				FinishPhase.transform.position = gameObject.transform.position;
				FinishPhase.SetActive(true);
			}
			finishedUpgrade = true;
			upgrading = false;
			if(this.m_UpgradeSound != null) {
				this.m_UpgradeSound.Play();
			}
			GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().AddXP(XP[currentIndex]);
			currentIndex += 1;
			if(bType == BuildingType.Economy || bType == BuildingType.Other) {					
				SetValuesToCurrentIndex(currentIndex);
				SetTrueValues(currentIndex);
				Debug.Log("Upgraded while away " + currentIndex);
				
				if(gameObject.tag == "MP_Base") {
					GA.API.Design.NewEvent("MP Upgrade: Waited Time: Time Machine: Level " + Level[currentIndex]);
					FlurryBinding.logEvent("MP Upgrade: Waited Time: Time Machine: Level " + Level[currentIndex], false);
				}
				else if (this.gameObject.tag == "MP_DMCollector") {
					GA.API.Design.NewEvent("MP Upgrade: Waited Time: Harvester: Level " + Level[currentIndex]);
					FlurryBinding.logEvent("MP Upgrade: Waited Time: Harvester: Level " + Level[currentIndex], false);
				} else if (this.gameObject.tag == "MP_GoldCollector") {
					GA.API.Design.NewEvent("MP Upgrade: Waited Time: Mine: Level " + Level[currentIndex]);
					FlurryBinding.logEvent("MP Upgrade: Waited Time: Mine: Level " + Level[currentIndex], false);
				}
				
				LoadNextUpgrade();			
				//Remove the old object when succesfully upgraded;
				if(upgradeObj != string.Empty) {
					Destroy(this.gameObject);
				}
			}
			else if (bType == BuildingType.Defense) {
				SetValuesToCurrentIndex(currentIndex);
				SetTrueValues(currentIndex); 
				
				if(this.gameObject.name.Contains("OpenBunker_MP")) {
					GA.API.Design.NewEvent("MP Upgrade: Waited Time: OpenBunker: Level " + Level[currentIndex]);
					FlurryBinding.logEvent("MP Upgrade: Waited Time: OpenBunker: Level " + Level[currentIndex], false);
				}
				else if (this.gameObject.name.Contains("Bunker_MP")) {
					GA.API.Design.NewEvent("MP Upgrade: Waited Time: Bunker: Level " + Level[currentIndex]);
					FlurryBinding.logEvent("MP Upgrade: Waited Time: Bunker: Level " + Level[currentIndex], false);
				} else if (this.gameObject.name.Contains("CoveredWoodenTower_MP")) {
					GA.API.Design.NewEvent("MP Upgrade: Waited Time: Sniper Tower: Level " + Level[currentIndex]);
					FlurryBinding.logEvent("MP Upgrade: Waited Time: Sniper Tower: Level " + Level[currentIndex], false);
				}					
			}
		}
		else {
			Debug.Log("Current tImer: " + localTimer);
			Debug.Log("To be added: " + (timeDifference * 60));
			localTimer += (float)timeDifference * 60f;
		}
		// Online status is saved here only in the editor scene.
		if(this.inEditor)
			GameObject.Find("ServerController").GetComponent<ServerController>().SaveOnlineStatus(true);
	}
	
	public void SetLastKnownTime(DateTime lastTime) 
	{
		lastKnownTime = lastTime;
	}
	
	public void Upgrade() 
	{
		// A request is ignored while an upgrade is running. The start is stamped in UTC for
		// CalculateTimePassed, and player info and buildings are saved before the flag is set.
		if(!upgrading) {
			Debug.Log("Checked with base");
			if(MeshRend != null) {
				SetMeshesForUpgrading();
			}
			lastKnownTime = DateTime.UtcNow;
			if(this.m_UpgradeSound != null)
				this.m_UpgradeSound.Play();
			GameObject sC = GameObject.Find("ServerController");
			sC.GetComponent<ServerController>().SavePlayerInfo();
			sC.GetComponent<ServerController>().SaveBuildingsAndActors(false, false, false);
			
			upgrading = true;
		}
	}
	
	public void CancelUpgrade() 
	{
		// Discards all progress: the timer returns to zero, economy production resumes and the
		// mesh is restored; lastKnownTime is left as it was.
		if(upgrading) {
			if(bType == BuildingType.Economy) {
				 gameObject.GetComponent<ProductionCollection>().FreezeProduction(false);
			}
			upgrading = false;
			finishedUpgrade = false;
			localTimer = 0;
			if(MeshRend != null) {
				RemoveUpgradeMeshes();
			}
		}
	}
	
	/*Instantiation*/
	public void LoadNextUpgrade() {
		// Spawns the prefab named by upgradeObj from Resources/Destructible Buildings at this
		// position, rotation and parent, and hands it the already-raised index and these same
		// array instances. When the new building has a ProductionCollection, this object's
		// exactAmount is carried over, so this object must have one too.
		if(upgradeObj != string.Empty) {
			GameObject newBuild = 	Instantiate(Resources.Load("Destructible Buildings/" + upgradeObj), transform.position, transform.rotation) as GameObject;
			newBuild.transform.parent = this.transform.parent;
			if(newBuild.GetComponent<ProductionCollection>() != null) {
				newBuild.GetComponent<UpgradeStatCollection>().TranferStats(currentIndex,
																			Level, 
																			Health, 
																			TimeToUpgrade,
																			XP, 
																			Damage, 
																			UpgradeCost, 
																			ProductionRate, 
																			ProductionCap, 
																			RequiredLevel,
																			this.GetComponent<ProductionCollection>().exactAmount);
			}
			else {
				newBuild.GetComponent<UpgradeStatCollection>().TranferStats(currentIndex,
																			Level, 
																			Health, 
																			TimeToUpgrade,
																			XP, 
																			Damage, 
																			UpgradeCost, 
																			ProductionRate, 
																			ProductionCap, 
																			RequiredLevel,
																			0);
			}
		}
	}
	
	public void TranferStats(int index, int[] level, float [] health, int[] timeToUpgrade, int[] xp, int[] damage, int[] upgradeCost, int[] prodRate, int[] prodCap, int[] reqLvl, float currentProd = 0.0f) 
	{
		// Runs right after Instantiate, before the new object's Start, so setting transfered keeps
		// Start from resetting to index 0. Any running upgrade flag is cleared, a nonzero
		// currentProd overwrites the production amount, and the stats for index are applied.
		transfered = true;
		currentIndex = index;
		Level = level;
		Health = health;
		TimeToUpgrade = timeToUpgrade;
		XP = xp;
		Damage = damage;
		UpgradeCost = upgradeCost;
		ProductionRate = prodRate;
		ProductionCap = prodCap;
		RequiredLevel = reqLvl;
		
		upgrading = false;
		
		if(currentProd != 0.0f) {
			this.gameObject.GetComponent<ProductionCollection>().exactAmount = currentProd;
		}
		
		SetValuesToCurrentIndex(currentIndex);
		SetTrueValues(currentIndex);
	}
	
	public void SetMeshesForUpgrading() 
	{
		// Hides the building mesh and its active effect and shows the in-progress effect, and in
		// the MP Level 1 scene also tells the TowerObject; MeshRend must be set, as every caller
		// here checks.
		if(Application.loadedLevelName == "MP Level 1") {
			gameObject.GetComponent<TowerObject>().SetUpgradingorBuilding();
		}
		this.MeshRend.enabled = false;
		if(this.ActiveFX != null) {
			this.ActiveFX.SetActive(false);
		}
		if(this.PhaseFX != null) {			
			this.PhaseFX.SetActive(true);
		}	
	}	
	
	public void GenerateFinishFX() 
	{
		
	}
	
	public void RemoveUpgradeMeshes() 
	{
		// Reverses SetMeshesForUpgrading, but only in the editor scene; elsewhere it returns at
		// once.
		if(!this.inEditor) {
			return;
		}
		if(this.MeshRend != null) {
			this.MeshRend.enabled = true;
		}
		if(this.PhaseFX != null) {
			this.PhaseFX.SetActive(false);
		}
		if(this.ActiveFX != null) {
			this.ActiveFX.SetActive(true);
		}
	}
}
