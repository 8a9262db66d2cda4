/*
 * Runs the end of a level. The evacuation starts when a Player, Companions or Vehicle_Control
 * collider enters the trigger, or when ActivateMPSuccess or ActivateMPFail reports a multiplayer
 * result. Entry locks input and enemies, fades the HUD and slides the letterbox bars in. In single
 * player, Update then calls RunEndSequence each frame, which walks the head of finalList to this
 * object and into Portal, then removes it. When the list is empty, a 1.4 second timer closes the
 * portal and CheckForSequenceStop shows mission complete. In multiplayer, EndMPSequence calls
 * DisplayMPPostMission instead, which computes loot, writes the defender and raider records to
 * BigDB and shows the post-raid panel. Flags such as getInPlace, actOnce, isPlayerIn and
 * triggerOnce keep each ending path from starting more than once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Evacuation : MonoBehaviour {
	public GameObject UFO;
	private int speed = 5;
	public GameObject postMissionPanel_go;
	public GameObject postMPRaid_go;
	public GameObject Portal;
	public ParticleSystem particles;
	/// <summary>
	/// Appended after the players when the trigger is entered, so they walk into the portal last;
	/// ActivateEvacuation activates only element 0.
	/// </summary>
	public List<GameObject> additionalMembers;
	/// <summary>
	/// Queue of members still to enter the portal. RunEndSequence always works on index 0 and
	/// removes it when that member is done, and an empty list starts the portal-close timer in
	/// Update.
	/// </summary>
	public List<GameObject> finalList;
	private CombatManager cManager;
	public GameObject dropRing;
	/// <summary>
	/// While true, Update moves UFO toward a point 10 units above this object, and then places
	/// dropRing on the ground once.
	/// </summary>
	private bool animToPoint;
	private bool isPlayerIn;
	public bool willUseUFO;
	public USSequencer sequence;
	/// <summary>
	/// True while an evacuation is in progress. In single player, Update keeps calling
	/// RunEndSequence until this is cleared by the portal-close, skip or Portal-null branches.
	/// </summary>
	private bool getInPlace;
    /// <summary>
    /// Phase flag for the head member: false while it is still being moved, true once it has
    /// arrived and waitTimer is counting down to its removal.
    /// </summary>
    private bool runSequence;
	private float waitTimer;
	/// <summary>
	/// Counts up only after finalList is empty; the portal closes when it reaches 1.4 seconds.
	/// </summary>
	private float closePortalTimer;
    public GameObject enterFX;
	public Animation enterFXAnim;
	private int playerCount;
	private GameObject hudCam;
	private GameObject cutsceneCam;
	private List<GameObject> letterboxes;
    public AudioSource m_Hack;
	/// <summary>
	/// Once set by any member without an AstarAI, every later removal waits 1.4 seconds instead of
	/// 0.35; nothing clears it.
	/// </summary>
	private bool giveTime;
	private float portalFlashTime;
	
	private bool onceOnce;

	/// <summary>
	/// Marks that an ending has been started. The cutscene, Portal-null and skip branches of Update
	/// all check it so that each starts its coroutine at most once.
	/// </summary>
	private bool actOnce;
	/// <summary>
	/// Guards the cutscene-finished branch so OverrideTriggerEnter and CheckForSequenceStop start
	/// only once.
	/// </summary>
	private bool actTwice;
	/// <summary>
	/// Set from outside through SetSkipEnd; while an evacuation is in place, it makes Update hide
	/// the remaining members and jump to completion.
	/// </summary>
	private bool skipEnd;
    /// <summary>
    /// With no Portal, this makes Update play AttachedCutscene's sequence and end the level when
    /// that sequence finishes.
    /// </summary>
    public bool endCutscene;
    public GameObject AttachedCutscene;

	/// <summary>
	/// Set only by the two multiplayer activators; it keeps Update out of the single-player walking
	/// sequence.
	/// </summary>
	private bool useMultiplayerBehavior;
	private bool missionStatus;
	/// <summary>
	/// Star count handed to EndMPSequence; DisplayMPPostMission treats any non-zero count as a
	/// raider win.
	/// </summary>
	private int starsAccrued;

	private int DMCurrencyChange;
	private int GoldCurrencyChange;
	private int totalGold;
	private int totalDM;
	private int scoreChange;

	/// <summary>
	/// Read from the MPRaid HUD child in EndMPSequence just before that child is hidden, then
	/// passed to the post-raid panel.
	/// </summary>
	private int remainingGold;
	private int remainingDarkMatter;

	public bool showCommLink;
	public string commLinkText;


	/// <summary>
	/// Shared by WaitTimeAndThenDisplay and the WaitAndSave database callback, so whichever runs
	/// first creates the post-raid panel and the other does nothing.
	/// </summary>
	private bool displayedPost;
	/// <summary>
	/// Shared by ActivateMPSuccess and ActivateMPFail, so only the first multiplayer result
	/// reported is acted on.
	/// </summary>
	private bool triggerOnce;

	void OnDestroy()
	{
		this.additionalMembers.Clear();
		this.additionalMembers.TrimExcess();
		this.finalList.Clear();
		this.finalList.TrimExcess();

		// letterboxes is only created in Start, so it can still be null here if Start never ran.
		if (this.letterboxes != null)
		{
			this.letterboxes.Clear();
			this.letterboxes.TrimExcess();
		}
	}

	// Use this for initialization
	void Start () {
		// An unchecked showCommLink is turned on here and given level-specific text, so after
		// Start the comm link is always enabled; a text set while the box was already checked is
		// kept.
		if (!showCommLink)
		{
			showCommLink = true;

			if (Application.loadedLevelName == "Level 1-4")
				commLinkText = "Retro, we need you to do this next mission by yourself. Meet the others at the bridge once you've gathered the alien intel!";
			else
				commLinkText = "Tap Portal To Skip";
		}



		// The trigger stays off until ActivateEvacuation or a multiplayer activator turns it on,
		// so walking over the spot early does nothing.
		collider.enabled = false;
		if(Portal!= null) {
			Portal.SetActive(false);	
		}
		cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		this.finalList = new List<GameObject>();

        this.enterFX.SetActive(false);

		this.hudCam = GameObject.FindGameObjectWithTag("HUDCamera");
		// The letterbox bars are the first two UIFilledSprite components under LetterBoxPanel.
		// Index 0 slides up and index 1 slides down on entry, so at least two must exist or the
		// indexing below throws.
		this.cutsceneCam = this.hudCam.transform.FindChild("LetterBoxPanel").gameObject;
		this.letterboxes = new List<GameObject>();
		
		UIFilledSprite[] letterCountObjs = this.cutsceneCam.GetComponentsInChildren<UIFilledSprite>();
		
		this.letterboxes.Add(letterCountObjs[0].gameObject);
		this.letterboxes.Add(letterCountObjs[1].gameObject);
	}

	public bool GetInPlace()
	{
		return this.getInPlace;
	}

	public void SetSkipEnd(bool state)
	{
		this.skipEnd = state;
	}

    /// <summary>
    /// Shows enterFX and restarts its animation from the beginning, then yields each frame until it
    /// stops, so callers that start it get no signal until playback ends.
    /// </summary>
    private IEnumerator PlayPortalAnimation()
    {
	    enterFX.SetActive(true);
        this.enterFXAnim.Stop();
        this.enterFXAnim.Play();
        while (this.enterFXAnim.isPlaying)
			yield return null;
    }
	
	// Update is called once per frame
	void Update () {
        // The cutscene path returns every frame, so none of the later branches run while
        // endCutscene is set and Portal is null.
        if ((this.Portal == null) && endCutscene)
        {
            // On the first frame the sequence is normally still set, so the else branch plays it
            // once. When AutoPlaySequenceEnd's sequence becomes null, the level is locked down and
            // completed. If it is null from the start, the level completes at once.
            if ((AttachedCutscene.GetComponent<AutoPlaySequenceEnd>().sequence == null)
                 && (this.actTwice == false))
            {
                this.actTwice = true;
                this.OverrideTriggerEnter();
                StartCoroutine(CheckForSequenceStop());
            }
            else if (this.actOnce == false)
            {
                this.actOnce = true;
                AttachedCutscene.GetComponent<AutoPlaySequenceEnd>().PlayTheSequence();
            }
            return;
        }

		// Without a Portal there is nothing to walk into, so the ending starts directly. In single
		// player it completes at once. A multiplayer success starts EndMPSequence here only for 1
		// or 2 stars, because ActivateMPSuccess already started it for 3.
		if(this.Portal == null && (this.actOnce == false) && this.getInPlace)
		{
			if(this.useMultiplayerBehavior == false)
			{
				StartCoroutine(CheckForSequenceStop());
			}
			else if(this.useMultiplayerBehavior && this.missionStatus)
			{
				if(this.starsAccrued != 3)
				{
					GameObject database = GameObject.Find("ServerController");
					database.GetComponent<ServerController>().isRaiding = false;
					database.GetComponent<ServerController>().showAd = true;
					database.GetComponent<ServerController>().ReportRaiderAttacked(false);
					StartCoroutine(this.EndMPSequence(true, this.starsAccrued));
				}
			}
			else if(this.useMultiplayerBehavior && (this.missionStatus == false))
			{
				GameObject database = GameObject.Find("ServerController");
				database.GetComponent<ServerController>().isRaiding = false;
				database.GetComponent<ServerController>().showAd = true;
				database.GetComponent<ServerController>().ReportRaiderAttacked(false);
				StartCoroutine(this.EndMPSequence(false, this.starsAccrued));
			}
    		// Setting actOnce and clearing getInPlace stops this branch and the walking branch
    		// below from running again next frame.
    		this.actOnce = true;
			this.getInPlace = false;
			return;
		}

		// Tutorial levels 1-1 and 1-2 ignore skipEnd and always play the full walk.
		if(skipEnd && this.getInPlace && (this.actOnce == false) && (Application.loadedLevelName != "Level 1-1") && (Application.loadedLevelName != "Level 1-2"))
		{
			for(int i=0; i<this.finalList.Count; i++)
			{
				this.finalList[i].SetActive(false);
			}
			StartCoroutine(CheckForSequenceStop());
			this.actOnce = true;
			this.getInPlace = false;
			return;
		}

		if(this.getInPlace && (this.useMultiplayerBehavior == false))
		{
			// Example: at 60 fps, after the last member is removed, about 84 frames pass (1.4 /
			// 0.0167) before the portal plays its end animation, stops its audio and the
			// completion coroutine starts. Clearing getInPlace makes this happen only once.
			if(this.finalList.Count <= 0)
			{
				this.closePortalTimer += Time.deltaTime;
				if(this.closePortalTimer >= 1.4f)
				{
					this.getInPlace = false;
					this.runSequence = false;
					this.Portal.GetComponentInChildren<Animation>().Stop("ANM_PortalArrive_Loop");
                    this.Portal.GetComponentInChildren<Animation>().Play("ANM_PortalArrive_EOLD");
					this.Portal.GetComponent<AudioSource>().Stop();
					this.Portal.GetComponent<AudioSource>().enabled = false;
					Debug.Log("REACHEDDD");
                    this.enterFX.GetComponent<AudioSource>().Play();
					StartCoroutine(CheckForSequenceStop());
				}
			}
			else
			{
				// Advances the head member by one frame; finalList is non-empty here, which
				// RunEndSequence needs because it reads index 0.
				this.RunEndSequence();
			}
		}
		
		if (animToPoint) {
			// Lerp with t = deltaTime moves the UFO a fraction of the remaining gap each frame
			// (about 1/60 at 60 fps), so it slows as it gets close.
			UFO.transform.position = Vector3.Lerp(UFO.transform.position, transform.position + new Vector3(0, 10, 0), Time.deltaTime);
			// The activeSelf test means the ring is placed only once; animToPoint is cleared even
			// when the raycast finds nothing.
			if (Vector3.Distance(UFO.transform.position, transform.position) < 2 && !dropRing.activeSelf) {
                animToPoint = false; 
                RaycastHit hit;
                // The mask 1<<2 | 1<<3 hits only layers 2 and 3, up to 100 units straight below
                // this object.
                if (Physics.Raycast(transform.position, -Vector3.up, out hit, 100.0f, (1 << 2 | 1 << 3)))
                {
                        dropRing.transform.position = hit.point;
                        dropRing.SetActive(true);
                }
            }
		}
	}

	/// <summary>
	/// Does the same lockdown as a trigger entry, but without comm links, additional members,
	/// camera focus, HUD fading or walk targets. The cutscene path and both multiplayer activators
	/// call it. On MP Level 1, finalList is left as it is and the particle and vehicle steps are
	/// skipped.
	/// </summary>
	void OverrideTriggerEnter()
	{
		if(Application.loadedLevelName != "MP Level 1")
		{
			finalList = cManager.GetPlayerArray();
			playerCount = finalList.Count;
		}
		Destroy(collider);
		if(Application.loadedLevelName != "MP Level 1")
		{
			particles.Stop();
			
			// Assumes index 0 of the combat manager's player array is the player and carries a
			// Player component.
			if(finalList[0].GetComponent<Player>().InVehicle())
			{
				if(cManager.getCurrentTank()!=null)
				{
					cManager.VehicleAtEnd(cManager.getCurrentTank());
				}
			}
		}
		cManager.ToggleEnemies(false);
		Camera.main.GetComponent<TerrainInput>().ToggleInput(false);
		
		EasyTouch.instance.enable = false;
		
		if(Application.loadedLevelName != "MP Level 1")
		{
			for(int i=0; i<this.finalList.Count; i++)
			{
				AstarAI curr = this.finalList[i].GetComponent<AstarAI>();
				if(curr != null)
				{
					curr.canMove = false;
					curr.speed = 0;
					this.finalList[i].GetComponent<RVOController>().locked = true;
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		if(col.tag == "Player" 
			|| col.tag == "Companions" 
			|| col.tag == "Vehicle_Control" )
		{
            // Levels with an AttachedCutscene end through Update's cutscene branch, so entering
            // the trigger does nothing there.
            if (AttachedCutscene == null)
            {
                if (this.showCommLink)
                {
                    // On Level 1-3 the message is shown only while the SkipLink preference is 0
                    // and then sets it to 1, so it appears once per device; Level 1-4 shows it on
                    // every entry.
                    if (Application.loadedLevelName == "Level 1-3" && (PlayerPrefs.GetInt("SkipLink") == 0))
                    {
                        // Reuses a CommLink already under the HUD and gives it a 5 second wait;
                        // otherwise a new one is created from the prefab.
                        if (GameObject.Find("CommLink") != null)
                        {
                            GameObject.Find("CommLink").GetComponent<CommLinkHandler>().waitTime = 5f;
                            GameObject.Find("CommLink").GetComponent<CommLinkHandler>().UpdateCommLinkText(
                                this.commLinkText);
                        }
                        else
                        {
                            this.SpawnCommLinkWarning(this.commLinkText);
                        }
                        PlayerPrefs.SetInt("SkipLink", 1);
                        PlayerPrefs.Save();
                    }
                    else if (Application.loadedLevelName == "Level 1-4")
                    {
                        if (GameObject.Find("CommLink") != null)
                        {
                            GameObject.Find("CommLink").GetComponent<CommLinkHandler>().waitTime = 5f;
                            GameObject.Find("CommLink").GetComponent<CommLinkHandler>().UpdateCommLinkText(
                                this.commLinkText);
                        }
                        else
                        {
                            this.SpawnCommLinkWarning(this.commLinkText);
                        }
                    }
                }
                // isPlayerIn makes this block run once even if several qualifying colliders enter,
                // although the collider is also destroyed below.
                if (isPlayerIn == false)
                {
                    // Players come first, so index 0 is used as the player for the vehicle check,
                    // and additional members follow in their inspector order.
                    finalList = cManager.GetPlayerArray();
                    playerCount = finalList.Count;
                    for (int i = 0; i < additionalMembers.Count; i++)
                    {
                        finalList.Add(additionalMembers[i]);
                    }

                    if (m_Hack != null)
                    {
                        m_Hack.Stop();
                    }

                    // Destroying the collider stops further trigger events, so the evacuation
                    // cannot restart.
                    Destroy(collider);
                    particles.Stop();

                    if (finalList[0].GetComponent<Player>().InVehicle())
                    {
                        if (cManager.getCurrentTank() != null)
                        {
                            cManager.VehicleAtEnd(cManager.getCurrentTank());
                        }
                    }
                    cManager.ToggleEnemies(false);
                    Camera.main.GetComponent<TerrainInput>().ToggleInput(false);
                    EasyTouch.instance.enable = false;
                    // The tutorial level focuses the camera on this object and notifies the
                    // tutorial manager; other levels focus on the portal only if one exists.
                    if (Application.loadedLevelName == "Level 1-1")
                    {
                        Camera.main.GetComponent<CameraFollow>().AtEnd(true, transform.position);
                        GameObject tut = GameObject.FindGameObjectWithTag("Tutorial");
                        if (tut != null)
                            tut.GetComponent<TutorialManager>().ReportLevelDone();
                    }
                    else if (this.Portal != null)
                    {
                        Camera.main.GetComponent<CameraFollow>().AtEnd(true, this.Portal.transform.position);
                    }

                    this.isPlayerIn = true;
                    this.getInPlace = true;

                    // Fade Out Widgets
                    UIWidget[] widgets = hudCam.GetComponentsInChildren<UIWidget>();
                    // Widgets tagged Persist stay visible. All others fade to zero alpha over 1
                    // second and their parent's collider is turned off, so faded buttons no longer
                    // take taps.
                    foreach (UIWidget widget in widgets)
                    {
                        if (widget.gameObject.tag != "Persist")
                        {
                            Color widgetColor = widget.color;
                            TweenColor.Begin(widget.gameObject, 1.0f, new Color(widgetColor.r, widgetColor.g, widgetColor.b, 0.0f));

                            if (widget.transform.parent.collider != null)
                            {
                                widget.transform.parent.collider.enabled = false;
                            }
                        }
                    }

                    // Cutscene Letterboxes
                    if (cutsceneCam != null)
                    {
                        // At speed 0.2 an offset of 0.18 takes about 0.9 seconds. The end
                        // coroutines move the bars back by the same offsets.
                        iTween.MoveTo(letterboxes[0], iTween.Hash("position",
                            (letterboxes[0].transform.position + new Vector3(0, 0.18f, 0)),
                            "speed", 0.2f,
                            "delay", 0f,
                            "easetype", iTween.EaseType.linear));

                        iTween.MoveTo(letterboxes[1], iTween.Hash("position",
                            (letterboxes[1].transform.position + new Vector3(0, -0.18f, 0)),
                            "speed", 0.2f,
                            "delay", 0f,
                            "easetype", iTween.EaseType.linear));
                    }

                    this.getInPlace = true;
                    // With a Portal, path-following members are frozen and given an end position
                    // and facing for RunEndSequence. Members without AstarAI loop their Cheer
                    // animation until their turn comes.
                    if (this.Portal != null) { 
                        for (int i = 0; i < finalList.Count; i++)
                        {
                            AstarAI curr = this.finalList[i].GetComponent<AstarAI>();
                            if (curr != null)
                            {
                                curr.canMove = false;
                                curr.speed = 0;
                                this.finalList[i].GetComponent<RVOController>().locked = true;
                                curr.SetEndDirection(this.Portal.transform.position);
                                curr.SetEndPos(this.transform.position);
                            }
                            else
                            {
                                this.finalList[i].animation["Cheer"].wrapMode = WrapMode.Loop;
                                this.finalList[i].animation.Play("Cheer");
                            }
                        }
                    }
                }
            }
		}
	}
	
	/// <summary>
	/// Enables the collider just before OverrideTriggerEnter destroys it. A 3-star result starts
	/// EndMPSequence immediately; lower counts rely on Update's Portal-null branch.
	/// </summary>
	public void ActivateMPSuccess(int _starsEarned)
	{
		if (this.triggerOnce)
			return;

		this.triggerOnce = true;

		if(this.collider != null)
		{
			this.collider.enabled = true;
		}
		this.useMultiplayerBehavior = true;
		this.missionStatus = true;
		this.getInPlace = true;
		this.starsAccrued = _starsEarned;
		this.OverrideTriggerEnter();
		GameObject database = GameObject.Find("ServerController");
		database.GetComponent<ServerController>().isRaiding = false;
		
		database.GetComponent<ServerController>().showAd = true;
		
		database.GetComponent<ServerController>().ReportRaiderAttacked(false);
		
		if(_starsEarned == 3)
			StartCoroutine(this.EndMPSequence(true, _starsEarned));
	}
	
	/// <summary>
	/// A failed raid still takes its star count from MultiplayerObj, and DisplayMPPostMission
	/// counts any non-zero stars as a win, so partial stars still earn loot and ranking.
	/// </summary>
	public void ActivateMPFail()
	{
		if (this.triggerOnce)
			return;

		this.triggerOnce = true;
		GameObject mpObj = GameObject.Find("MultiplayerObj");
		this.starsAccrued = mpObj.GetComponent<MultiplayerObj>().ReturnStarCount();

		if(this.collider != null)
		{
			this.collider.enabled = true;
		}
		this.useMultiplayerBehavior = true;
		this.missionStatus = false;
		this.getInPlace = true;
		this.OverrideTriggerEnter();
		GameObject database = GameObject.Find("ServerController");
		database.GetComponent<ServerController>().isRaiding = false;
		
		database.GetComponent<ServerController>().showAd = true;
		database.GetComponent<ServerController>().ReportRaiderAttacked(false);
	}	
	
	/// <summary>
	/// Opens the evacuation by enabling the trigger and showing the portal. The first additional
	/// member is activated only on the first call.
	/// </summary>
	private void ActivateEvacuation()
	{
		if(this.collider != null)
		{
			this.collider.enabled = true;
		}
		if(!this.onceOnce)
		{
			if(this.additionalMembers.Count > 0)
			{
				this.additionalMembers[0].SetActive(true);
			}
			this.onceOnce = true;
		}
		if(Portal != null) 
		{
			Portal.SetActive(true);
		}
	}
	
	/// <summary>
	/// Waits for the end of the frame, then shows the HUD camera and goes through its children.
	/// ObjectivePopout and CommLink get a 3 second FadeOut, LetterBoxPanel is kept, and MPRaid's
	/// remaining loot is read before it is hidden with everything else.
	/// </summary>
	private IEnumerator EndMPSequence(bool endStatus, int stars)
	{
		yield return new WaitForEndOfFrame();
		
		AstarAI player = GameObject.FindGameObjectWithTag("Player").GetComponent<AstarAI>();
		GameObject.FindGameObjectWithTag("HUDCamera").camera.enabled = true;
		GameObject temp = GameObject.FindGameObjectWithTag("HUDCamera");
		
		for(int i=0; i < temp.transform.childCount; i++)
		{
			if(temp.transform.GetChild(i).name == "ObjectivePopout" 
				|| temp.transform.GetChild(i).name == "CommLink")
			{
				temp.transform.GetChild(i).gameObject.SendMessage("FadeOut", 3, SendMessageOptions.DontRequireReceiver);
			}
			else if(temp.transform.GetChild(i).name == "LetterBoxPanel")
			{
			}
			else if(temp.transform.GetChild(i).name == "MPRaid")
			{
				this.remainingDarkMatter = temp.transform.GetChild(i).gameObject.GetComponent<MPRaidHUDManager>().DMCurrencyChange;
				this.remainingGold = temp.transform.GetChild(i).gameObject.GetComponent<MPRaidHUDManager>().GoldCurrencyChange;
				
				temp.transform.GetChild(i).gameObject.SetActive(false);
			}
			else
			{
				temp.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
		
		// Moves the bars back by the offsets OnTriggerEnter applied, so they leave the screen
		// again.
		iTween.MoveTo(letterboxes[0], iTween.Hash("position",
                            (letterboxes[0].transform.position + new Vector3(0, -0.18f, 0)),
                            "speed", 0.2f,
                            "delay", 0f,
                            "easetype", iTween.EaseType.linear));

        iTween.MoveTo(letterboxes[1], iTween.Hash("position",
                    (letterboxes[1].transform.position + new Vector3(0, 0.18f, 0)),
                    "speed", 0.2f,
                    "delay", 0f,
                    "easetype", iTween.EaseType.linear));
		
		// The combat manager records the actual result here, while CheckForSequenceStop always
		// records success.
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().missionSuccess = endStatus;

		this.DisplayMPPostMission(stars);
	    if (willUseUFO)
	    {
	        UFO.SetActive(true);
	        animToPoint = true;
	    }
	    particles.Play();
	}
	
	/// <summary>
	/// Ends a single-player or cutscene level. It is the same HUD sweep and letterbox retreat as
	/// EndMPSequence, but every non-kept child is hidden, success is always recorded and the
	/// objective popout shows mission complete.
	/// </summary>
	private IEnumerator CheckForSequenceStop()
	{
		yield return new WaitForEndOfFrame();
		
		GameObject.FindGameObjectWithTag("HUDCamera").camera.enabled = true;
		GameObject temp = GameObject.FindGameObjectWithTag("HUDCamera");
		
		for(int i=0; i < temp.transform.childCount; i++)
		{
			Debug.Log(temp.transform.GetChild(i).name);
			
			if(temp.transform.GetChild(i).name == "ObjectivePopout" 
				|| temp.transform.GetChild(i).name == "CommLink")
			{
				temp.transform.GetChild(i).gameObject.SendMessage("FadeOut", 3, SendMessageOptions.DontRequireReceiver);
			}
			else if(temp.transform.GetChild(i).name == "LetterBoxPanel")
			{
			}
			else
			{
				temp.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
		
		iTween.MoveTo(letterboxes[0], iTween.Hash("position",
                            (letterboxes[0].transform.position + new Vector3(0, -0.18f, 0)),
                            "speed", 0.2f,
                            "delay", 0f,
                            "easetype", iTween.EaseType.linear));

        iTween.MoveTo(letterboxes[1], iTween.Hash("position",
                    (letterboxes[1].transform.position + new Vector3(0, 0.18f, 0)),
                    "speed", 0.2f,
                    "delay", 0f,
                    "easetype", iTween.EaseType.linear));
		
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().missionSuccess = true;
		
		GameObject.Find("ObjectivePopout").GetComponent<ObjectivePopoutManager>().DisplayMissionComplete(true);
		
        if (willUseUFO)
        {
            UFO.SetActive(true);
            animToPoint = true;
        }
		particles.Play();
	}
	
	/// <summary>
	/// Starts PlayPortalAnimation after the delay; RunEndSequence uses 0 seconds for removed non-AI
	/// members and 1 second for path-following members.
	/// </summary>
	public IEnumerator PlayPortalFlash(float delay)
	{
		yield return new WaitForSeconds(delay);
	    StartCoroutine(PlayPortalAnimation());
    }

	/// <summary>
	/// Turns every member without an AstarAI to face the portal at its own height, then goes
	/// straight to the waiting phase for the head member.
	/// </summary>
	void EndSequence()
	{
		for(int i = 0; i < finalList.Count; i ++)
		{
			AstarAI curr = finalList[i].GetComponent<AstarAI>();
			if(curr == null)
				finalList[i].transform.LookAt(new Vector3(Portal.transform.position.x, finalList[i].transform.position.y, Portal.transform.position.z));
		}
		this.runSequence = true;
	}

	/// <summary>
	/// A per-frame state machine for finalList[0], which must exist. While runSequence is false the
	/// member is moved. Once it is true, waitTimer counts to 0.35 seconds, or 1.4 if giveTime is
	/// set, and the member is removed.
	/// </summary>
	public void RunEndSequence()
	{
		float timeUntilNextGuy = 0.35f;
		
		if(giveTime)
		{
			timeUntilNextGuy = 1.4f;
		}
		// Read before the branch so the waiting phase knows whether the removed member follows
		// paths: those are kept and flash after 1 second, while others are destroyed and flash at
		// once.
		AstarAI player = finalList[0].GetComponent<AstarAI>();
		Rescue companion;
		
		if(this.runSequence)
		{
			this.waitTimer += Time.deltaTime;
			if(this.waitTimer >= timeUntilNextGuy)
			{
				GameObject temp = finalList[0];
				finalList.RemoveAt(0);
				
				if(player == null)
				{
					Destroy(temp);
					StartCoroutine(PlayPortalFlash(0.0f));
				}
				else
				{
					StartCoroutine(PlayPortalFlash(1.0f));
				}
				
				this.runSequence = false;
				this.waitTimer = 0.0f;
			}
		}
		else
		{
			player = finalList[0].GetComponent<AstarAI>();
			companion = finalList[0].GetComponent<Rescue>();
			
			if(player != null)
			{
				if(player.GetDeathStatus() == false)
				{
					// Within 0.5 units, the member moves to the portal's x and z at its own height
					// at speed 1 and is marked at the end. Farther away, a speed 6 move to this
					// object is issued each frame.
					if(Vector3.Distance(finalList[0].transform.position, transform.position) > 0.5f)
					{
						iTween.MoveTo(finalList[0], iTween.Hash("position",
							transform.position,
							"speed", 6.0f,
							"delay", 0.0f,
							"easetype", iTween.EaseType.linear));
						player.SetMoveToEnd(true);
					}
					else
					{
						iTween.MoveTo(finalList[0], iTween.Hash("position",
							new Vector3(this.Portal.transform.position.x, finalList[0].transform.position.y, this.Portal.transform.position.z),
							"speed", 1.00f,
							"delay", 0.0f,
							"easetype", iTween.EaseType.linear));
						player.SetMoveToEnd(false);
						player.SetAtEnd(true);
						this.runSequence = true;
					}
				}
				else
				{
					// A dead player skips walking. With waitTimer preset to 1.5, which is at least
					// 1.4 and 0.35, it is removed on the very next frame.
					this.runSequence = true;
					this.waitTimer = 1.5f;
				}
			}
			else if(companion != null)
			{
				// Rescued companions walk with Walk, then turn to the portal and play PortalIn.
				// Their presence sets giveTime, so this and every later removal waits 1.4 seconds.
				this.giveTime = true;
				if(Vector3.Distance(finalList[0].transform.position, transform.position) > 0.5f)
				{
					finalList[0].transform.LookAt(new Vector3(transform.position.x, finalList[0].transform.position.y, transform.position.z));
					
					iTween.MoveTo(finalList[0], iTween.Hash("position",
						transform.position,
						"speed", 6.0f,
						"delay", 0.0f,
						"easetype", iTween.EaseType.linear));
					finalList[0].animation.Play("Walk");
				}
				else
				{
					finalList[0].transform.LookAt(new Vector3(Portal.transform.position.x, finalList[0].transform.position.y, Portal.transform.position.z));
					iTween.MoveTo(finalList[0], iTween.Hash("position",
						new Vector3(this.Portal.transform.position.x, finalList[0].transform.position.y, this.Portal.transform.position.z),
						"speed", 1.00f,
						"delay", 0.0f,
						"easetype", iTween.EaseType.linear));
					finalList[0].animation.Stop("Walk");
					finalList[0].animation.Play("PortalIn");
					this.runSequence = true;
				}
			}
			else
			{
				// A member with neither component is not moved; it is destroyed after the 1.4
				// second wait.
				this.giveTime = true;
				this.runSequence = true;
			}
		}
	}

	private void SpawnCommLinkWarning(string commText)
	{
		// Loads the CommLink prefab from Resources, parents the copy under the HUD camera and
		// resets its scale to one, so it keeps its prefab size under the HUD.
		GameObject commLink = Resources.Load("HUD/CommLink") as GameObject;
		GameObject commLinkInstance = Instantiate(commLink, Vector3.zero, Quaternion.identity) as GameObject;
		commLinkInstance.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
		commLinkInstance.transform.localScale = Vector3.one;
		commLinkInstance.transform.position = Vector3.zero;
		commLinkInstance.GetComponent<CommLinkHandler>().UpdateCommLinkText(commText);
	}

	/// <summary>
	/// Makes the panel appear about 2.5 seconds after the raid even if the database callback has
	/// not run yet. In that case scoreChange is still the 0 set in DisplayMPPostMission.
	/// </summary>
	private IEnumerator WaitTimeAndThenDisplay(int _numStars)
	{
		yield return new WaitForSeconds (2.5f);
		
		if(this.displayedPost == false)
		{
			GameObject postLoad = Instantiate (postMPRaid_go, Vector3.zero, Quaternion.identity) as GameObject;
			postLoad.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;	
			postLoad.transform.localScale = Vector3.one;
			postLoad.GetComponent<PostMPPanelManager>().SetLootValues(GoldCurrencyChange, totalGold, DMCurrencyChange, totalDM, scoreChange);
			postLoad.GetComponent<PostMPPanelManager>().SetLootRemainingValues(remainingGold, remainingDarkMatter);
			
			postLoad.GetComponent<PostMPPanelManager>().DisplayEndResults(_numStars);
			
			this.displayedPost = true;
		}
	}
	
	private IEnumerator WaitAndSave(ServerController _database, int oppSkill, bool didWin, int _numStars)
	{
		yield return new WaitForSeconds (0.1f);
		
		// Loads the raider's PlayerLevel object, keyed by this device's identifier, and updates it
		// inside the asynchronous callback.
		_database.m_Client.BigDB.Load ("PlayerLevel", SystemInfo.deviceUniqueIdentifier, delegate(PlayerIOClient.DatabaseObject playerLevel) {
			
			int ourskill = 0;
			int changeInRanking = _database.GetTrophyChange(_database.rankedSkill, oppSkill, didWin);
			
			// Stars scale the trophy change. For example, a change of 30 with 2 stars becomes
			// (int)(30 * 0.667) = 20. With 0 stars the change is used unscaled.
			if(_numStars != 0)
			{
				changeInRanking = (int)(changeInRanking * (_numStars/3.0f));
			}
			
			if(didWin)
			{
				if(playerLevel.Contains("RaidingVictory"))
				{
					playerLevel.Set("RaidingVictory", (1 + playerLevel.GetInt("RaidingVictory")));
				}
				else
				{
					playerLevel.Set("RaidingVictory", 1);
				}
			}
			
			scoreChange = changeInRanking;
			
			ourskill = playerLevel.GetInt ("RankedSkill") + changeInRanking;
			
			// RankedSkill is clamped so it never goes below 0.
			if(ourskill <= 0)
			{
				ourskill = 0;
			}
			
			playerLevel.Set ("RankedSkill", ourskill);
			playerLevel.Save ();
			
			// If the timed display already made the panel, the save still happens but no second
			// panel is created.
			if(this.displayedPost)
				return;
			
			GameObject postLoad = Instantiate (postMPRaid_go, Vector3.zero, Quaternion.identity) as GameObject;
			postLoad.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;	
			postLoad.transform.localScale = Vector3.one;
			postLoad.GetComponent<PostMPPanelManager>().SetLootValues(GoldCurrencyChange, totalGold, DMCurrencyChange, totalDM, scoreChange);
			postLoad.GetComponent<PostMPPanelManager>().SetLootRemainingValues(remainingGold, remainingDarkMatter);
			
			postLoad.GetComponent<PostMPPanelManager>().DisplayEndResults(_numStars);
			
			this.displayedPost = true;
		});
	}
	
	/// <summary>
	/// Win is derived from the star count alone. This method starts the 2.5 second panel timer,
	/// saves player info, computes loot, updates the defender's record, credits the raider and
	/// writes a Raids log entry.
	/// </summary>
	void DisplayMPPostMission(int _numStars)
	{
		bool didWin = (_numStars != 0);
		
		StartCoroutine(WaitTimeAndThenDisplay(_numStars));
		
		ServerController database = GameObject.Find("ServerController").GetComponent<ServerController>();
		database.SavePlayerInfo();
		
		scoreChange = 0;
		DMCurrencyChange = 0;
		GoldCurrencyChange = 0;
		
		totalGold = 0;
		totalDM = 0;
		
		PlayerIOClient.DatabaseObject battlelogInfo = new PlayerIOClient.DatabaseObject();
		
		battlelogInfo.Set ("RaiderKey", SystemInfo.deviceUniqueIdentifier);
		battlelogInfo.Set ("HomeBaseKey", database.RaidingKey);
		battlelogInfo.Set ("RaiderWon", _numStars != 0);
		
		GameObject levelStats = GameObject.Find("PlayerStats");
		
		battlelogInfo.Set ("RaiderLevel", levelStats.GetComponent<PlayerLevelCollection>().PlayerLevel);
		
		GameObject buildings = GameObject.Find("Buildings");
		ProductionCollection[] prodBuildings = buildings.GetComponentsInChildren<ProductionCollection>();
		
		// Calculate Loot
		DMCurrencyChange = totalDM;
		GoldCurrencyChange = totalGold;
		
		// The core bonus depends on this player's TM level minus the raided level. From base 1000:
		// 4 or more gives 50, 3 gives 250, 2 gives 500, 1 gives 900, and 0 or less keeps 1000.
		int diffInLevel = levelStats.GetComponent<PlayerLevelCollection>().TMLevel;
		diffInLevel -= database.RaidingLevel;
		
		int percentageForCore = 1000;
		if(diffInLevel >= 4)
		{
			percentageForCore = (int)(percentageForCore * 0.05f);
		}
		else if(diffInLevel == 3)
		{
			percentageForCore = (int)(percentageForCore * 0.25f);
		}
		else if(diffInLevel == 2)
		{
			percentageForCore = (int)(percentageForCore * 0.50f);
		}
		else if(diffInLevel == 1)
		{
			percentageForCore = (int)(percentageForCore * 0.90f);
		}
		
		GameObject tower = GameObject.FindGameObjectWithTag("MP_Base");
		GameObject[] goldCollectorArray = GameObject.FindGameObjectsWithTag("MP_GoldCollector");
		GameObject[] DMCollectorArray = GameObject.FindGameObjectsWithTag("MP_DMCollector");
		bool didDestroyStuff = false;
		
		// Test for destruction of gold mines
		for(int i=0; i<goldCollectorArray.Length; i++)
		{
			if(goldCollectorArray[i].GetComponent<TowerObject>().isDestroyed)
			{
				GoldCurrencyChange = database.GoldCanWin;
				didDestroyStuff = true;
				break;
			}
		}
		if(didDestroyStuff == false)
		{
			this.GoldCurrencyChange = 0;
			didDestroyStuff = false;
		}
		
		// Test for destruction of DM mines
		for(int i=0; i<DMCollectorArray.Length; i++)
		{
			if(DMCollectorArray[i].GetComponent<TowerObject>().isDestroyed)
			{
				DMCurrencyChange = database.DMCanWin;
				didDestroyStuff = true;
				break;
			}
		}
		
		if(didDestroyStuff == false)
		{
			DMCurrencyChange = 0;
			didDestroyStuff = false;
		}
		
		// Both pending amounts are zeroed in the database controller after being read here.
		database.DMCanWin = 0;
		database.GoldCanWin = 0;
		
		battlelogInfo.Set ("DMCurrencyChange", DMCurrencyChange);
		battlelogInfo.Set ("GoldCurrencyChange", GoldCurrencyChange);
		// Copied into locals before the core bonus is added, so the defender's lost totals exclude
		// that bonus while the raider's credit includes it.
		int goldStolen = GoldCurrencyChange;
		int DarkMatterStolen = DMCurrencyChange;
		
		// Save Defender's Base
		database.m_Client.BigDB.Load ("PlayerLevel", database.RaidingKey, delegate(PlayerIOClient.DatabaseObject value) {
			
			// Kept at 6 when the raided key is FakeAccount, because the defender's skill is read
			// only for real accounts; WaitAndSave uses it as the opponent skill.
			int lastOppSkill = 6;
			
			if(database.RaidingKey != "FakeAccount")
			{	
				if(value.Contains("GoldCurrencyLost"))
				{
					int defenderGoldLost = value.GetInt("GoldCurrencyLost");
					value.Set("GoldCurrencyLost", defenderGoldLost + goldStolen);
				}
				else
				{
					value.Set("GoldCurrencyLost", goldStolen);
				}
				
				if(value.Contains("DMCurrencyLost"))
				{
					int defenderDMLost = value.GetInt("DMCurrencyLost");
					value.Set("DMCurrencyLost", defenderDMLost + DarkMatterStolen);
				}
				else
				{
					value.Set("DMCurrencyLost", DarkMatterStolen);
				}
				
				// Set Shield Time
				if(_numStars == 2) 		// Two Stars
				{
					value.Set ("isShielded", true);
					value.Set ("ShieldEndTime", System.DateTime.UtcNow.AddHours(12));
				}
				
				else if(_numStars == 3)  // Three Stars
				{
					value.Set ("isShielded", true);
					value.Set ("ShieldEndTime", System.DateTime.UtcNow.AddHours(16));
				}
				
				if(didWin == false)
				{
					if(value.Contains("DefenseVictory"))
					{
						value.Set("DefenseVictory", (1 + value.GetInt("DefenseVictory")));
					}
					else
					{
						value.Set("DefenseVictory", 1);
					}
					
					
				}
				
				value.Set ("isBeingAttacked", false);	// End raid
				value.Set ("AttackTimeStart", System.DateTime.UtcNow);
				
				lastOppSkill = value.GetInt ("RankedSkill");
				
				// The defender's change uses the same trophy formula with the roles swapped and
				// the result inverted; like the raider's, it is clamped at 0.
				int changeInRanking = database.GetTrophyChange(lastOppSkill, database.rankedSkill, !didWin);
				
				int ourskill = changeInRanking + value.GetInt ("RankedSkill");
				
				if(ourskill <= 0)
				{
					ourskill = 0;
				}
				
				value.Set ("RankedSkill", ourskill);
				
			}
			
			value.Save ();
			// The raider's record is saved only after the defender's has loaded and been saved, so
			// the raider's ranking uses the defender's current skill.
			StartCoroutine(WaitAndSave(database, lastOppSkill, didWin, _numStars));
		});
		
		// The core bonus goes to both currencies only when the MP_Base tower was destroyed, after
		// the battle log values were set above.
		if(tower.GetComponent<TowerObject>().isDestroyed)
		{
			DMCurrencyChange += percentageForCore;
			GoldCurrencyChange += percentageForCore;
		}
		
	    ItemManager.Instance.AddGold(this.GoldCurrencyChange);
	    ItemManager.Instance.AddDarkMatter(this.DMCurrencyChange);

		battlelogInfo.Set("RaiderName", database.RaidinguserName);
		battlelogInfo.Set("RaidTime", System.DateTime.UtcNow.ToString());
		
		if(database.RaidingKey != "FakeAccount")
		{
			// Only real accounts get a Raids entry. The callback sets the loot fields again from
			// the member fields as they are when it runs, rather than from the values stored in
			// battlelogInfo.
			database.m_Client.BigDB.CreateObject ("Raids", null, battlelogInfo, delegate(PlayerIOClient.DatabaseObject value) {
				
				value.Set ("RaiderKey", SystemInfo.deviceUniqueIdentifier);
				value.Set ("HomeBaseKey", database.RaidingKey);
				value.Set ("RaiderWon", _numStars != 0);
				value.Set("RaiderName", database.userName);
				value.Set("RaidTime", System.DateTime.UtcNow.ToString());
				value.Set("Performance", _numStars);
				value.Set("DMCurrencyChange", DMCurrencyChange);
				value.Set("GoldCurrencyChange", GoldCurrencyChange);
				
				value.Save ();	
			});
		}
	}
}
