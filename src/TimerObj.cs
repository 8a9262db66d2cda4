/*
 * Runs a timed objective. An optional pre-start delay counts DelaySet down; then the main
 * countdown runs TimeSet down to zero unless SetEndReached is called first. Start spawns a HUD
 * timer label and, outside "MP Level 1", a target icon. Update decrements the active value each
 * frame and redraws the label, which flashes red in the last 30 seconds. On failure, the level
 * ends after 2.5 seconds, or with UseMultiplayerBehavior a result is reported once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimerObj : Objective
{
    /// <summary>
    /// TimeSet is both the main countdown in seconds and the value shown. It is decremented in
    /// place, so its inspector value is the starting time.
    /// </summary>
    public float TimeSet = 1.0f;
    public float DelaySet = 30.0f;
    public Transform target;
    public bool pause = false;
    public GameObject timerPrefab;
    private float timer;
    private float timerTimer;
    public bool UseMultiplayerBehavior;
    public bool StartWithDelay = false;
    private bool startTimer = false;
    private bool endReached = false;
    private UILabel timerLabel;
    /// <summary>
    /// Seconds since the current red flash began. Zero means no flash is running, which is how
    /// UpdateTimer decides to start one.
    /// </summary>
    private float fadeTimer = 0.0f;
    /// <summary>
    /// killLevelTimer measures time since failure in single-player mode. killLevel makes the level
    /// ending or the multiplayer report happen only once.
    /// </summary>
    private float killLevelTimer = 0.0f;
    private bool killLevel = false;
    private Camera UICamera;
    private ObjectivePopoutManager objManager;
    private GameObject cManager;
    // Use this for initialization
    void Start()
    {
        base.Start();

        UICamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;

        objManager = GameObject.Find("ObjectivePopout").GetComponent<ObjectivePopoutManager>();

        //add the target pointer for this 
        icons = new List<GameObject>();

        // The target icon is skipped on the level named "MP Level 1" and for objectives of type
        // None, which leaves icons empty.
        if (Application.loadedLevelName != "MP Level 1")
        {
            if (objType != ObjectiveType.None)
            {
                GameObject icon;

                if (objType == ObjectiveType.Primary)
                {
                    icon = (GameObject)Instantiate(Resources.Load("HUD/PrimaryIcon"));
                }
                else
                {
                    icon = (GameObject)Instantiate(Resources.Load("HUD/SecondaryIcon"));
                }

                icon.transform.parent = UICamera.transform;
                icon.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
                icon.GetComponent<UIFollowTarget>().uiCamera = UICamera;
                icon.GetComponent<UIFollowTarget>().target = target;

                icons.Add(icon);
            }
        }

        if (objType == ObjectiveType.Secondary)
        {
            isOptional = true;
        }

        // SpawnTimer has to run before UpdateTimer or SetStart, because both use the timerLabel it
        // sets.
        SpawnTimer();

        cManager = GameObject.Find("Combat Manager");

        // With a start delay, the delay countdown begins at once. Enemies and towers stay off
        // until SetStart is called or, in multiplayer mode, until the delay runs out.
        if (StartWithDelay)
        {
            startTimer = true;
            if (cManager != null)
            {
                cManager.GetComponent<CombatManager>().ToggleEnemies(false);
                cManager.GetComponent<CombatManager>().ToggleTowers(false);
            }
        }

    }

    /// <summary>
    /// Skips any remaining delay and starts the main countdown; clearing DelaySet and
    /// StartWithDelay sends Update straight to TimeSet. When a Combat Manager exists, it also
    /// re-enables enemies and towers.
    /// </summary>
    public void SetStart(bool state)
    {
        startTimer = state;
        DelaySet = 0.0f;
        StartWithDelay = false;

        if (cManager != null)
        {
            // StopAllCoroutines can end FlashTimer mid-fade, so fadeTimer and the label colour are
            // reset by hand here.
            StopAllCoroutines();
            fadeTimer = 0.0f;
            timerLabel.color = Color.white;
            cManager.GetComponent<CombatManager>().ToggleEnemies(true);
            cManager.GetComponent<CombatManager>().ToggleTowers(true);
        }

        HideOpponentButton();
    }

    public void HideOpponentButton()
    {
        GameObject MPHud = GameObject.Find("MPRaid");

        if (MPHud != null)
        {
            MPHud.GetComponent<MPRaidHUDManager>().RaidStarted();
        }
    }

    public void SetEndReached(bool state)
    {
        endReached = state;
    }

    public float GetCurrentTime()
    {
        return TimeSet;
    }

    void SpawnTimer()
    {
        timerPrefab = Instantiate(timerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        timerPrefab.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform; ;
        timerPrefab.transform.localScale = Vector3.one;
        timerLabel = timerPrefab.GetComponentInChildren<UILabel>();
        UpdateTimer();
    }

    /// <summary>
    /// Writes whichever countdown is active as minutes:seconds, truncating fractions. For example,
    /// 125.7 seconds gives 2 minutes and 5 seconds, shown as "2:05".
    /// </summary>
    void UpdateTimer()
    {
        int minutes, seconds;

        if (StartWithDelay)
        {
            minutes = (int)DelaySet / 60;
            seconds = (int)DelaySet % 60;
        }
        else
        {
            minutes = (int)TimeSet / 60;
            seconds = (int)TimeSet % 60;
        }

        string secs = seconds.ToString("00");

        timerLabel.text = minutes + ":" + secs;

        if (timerLabel.transform.parent.GetComponent<UIAnchor>().uiCamera == null)
        {
            timerLabel.transform.parent.GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
        }

        // In the last 30 seconds of either countdown, a flash starts whenever none is running.
        // After that, fadeTimer grows by the frame time on each call, and this value drives the
        // colour in FlashTimer.
        if (TimeSet <= 30.0f || (DelaySet <= 30.0f && StartWithDelay))
        {
            if (fadeTimer == 0.0f)
            {
                StartCoroutine(FlashTimer());
            }
            fadeTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Fades the label from white to red while fadeTimer goes from 0 to 1, then back to white from
    /// 1 to 2, sampling every 0.1 seconds. For example, both 0.5 and 1.5 give the colour (1, 0.5,
    /// 0.5). At 2, fadeTimer is reset to zero so the next flash can start.
    /// </summary>
    private IEnumerator FlashTimer()
    {
        bool faded = false;

        while (!faded)
        {
            Color widgColor = Color.white;
            Color redValues = Color.red;

            float fadeModifier = fadeTimer - 1.0f;

            if (fadeTimer < 1.0f)
            {
                timerLabel.color = new Color(1, 1 - (1 * fadeTimer), 1 - (1 * fadeTimer), 1);
            }
            else
            {
                timerLabel.color = new Color(1, 1 * fadeModifier, 1 * fadeModifier, 1);
            }

            yield return new WaitForSeconds(.1f);

            if (fadeTimer >= 2.0f)
            {
                fadeTimer = 0.0f;
                timerLabel.color = Color.white;
                faded = true;
            }
        }

    }

    /// <summary>
    /// Failure handling runs first, then the active countdown is advanced.
    /// </summary>
    void Update()
    {
        if (isFailed && !UseMultiplayerBehavior)
        {
            killLevelTimer += Time.deltaTime;
            if (killLevelTimer >= 2.50f)
            {
                if (!killLevel)
                {
                    GameObject.Find("Combat Manager").GetComponent<CombatManager>().KillThisLevel();
                }
                killLevel = true;
            }
        }
        else if (isFailed && UseMultiplayerBehavior && !killLevel)
        {

            killLevel = true;
            GameObject mpObj = GameObject.Find("MultiplayerObj");
            if (mpObj != null)
            {
                GameObject evacCanvas = GameObject.Find("Evacuation");

                // With a MultiplayerObj present, a star count above zero is shown as success with
                // that count and logged as a win, while zero stars is shown and logged as a loss.
                // Without one, only the failure screen is triggered.
                if (mpObj.GetComponent<MultiplayerObj>().ReturnStarCount() > 0)
                {
                    if (evacCanvas != null)
                    {
                        evacCanvas.SendMessage("ActivateMPSuccess", mpObj.GetComponent<MultiplayerObj>().ReturnStarCount());
                    }

                    GA.API.Design.NewEvent("Win Count: " + mpObj.GetComponent<MultiplayerObj>().ReturnStarCount().ToString() + " Stars");
                    FlurryBinding.logEvent("Win Count: " + mpObj.GetComponent<MultiplayerObj>().ReturnStarCount().ToString() + " Stars", false);
                }
                else
                {
                    if (evacCanvas != null)
                    {
                        evacCanvas.SendMessage("ActivateMPFail");
                    }

                    GA.API.Design.NewEvent("Loss Count: 0 stars");
                    FlurryBinding.logEvent("Loss Count: 0 stars", false);
                }
            }
            else
            {
                GameObject evacCanvas = GameObject.Find("Evacuation");

                if (evacCanvas != null)
                {
                    evacCanvas.SendMessage("ActivateMPFail");
                }
            }
        }

        if (StartWithDelay)
        {
            // In multiplayer, enemies and towers are forced off on every delay frame. The first
            // frame on which the Combat Manager's targetArray is non-empty ends the delay early
            // through SetStart and skips the rest of that frame.
            if (UseMultiplayerBehavior && cManager != null)
            {
                cManager.GetComponent<CombatManager>().ToggleEnemies(false);
                cManager.GetComponent<CombatManager>().ToggleTowers(false);
                if (cManager.GetComponent<CombatManager>().targetArray.Count != 0)
                {
                    Debug.Log("Attackers!");
                    SetStart(true);
                    return;
                }
            }

            // When the delay reaches zero, the main countdown takes over from the next frame. In
            // multiplayer, enemies, towers and the raid HUD are switched on at that moment.
            if (DelaySet <= 0.0f)
            {
                StartWithDelay = false;
                if (UseMultiplayerBehavior && cManager != null)
                {
                    cManager.GetComponent<CombatManager>().ToggleEnemies(true);
                    cManager.GetComponent<CombatManager>().ToggleTowers(true);
                    HideOpponentButton();
                }
            }

            if (DelaySet > 0.0f && startTimer && !pause)
            {
                DelaySet -= Time.deltaTime;
            }

            if (DelaySet > 0.0f && !pause)
            {
                UpdateTimer();
            }
        }
        else
        {
            // The main countdown stops once the end is reached, so the remaining TimeSet keeps the
            // success check true.
            if (TimeSet > 0.0f && startTimer && !endReached && !pause)
            {
                TimeSet -= Time.deltaTime;
            }

            if (TimeSet > 0.0f && !pause)
            {
                UpdateTimer();
            }
        }
    }

    /// <summary>
    /// Success needs time left, the end reached and an icon to remove. The first such call destroys
    /// the icon and returns true, and later calls return false. Failure is set once when time runs
    /// out, and only single-player mode shows it in the popout.
    /// </summary>
    public override bool CheckObjective()
    {

        //check to see if the timer is still going and the end has been reached
        if (TimeSet > 0.0f && endReached)
        {
            if (icons.Count > 0)
            {
                GameObject icon = icons[0];
                icons.Remove(icon);
                Destroy(icon);

                return true;
            }
        }
        else if (TimeSet <= 0.0f && !isFailed)
        {
            if (icons.Count > 0)
            {
                GameObject icon = icons[0];
                icons.Remove(icon);
                Destroy(icon);
            }
            isFailed = true;

            if (!UseMultiplayerBehavior)
            {
                objManager.AddObjectiveToShow(this);
                objManager.DisplayMissionStatus();
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the caption for the first matching keyword, with "Eliminated" as the fallback. The
    /// order also settles overlaps: a name containing both "Towers" and "Tanks" gives "Towers
    /// Destroyed".
    /// </summary>
    private string GetEndString()
    {
        string completeString = string.Empty;
        Debug.Log(objectiveName);

        if (objectiveName.Contains("Harvesters"))
        {
            completeString = "Dark Matter Harvesters Destroyed";
        }
        else if (objectiveName.Contains("Towers"))
        {
            completeString = "Towers Destroyed";
        }
        else if (objectiveName.Contains("Aliens") || objectiveName.Contains("Invaders"))
        {
            completeString = "Aliens Eliminated";
        }
        else if (objectiveName.Contains("Robot Monkeys"))
        {
            completeString = "Robot Monkeys Eliminated";
        }
        else if (objectiveName.Contains("Tanks"))
        {
            completeString = "Tanks Destroyed";
        }
        else if (objectiveName.Contains("Shield"))
        {
            completeString = "Shield Generators Destroyed";
        }
        else if (objectiveName.Contains("Portals") || objectiveName.Contains("Armory"))
        {
            completeString = "Portals Destroyed";
        }
        else if (objectiveName.Contains("Slaves"))
        {
            completeString = "Slaves Freed";
        }
        else if (objectiveName.Contains("Devices"))
        {
            completeString = "Devices Destroyed";
        }
        else
        {
            completeString = "Eliminated";
        }

        return completeString;
    }
}
