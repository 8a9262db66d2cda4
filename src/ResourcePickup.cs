/*
 * Collectible for currency, artifacts and time gems. A time gem whose id is already stored in
 * PlayerPrefs is destroyed at start, so a gem is collected only once. Touching it with a hero,
 * companion or vehicle shows feedback, reports the type and value to the mission controller, runs
 * tutorial hooks in the first level and refreshes the store's currency. Gold and Antimatter then
 * end through the reporting, deactivating path, and the rest through the destroying one.
 */
using UnityEngine;

public class ResourcePickup : Pickup {

	public string id;
    public Pickups pickupType;
	public GameObject textPopup;
	public GameObject textTarget;

	public AudioSource m_PickupSound;
	// Use this for initialization
	void Start () {
		base.Start();
        if (pickupType == Pickups.TimeGem)
        {
            // Any stored value under the key counts as collected.
            if (PlayerPrefs.HasKey(id))
            {
                Destroy(this.gameObject);
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();
    }

    /// <summary>
    /// The cast to int is sent to ReportPickup, so the order fixes the codes: Antimatter 0, Gold 1,
    /// Artifact 2, TimeGem 3.
    /// </summary>
    public enum Pickups
    {
		Antimatter,
		Gold,
		Artifact,
        TimeGem
    };

    protected override void OnTriggerEnter(Collider col)
    {
		if(col.tag == "Player" || col.tag == "Companions" || col.tag == "Vehicle_Control") {
            if(pickupType == Pickups.TimeGem)
            {
				// The text target and the sound are unparented so destroying the pickup does not
				// destroy them with it.
				textTarget.transform.parent = null;
				Camera uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
				textPopup.transform.parent = uiCamera.transform;
				textPopup.transform.localScale = Vector3.zero;
				textPopup.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
				textPopup.GetComponent<UIFollowTarget>().uiCamera = uiCamera;
				textPopup.gameObject.SetActive(true);
				if (m_PickupSound != null)
				{
					m_PickupSound.transform.parent = null;
					m_PickupSound.Play();
				}

			}
			else {
				// For example, a pickupValue of 25 shows +25.
				SpawnText("+" + pickupValue);
			}

			GameObject missionController = GameManager.Instance.m_MissionController;
			if(missionController != null) {
				missionController.GetComponent<MissionController>().ReportPickup((int)pickupType, pickupValue);
                if (pickupType == Pickups.TimeGem)
                {
                    // The gem is marked collected only when a mission controller exists.
                    PlayerPrefs.SetInt(id, 1);
                    PlayerPrefs.Save();

                    //if this is the tutorial level, ask if the gem just picked up is part of the tutorial.
                    if (Application.loadedLevelName == "Level 1-1")
                    {
                        GameObject tutorial = GameObject.FindGameObjectWithTag("Tutorial");

                        if (tutorial != null)
                        {
                            TutorialManager tutManager = tutorial.GetComponent<TutorialManager>();
                            // The tutorial advances only if its current step waits for a gem
                            // pickup.
                            if (tutManager != null && tutManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PickUpGem)
                            {
                                tutManager.NextPage();
                            }
                        }
                        
                    }
                }
                //gold pickup
                else if (pickupType == Pickups.Gold || pickupType == Pickups.Antimatter)
                {
                    if (Application.loadedLevelName == "Level 1-1")
                    {
                        GameObject tut = GameObject.FindGameObjectWithTag("Tutorial");
                        if(tut != null)
                        {
                            TutorialManager tutManager = tut.GetComponent<TutorialManager>();

                            if(tutManager != null)
                            {
                                GameObject combat = GameObject.Find("Combat Manager");
                                combat.GetComponent<CombatManager>().CheckPickups();
                            }
                        }
                    }
                }
            }
			// Needs an object tagged Store; the message goes to it and all its children.
			GameObject.FindGameObjectWithTag("Store").BroadcastMessage("UpdateCurrency");

			if(pickupType == Pickups.Gold || pickupType == Pickups.Antimatter) {
                CleanUpResource(col);
            }
            else
            {
                base.OnTriggerEnter(col);
            }
        }
    }

    public override void OnTap(Gesture gesture)
    {
        base.OnTap(gesture);
    }
}
