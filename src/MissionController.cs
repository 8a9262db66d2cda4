/*
 * Keeps the player's squad loadout, side-arm stock and campaign progress alive across scene loads,
 * and rebuilds the squad in each mission scene. Awake makes the object persistent, loads side-arm
 * counts from PlayerPrefs and, when created in a mission scene, fills a default loadout.
 * OnLevelWasLoaded destroys the old ability handlers and then calls SpawnSquad, which places
 * characters and weapons and ends by calling SpawnAbilities. Progress is stored as a
 * "chapter-mission" string under the FurthestCompleted key. PostMissionUpdate advances that
 * progress and picks the next level name, which LoadMission later turns into a mission button.
 * Kills and pickups are tallied in arrays during play, and the pickups are credited to ItemManager
 * as currency.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region Mission Controller
public class MissionController : MonoBehaviour
{
    #region Singelton Class
    public string difficulty = "Easy";
	public int squadSize = 4;
	public int numCharsAllowed = 4;
	
	public List<WeaponItem> weapons = new List<WeaponItem>();
	public List<AbilityItem> abilities = new List<AbilityItem>();
	public List<string> abilityNames = new List<string>();
	public List<CharacterItem> characters = new List<CharacterItem>();
	public List<CustomizeItem> customizables = new List<CustomizeItem>();
	public List<MissionItem> sideArms = new List<MissionItem>();
	public List<GameObject> abilityHandlers = new List<GameObject>();
	
	public string levelToLoad = string.Empty;
	public string levelTitle = string.Empty;
	public string commLinkText = string.Empty;
	
	/// <summary>
	/// Pickup totals are indexed by pickup type, so ReportPickup needs a type from 0 to 3. numKills
	/// likewise takes enemy types 0 to 2.
	/// </summary>
	private int[] pickupArray = new int[]{0,0,0,0};
	public int[] numKills = new int[]{0,0,0};
	
	public bool m_bInit = false;
	public bool m_bBattleMode = false;
	public bool m_bTimeRaid = false;
	
	public int collectedScrolls = 0;
	public int collectedFacts = 0;
	
	public float m_fTimer = 0f;
	public bool  m_bTiming = false;
	
	public UILabel percentageLabel;
	
	private AsyncOperation m_Loading;
	public GameObject spinnerPrefab;
	private GameObject spinner;
	
	public bool chronoNotFound = false;
	
	// Core Mission Path Variables
	public bool goToMissionSelect = false;
	/// <summary>
	/// These hold progress as parsed from furthestCompleted. The defaults "1-0", chapter 1 and
	/// mission 0 stay in place until GetFurthestCompleted finds a saved value.
	/// </summary>
	public int furthestMission = 0;
	/// <summary>
	/// This is the number of missions per chapter. A mission number above it rolls over to mission
	/// 1 of the next chapter.
	/// </summary>
	public int chapterMissions = 7;
	public string furthestCompleted = "1-0";
	public int furthestChapter = 1;
	public bool completedMission = false;
	
	/// <summary>
	/// Level names take the "Level c-m" form. PostMissionUpdate fills them through SaveMissionInfo,
	/// and LoadMission reads the part after the dash.
	/// </summary>
	public string currentMission = string.Empty;
	private string nextMission = string.Empty;
	/// <summary>
	/// PostMissionUpdate treats this as a failure and clears it afterwards.
	/// </summary>
	public bool aborted = false;
	
	//Multiplayer
	public bool UseMultiplayerBehavior = false;
	public bool isARDemo = false;
	public bool isReturning = false;
	private static MissionController _instance; 
	#endregion
	
	public static MissionController Instance
	{ 
		get //I only need the get...
		{ 
			// Falls back to the component on GameManager's mission controller object when Awake
			// has not yet stored this instance.
			if(MissionController._instance == null)
			{ 
				MissionController._instance = GameManager.Instance.m_MissionController.GetComponent<MissionController>(); 
			} 
		 	return MissionController._instance; 
		}
	}
	
	private void LoadSideArms()
	{
		// Creates the store items before reading them. Each side arm with a nonzero saved
		// "SideArm"+itemID count is carried with that many uses.
		ItemManager.Instance.CreateMissionStoreItems();
		List<MissionItem> items = ItemManager.Instance.GetSideArms();
		
		for(int si = 0; si < items.Count; si ++)
		{
			int amount = PlayerPrefs.GetInt("SideArm" + items[si].itemID);
			if(amount != 0)
			{
				items[si].numUses = amount;
				sideArms.Add(items[si]);
			}
		}
	}
	
	private IEnumerator OnApplicationPause(bool bState)
	{
		// Every known side-arm key is zeroed before the carried ones are written. This way a side
		// arm dropped from the list does not keep its old count in PlayerPrefs.
		List<MissionItem> items = ItemManager.Instance.GetSideArms();
		
		for(int si = 0; si < items.Count; si ++)
		{
			PlayerPrefs.SetInt("SideArm" + items[si].itemID, 0);
		}
		
		for(int si = 0; si < sideArms.Count; si ++)
		{
			PlayerPrefs.SetInt("SideArm" + sideArms[si].itemID, sideArms[si].numUses);
		}
		
		PlayerPrefs.Save();
		
		yield return new WaitForSeconds(0.5f);
	}
	
	void OnDestroy()
	{
		// Performs the same save as on pause, run when this persistent object is destroyed.
		List<MissionItem> items = ItemManager.Instance.GetSideArms();
		
		for(int si = 0; si < items.Count; si ++)
		{
			PlayerPrefs.SetInt("SideArm" + items[si].itemID, 0);
		}
		
		for(int si = 0; si < sideArms.Count; si ++)
		{
			PlayerPrefs.SetInt("SideArm" + sideArms[si].itemID, sideArms[si].numUses);
		}
		
		PlayerPrefs.Save();
	}
	
	void Awake()
	{
		// The object survives scene loads, and the instance is set here so Instance needs no
		// lookup afterwards.
		DontDestroyOnLoad(gameObject);
		_instance = this;
	
		LoadSideArms();
		
		// Turns off physics contacts between the listed layer pairs for the whole game.
		Physics.IgnoreLayerCollision(9, 9);
		Physics.IgnoreLayerCollision(8, 9);
		Physics.IgnoreLayerCollision(12, 15);
		Physics.IgnoreLayerCollision(12, 9);
		Physics.IgnoreLayerCollision(12, 17);
		Physics.IgnoreLayerCollision(8, 17);
		Physics.IgnoreLayerCollision(9, 17);

		
		// In the AR demo a returning player gets a one-character loadout; otherwise the character
		// and weapon lists are emptied.
		if(isARDemo)
		{
			if(isReturning)
			{
				characters.Add(ItemManager.Instance.GetCharacterByName("Retro"));
				weapons.Add(ItemManager.Instance.GetWeaponByName("Purple Laser Rifle"));
				abilities.Add(ItemManager.Instance.GetAbilityByID(ItemManager.Instance.GetAbilityIDByName("Black Hole-in-One")));
			
			}
			else
			{
				characters.Clear();
				weapons.Clear();
			}
		}
		else
		{
			// When the object is created inside a mission scene (build index above 8, not the play
			// screen), a one-character loadout with three abilities is spawned at once.
			if(Application.loadedLevel > 8 && !Application.loadedLevelName.Contains("PlayScreen") )
			{
				characters.Add(ItemManager.Instance.GetCharacterByName("Retro"));
				weapons.Add(ItemManager.Instance.GetWeaponByName("Purple Laser Rifle"));
				abilities.Add(ItemManager.Instance.GetAbilityByID(ItemManager.Instance.GetAbilityIDByName("Black Hole-in-One")));
				abilities.Add(ItemManager.Instance.GetAbilityByID(ItemManager.Instance.GetAbilityIDByName("Cannonball")));
				abilities.Add(ItemManager.Instance.GetAbilityByID(ItemManager.Instance.GetAbilityIDByName("Lantern Blast Attack")));
				
				SpawnSquad();
			}
		
			// Loads saved progress. The AR demo path skips this and keeps the defaults.
			GetFurthestCompleted();
		}
	}
	
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// The timer accumulates frame time only while m_bTiming is set, and nothing here resets
		// it.
		if(m_bTiming == true)
		{
			m_fTimer = m_fTimer + Time.deltaTime;
		}
	}
	
	#region Core Gameplay Calls
	public bool HasBeenCompleted(string mission)
	{
		// Expects "chapter-mission" without the "Level " prefix. A mission counts as completed
		// when its chapter is earlier than the furthest one, or the same chapter with a mission
		// number at or below the furthest. With furthest 2-3, "1-7" and "2-3" give true, while
		// "2-4" and "3-1" give false.
		string[] missionInfo = mission.Split('-');
		
		int currChapter = int.Parse(missionInfo[0]);
		int currMission = int.Parse(missionInfo[1]);
		
		if(currChapter < furthestChapter)
		{
			return true;
		}
		else if(currChapter > furthestChapter)
		{
			return false;
		}
		else
		{
			if(currMission > furthestMission)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}
	
	public string GetNextMission()
	{
		// With chapterMissions 7 and furthest 2-7, the next mission 8 rolls over to "Level 3-1".
		// With furthest 1-4 the result is "Level 1-5".
		int tempMission = furthestMission + 1;
		string temp = string.Empty;
		
		if(tempMission > chapterMissions)
		{
			temp = "Level " + (furthestChapter + 1) + "-1";
		}
		else
		{
			temp = "Level " + furthestChapter + "-" + tempMission;
		}
		
		// "Level 4-1" and "Level 3-7" are both redirected to "Level 3-6". For example, furthest
		// 3-6 gives 3-7, which becomes 3-6.
		if(temp == "Level 4-1" || temp == "Level 3-7")
		{
			temp = "Level 3-6";
		}
		
		Debug.Log(temp);
		
		return temp;
	}
	
	public void PostMissionUpdate(bool missionSuccess)
	{
		// The current scene name must look like "Level 2-3". The part after the space is split at
		// the dash into chapter 2 and mission 3.
		string[] strSplit = Application.loadedLevelName.Split(' ');
		string[] missionSplit = strSplit[1].Split('-');
		
		int currChapter = int.Parse(missionSplit[0]);
		int currMission = int.Parse(missionSplit[1]);
		
		// On failure or abort, nextMission stays the current mission, so the same level is offered
		// again.
		nextMission = currentMission;
		goToMissionSelect = true;
		
		if(missionSuccess && !aborted)
		{
			completedMission = true;
			
			// Core Mission Path Code
			SetFurthestCompleted(currChapter, currMission);
			
			GA.API.Design.NewEvent("Level Complete: Level " + currChapter.ToString() + "-" + currMission.ToString());
	#pragma warning disable
			FlurryBinding.logEvent("Level Complete: Level " + currChapter.ToString() + "-" + currMission.ToString(), false);
	#pragma warning restore
			
			// This is the same rollover as in GetNextMission, but from the mission just played.
			// Finishing 1-7 gives "Level 2-1", which also reports Colonial_Achievement below.
			int tempMission = currMission + 1;
			if(tempMission > chapterMissions)
			{
				nextMission = "Level " + (currChapter + 1) + "-1";
			}
			else
			{
				nextMission = "Level " + currChapter + "-" + tempMission;
			}
			
			if(nextMission == "Level 2-1")
			{
				AchievementManager.Instance.ReportLevelComplete(AchievementManager.Achievements.Colonial_Achievement);
			}
			else if(nextMission == "Level 3-1")
			{
				AchievementManager.Instance.ReportLevelComplete(AchievementManager.Achievements.Egypt_Achievement);
			}
			else if(nextMission == "Level 4-1")
			{
				AchievementManager.Instance.ReportLevelComplete(AchievementManager.Achievements.Greenland_Achievement);
			}
			
			// Both targets point back to 3-6. The first time 4-1 is reached, GameEnded and
			// GotoLevelNow are set and goToMissionSelect is cleared; later runs only get the
			// redirect.
			if(nextMission == "Level 4-1" || nextMission == "Level 3-7")
			{
				if(nextMission == "Level 4-1")
				{
					if(PlayerPrefs.GetInt("GameEnded") == 0)
					{
						PlayerPrefs.SetInt("GameEnded", 1);
						PlayerPrefs.SetInt("GotoLevelNow", 1);	
						PlayerPrefs.Save();
						
						goToMissionSelect = false;
					}
				}
				nextMission = "Level 3-6";
			}
			
			//calibrator thor
			if(nextMission == "Level 3-5" && currMission == 4)
			{
				//unlock the thors hammer calibrator
				PlayerPrefs.SetString("Weapon 0", "ThorHammer");
				// Reached only after finishing 3-4 (next 3-5). The hammer is saved at level 1 only
				// if it is not already owned.
				if(!ItemManager.Instance.GetWeaponByName("Thor's Hammer").isOwned)
					ItemManager.Instance.SaveItemLevel(ItemManager.Instance.GetWeaponByName("Thor's Hammer"), 1);
			}
			
			if(nextMission == "Level 2-1")
			{
				Debug.Log(currChapter + " and last mission was: " + currMission);
				
				GameObject tutorialManager = GameObject.FindGameObjectWithTag("Tutorial");
				// The tutorial manager's level-select step runs only after 1-7, and only when a
				// Tutorial-tagged object exists.
				if(tutorialManager != null && currChapter == 1 && currMission == 7)
				{
					tutorialManager.GetComponent<TutorialManager>().GoToLevelSelect();
				}
			}
		}
		
		// Runs for success and failure alike, recording this scene as current along with the
		// chosen next level.
		SaveMissionInfo(Application.loadedLevelName, nextMission);
		aborted = false;
	}
	
	public void SetFurthestCompleted(int completedChapter, int lastMission)
	{
		// Builds "chapter-mission" without the "Level " prefix, matching the FurthestCompleted
		// format.
		string tempMission = completedChapter + "-" + lastMission;
		
		// Reloads saved progress first, so the comparison is made against the stored value.
		GetFurthestCompleted();
		
		// The progress analytics event fires whenever the chapter is at least the furthest one,
		// even when nothing is saved. A save happens if the mission number is higher or the
		// chapter is later. With furthest 1-7, finishing 2-1 saves through the chapter test; with
		// furthest 2-5, finishing 2-3 saves nothing.
		if(completedChapter >= furthestChapter)
		{
			GA.API.Design.NewEvent("Level Progress: Level " + completedChapter.ToString() + "-" + lastMission.ToString());
	#pragma warning disable
			FlurryBinding.logEvent("Level Progress: Level " + completedChapter.ToString() + "-" + lastMission.ToString(), false);
	#pragma warning restore
			
			if(lastMission > furthestMission)
			{
				PlayerPrefs.SetString("FurthestCompleted", tempMission);
				PlayerPrefs.Save();
				
				furthestCompleted = tempMission;
				furthestChapter = int.Parse(furthestCompleted.Split('-')[0]);
				furthestMission = int.Parse(furthestCompleted.Split('-')[1]);
			}
			else if(completedChapter > furthestChapter)
			{
				PlayerPrefs.SetString("FurthestCompleted", tempMission);
				PlayerPrefs.Save();
				
				furthestCompleted = tempMission;
				furthestChapter = int.Parse(furthestCompleted.Split('-')[0]);
				furthestMission = int.Parse(furthestCompleted.Split('-')[1]);
			}
		}
	}
	
	public void GetFurthestCompleted()
	{
		// Without the key, the current fields stay unchanged.
		if(PlayerPrefs.HasKey("FurthestCompleted"))
		{
			furthestCompleted = PlayerPrefs.GetString("FurthestCompleted");
			
			furthestChapter = int.Parse(furthestCompleted.Split('-')[0]);
			furthestMission = int.Parse(furthestCompleted.Split('-')[1]);
	
		}
	}
	
	public bool IsFirstAttempt(string m_Level)
	{
		// Takes a full level name such as "Level 3-2" and returns true when it lies beyond
		// furthestCompleted. With furthest 3-1, "Level 3-2" and "Level 4-1" give true, while
		// "Level 3-1" gives false.
		string[] levelSplit = m_Level.Split(' ');
		int currChapter = int.Parse(levelSplit[1].Split('-')[0]);
		int currMission = int.Parse(levelSplit[1].Split('-')[1]);
		
		// Refreshes the numeric fields from the string, overwriting any value set on them
		// directly.
		furthestChapter = int.Parse(furthestCompleted.Split('-')[0]);
		furthestMission = int.Parse(furthestCompleted.Split('-')[1]);
			
		if(currChapter > furthestChapter)
		{
			return true;
		}
		else if(currChapter == furthestChapter)
		{
			if(currMission > furthestMission)
				return true;
		}
		
		return false;
	}
	#endregion
	
	// Tied Into Mission Select
	public void Cleanup()
	{
	}
	
	
	public void SetDifficulty(string m_difficulty)
	{
		difficulty = m_difficulty;
	}
	
	public void CleanAbilities()
	{
		// Destroys each live handler object before emptying the list, then lets Unity free assets
		// that are no longer referenced.
		for(int i = 0; i < abilityHandlers.Count; i++)
		{
			if(abilityHandlers[i] != null)
			{
				Destroy(abilityHandlers[i]);
				abilityHandlers[i] = null;
			}
		}
		
		abilityHandlers.Clear();
		abilityHandlers.TrimExcess();
		
		Resources.UnloadUnusedAssets();
	}
	
	// Tied into Mission Select Screen
	public void SpawnAbilities()
	{
		#region Pre-Game Ability Setup
		
		Debug.Log(Application.loadedLevelName);
		
		// This only drops references. Earlier handler objects are destroyed by CleanAbilities,
		// which OnLevelWasLoaded runs before SpawnSquad reaches here.
		abilityHandlers.Clear();
		abilityHandlers.TrimExcess();
		
		GameObject abilityContainer = GameObject.Find("AbilityContainer");
		GameObject handlerContainer = GameObject.Find("AbilityHandlerContainer");
		
		int i = 0;
		foreach(AbilityItem ability in abilities)
		{
			// The scene must contain AbilityContainer and AbilityHandlerContainer objects, the
			// latter with a Crosshairs child. Each ability object is named by the text before its
			// prefab name's first underscore.
			GameObject ability_inst = Instantiate(Resources.Load("Abilities/" + ability.prefabName), Vector3.zero, Quaternion.identity) as GameObject;
			
			ability_inst.name = ability.prefabName.Split('_')[0];
			ability_inst.transform.parent = abilityContainer.transform;
			ability_inst.transform.localPosition = Vector3.zero;
			
			ability_inst.GetComponent<Ability>().SetUpgradeValues(ability.damage, ability.radius, ability.length);
			
			// Every handler comes from the same Ability_0 prefab and is stacked downwards 115
			// units apart, starting at -37. Slots 0, 1 and 2 sit at y -37, -152 and -267.
			GameObject handler_inst = Instantiate(Resources.Load("Abilities/Ability_0"), Vector3.zero, Quaternion.identity) as GameObject;
			
			handler_inst.name = "Ability_" + i;
			handler_inst.transform.parent = handlerContainer.transform;
			handler_inst.transform.localPosition = new Vector3(0, (-115 * i) - 37, 1);
			handler_inst.transform.localScale = new Vector3(1, 1, 1);
			
			AbilityHandler handler = handler_inst.GetComponent<AbilityHandler>();
			handler.ability = ability_inst;
			handler.crosshair = handlerContainer.transform.Find("Crosshairs").gameObject;
			handler.abilityIcon.spriteName = ability.spriteName;
			handler.abilityIcon.transform.localScale = new Vector3(56, 56, 1);
			// Damaging abilities get a different background sprite.
			if(ability.damage > 0) handler.background.spriteName = "ability_bg_damage";
			else handler.background.spriteName = "ability_bg";
			

			// Lets children that have a CheckParent method react to the new parent; missing
			// receivers are ignored.
			handler_inst.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
			
			UIDragObject drag = handler_inst.GetComponent<UIDragObject>();
			// Dragging the handler moves the shared crosshair rather than the handler itself.
			drag.target = handler.crosshair.transform;
			
			abilityHandlers.Add(handler_inst);
			i++;
		}
		#endregion
	}
	
	public void SpawnSquad()
	{
		#region Squad Parenting
		
		GameObject parent = GameObject.Find("Level Start/Cutscene");
		GameObject newParentNode = null;
		
		// All companion children are hidden first, so slots that receive no character stay hidden.
		GameObject[] companionObjects = GameObject.FindGameObjectsWithTag("Companions");
		foreach(GameObject companionParent in companionObjects)
		{
			foreach(Transform child in companionParent.transform)
			{
				child.gameObject.SetActive(false);
			}
		}
		
		int i = 0;
		foreach(CharacterItem character in characters)
		{
		 	// Slot 0 is the Player-tagged object. Slot i uses companionObjects[i-1] when that many
		 	// companions exist.
		 	if(i == 0)
			{
				newParentNode = GameObject.FindGameObjectWithTag("Player");
			}
			else
			{
				if(i - 1 < companionObjects.Length) 
					newParentNode = companionObjects[i-1];
			}
			
			if(newParentNode != null)
			{
				newParentNode.SetActive(true);
				
				foreach(Transform child in newParentNode.transform)
				{
					child.gameObject.SetActive(false);
				}
				
				newParentNode.transform.parent = parent.transform;
				Debug.Log("Insantiating: " + character.prefabName);
				
				GameObject char_inst = Instantiate(Resources.Load("Characters/" + character.prefabName), Vector3.zero, Quaternion.identity) as GameObject;
				
				char_inst.name = character.prefabName;
				char_inst.transform.parent = newParentNode.transform;
				
				char_inst.transform.localRotation = Quaternion.identity;
				char_inst.transform.localPosition = Vector3.zero;
				
				
				
				Player player = (char_inst.transform.parent).GetComponent<Player>();
				
				// Owning any customizable gives the spawned hero 10% more health; the shared
				// character item gets its own value back once the hero has it.
				float baseHealth = character.maxHealth;
				if(customizables.Count > 0)
				{
					character.maxHealth = character.maxHealth * 1.1f;
				}
				
				if(player != null)
				{
					player.SetCharInfo(character);
				}
				else
				{
					Debug.LogError("PLAYER IS NULL");
				}
				// Restoring the value keeps the boost from compounding on later spawns. A hero
				// with 100 maxHealth gets 110, and the item goes back to 100 rather than reaching
				// 121 next time.
				character.maxHealth = baseHealth;
				
				Animation animation = char_inst.GetComponentInChildren<Animation>();
				newParentNode.GetComponent<AstarAI>().anim = animation;
			
				animation.Play("Walk");
				
				// weapons[i] is paired with characters[i] by position, so weapons needs at least
				// as many entries as characters.
				string weapName = weapons[i].prefabName;
				
				// Weapon levels 1 to 5 use the base prefab, 6 to 10 add "_lvl2", and 11 or more
				// add "_lvl3". A level 7 weapon therefore loads its "_lvl2" prefab from
				// Weapons/Mission.
				if(weapons[i].curLevel > 5 && weapons[i].curLevel <= 10)
				{
					weapName = weapName + "_lvl2";
				}
				if(weapons[i].curLevel > 10)
				{
					weapName = weapName + "_lvl3";
				}
				
				GameObject weapon_inst = Instantiate(Resources.Load("Weapons/Mission/" + weapName), Vector3.zero, Quaternion.identity) as GameObject;
				
				Weapon weapon = weapon_inst.GetComponent<Weapon>();
				weapon.weaponInfo = weapons[i];
				
				// The weapon and model go onto the slot's Player component, with slotID recording
				// the squad position.
				newParentNode.GetComponent<Player>().AttachWeapon(weapon);
				newParentNode.GetComponent<Player>().model = char_inst.transform.GetComponentInChildren<SkinnedMeshRenderer>();
				newParentNode.GetComponent<Player>().slotID = i;
			}
			i++;
	   }
		
		foreach(GameObject companion in companionObjects)
		{
			// Companion objects left with fewer than five children are destroyed.
			if(companion.transform.childCount < 5)
				Destroy(companion);
		}
		
		// Only the first customizable is spawned, placed on the Player's head slot.
		if(customizables.Count > 0)
		{
			SpawnHelmet();
		}
		#endregion
		
		SpawnAbilities();
		
		// Outside multiplayer, a ServerController found in the scene is asked to update its
		// database.
		if(!UseMultiplayerBehavior)
		{
			GameObject serverController = GameObject.Find("ServerController");
			if(serverController != null) serverController.GetComponent<ServerController>().UpdateDatabase();
		}
	}
	
	//Customizable Code
	private void SpawnHelmet()
	{
		GameObject cust_inst = Instantiate(Resources.Load("Customizables/" + customizables[0].prefabName), Vector3.zero, Quaternion.identity) as GameObject;
		
		Transform head = null;
		// Walks every transform under the Player; when several are tagged HeadSlot, the last one
		// found is used.
		Transform[] childTransforms = GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<Transform>();
		foreach(Transform t in childTransforms)
		{
			if(t.tag == "HeadSlot")
			{
				head = t;
			}
		}
		
		cust_inst.transform.parent = head;
		cust_inst.transform.rotation = Quaternion.identity;
		cust_inst.transform.localRotation = Quaternion.identity;
		// After both rotations are zeroed, the helmet is turned 90 degrees about its own z axis
		// and offset from the head slot.
		cust_inst.transform.Rotate(new Vector3(0, 0, 1), 90);
		cust_inst.transform.localPosition = new Vector3(5.3f, 0, 0.6f);
	}
	
	private GameObject GetContainer(string conName)
	{
		return Instantiate(Resources.Load("Characters/" + conName), Vector3.zero, Quaternion.identity) as GameObject;
	}
	
	public int CalculateVictoryOrbs()
	{
		int numOrbs = 0;
		
	   // These locals hide the fields of the same names. As a result the count covers every item
	   // ItemManager returns, not just the current squad.
	   List<AbilityItem> abilities = ItemManager.Instance.GetAbilities();
		List<CharacterItem> characters = ItemManager.Instance.GetCharacters();
		List<CustomizeItem> customizePieces = ItemManager.Instance.GetCustomItems();
		List<MissionItem> sideArms = ItemManager.Instance.GetSideArms();
		List<WeaponItem> weapons = ItemManager.Instance.GetWeapons();
		
		for(int i = 0; i < characters.Count; i++)
		{
			if(characters[i].isOwned)
			{
				// Each owned character adds its saved level, stored under its itemID and counted
				// as 1 when 0. It also adds the level of the ability whose ID is stored under its
				// abilityName key, again at least 1. A level 3 character with an ability at level
				// 0 adds 4.
				int level = PlayerPrefs.GetInt(characters[i].itemID);
				if(level == 0)
					level = 1;
				
				numOrbs += level;
				
				level = 0;
				level = ItemManager.Instance.GetAbilityByID(PlayerPrefs.GetString(characters[i].abilityName)).abilityLevel;
				if(level == 0)
					level = 1;
				
				numOrbs += level;
			}
		}
		
		// Owned customize pieces and side arms add one orb each.
		for(int i = 0; i < customizePieces.Count; i++)
		{
			if(customizePieces[i].isOwned)
				numOrbs++;
		}
		
		for(int i = 0; i < sideArms.Count; i++)
		{
			if(sideArms[i].isOwned)
				numOrbs++;
		}
		
		for(int i = 0; i < weapons.Count; i++)
		{
			// An owned weapon adds 1 plus one per level above 1. A saved level of 4 adds 4, while
			// 0 or 1 adds 1.
			if(weapons[i].isOwned)
			{
				numOrbs++;
				int level = PlayerPrefs.GetInt(weapons[i].itemID);
				
				if(level > 1)
				{
					level--;
					numOrbs += level;
				}
			}
		}
		
		return numOrbs;
	}
	


	void OnLevelWasLoaded(int level)
	{	
		CleanAbilities();
		// Multiplayer behaviour is on only for the scene named exactly "MP Level 1".
		UseMultiplayerBehavior = Application.loadedLevelName == "MP Level 1";
		
		Debug.Log(Application.loadedLevelName);
		
		// Outro, play-screen and editor scenes return early, which also skips the scroll and fact
		// reset at the end.
		if(Application.loadedLevelName.Contains("Outro"))
		{
			return;
		}
		else if(Application.loadedLevelName.Contains("PlayScreen"))
		{
			return;
		}
		else if(Application.loadedLevelName.Contains("MP Editor"))
		{
			return;
		}
		else
		{
			if(level > 8)
			{
				// tutorial is true while tutorialComplete is unset or 0.
				bool tutorial = PlayerPrefs.GetInt("tutorialComplete") == 0;
			
				// A default two-character loadout replaces the lists when no characters are
				// chosen, or on Level 1-1 while the tutorial is unfinished.
				if((characters.Count == 0) || (tutorial && Application.loadedLevelName == "Level 1-1"))
				{
					//This is for if we ever go into the normal level
					//or the tutorial is on
					characters.Clear();
					weapons.Clear();
					abilities.Clear();
					
					characters.Add(ItemManager.Instance.GetCharacterByName("Retro"));
					weapons.Add(ItemManager.Instance.GetWeaponByName("Purple Laser Rifle"));
					characters.Add(ItemManager.Instance.GetCharacterByName("Blackbeard"));
					weapons.Add(ItemManager.Instance.GetWeaponByName("Blue Laser Rifle"));
					if(abilities.Count == 0)
					{
						abilities.Add(ItemManager.Instance.GetAbilityByID(ItemManager.Instance.GetAbilityIDByName("Black Hole-in-One")));
						abilities.Add(ItemManager.Instance.GetAbilityByID(ItemManager.Instance.GetAbilityIDByName("Cannonball")));
					}
				}
				
				SpawnSquad();
			}
		}
		
		collectedScrolls = 0;
		collectedFacts = 0;
	}
	#region Enemy Kills and Pickups
	public void ReportDeath(int enemyType)
	{
		// enemyType indexes the three-slot array, so only 0 to 2 are valid.
		numKills[enemyType] += 1;
	}
	
	public void ReportPickup(int pickupType, int pickupValue)
	{
		// Every pickup is tallied here, but only the four listed kinds are also credited to
		// ItemManager.
		pickupArray[pickupType] += pickupValue;
		
		switch(pickupType)
		{
			case (int)EnemyController.KillType.DARK_MATTER:
				ItemManager.Instance.AddDarkMatter(pickupValue);
				break;
			case (int)EnemyController.KillType.GOLD:
				ItemManager.Instance.AddGold(pickupValue);
				break;
			case (int)EnemyController.KillType.ARTIFACT:
				ItemManager.Instance.AddArtifact(pickupValue);
				break;
			case (int)EnemyController.KillType.HOURGLASS:
				ItemManager.Instance.AddTimeGems(pickupValue);
				break;
		}
	}
	
	public int[] GetPickups()
	{
		// Returns the live array, so callers see later tallies and can change them.
		return pickupArray;
	}
	
	public int[] GetKills()
	{
		return numKills;
	}
	#endregion
	#region Mission Loading
	public void SaveMissionInfo(string current, string next)
	{
		currentMission = current;
		nextMission = next;
	}
	
	private void LoadMission()
	{
		MissionManager mission = GameObject.FindGameObjectWithTag("HUDCamera").GetComponentInChildren<MissionManager>();
		
		// After a success, the button comes from nextMission: "Level 2-4" selects "Mission_4".
		// Otherwise currentMission is used, with a fallback to Mission_1 when its number exceeds
		// chapterMissions or nothing is stored.
		if(completedMission && nextMission != string.Empty)
		{
			mission.SelectMission("Mission_" + nextMission.Split('-')[1]);
		}
		else if(currentMission != string.Empty)
		{
			if(int.Parse(currentMission.Split('-')[1]) > chapterMissions)
			{
			 	mission.SelectMission("Mission_1");
			}
			else
			{
				mission.SelectMission("Mission_" + currentMission.Split('-')[1]);
			}
		}
		else
		{
			mission.SelectMission("Mission_1");
		}
		
		// Cleared so that the next-mission choice applies to one load only.
		completedMission = false;
	}
	
	public void PreLoadMission()
	{
		LoadMission();
	}
	#endregion
	
	public void IncreaseSideArmUses(string sideArmName, int increaseCount)
	{
		// A carried side arm with the given name gains the extra uses. Otherwise the item is
		// fetched from ItemManager, given exactly increaseCount uses, and added only when its
		// itemName is not empty.
		int count = 0;
		bool found = false;
		
		foreach(MissionItem item in sideArms)
		{
			if(item.itemName == sideArmName)
			{
				item.numUses = item.numUses + increaseCount;
				found = true;
				break;
			}
			
			count++;
		}
		
		if(!found)
		{
			MissionItem item = ItemManager.Instance.GetSideArmByName(sideArmName);
			item.numUses = increaseCount;
			
			if(item.itemName != string.Empty)
			{
				sideArms.Add(item);
			}
		}
	}
}
#endregion
