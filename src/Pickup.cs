/*
 * Collectible world object that also turns taps into hero movement. Start subscribes OnTap to
 * single and double taps and, after a short delay, finds the combat manager, whose current hero
 * Update then rereads every frame. A tap with at most one touch passes the tapped point to that
 * hero's DetermineTargetFormation and shows a shrinking move cursor there. Each collection path
 * waits for the effect's animation to finish: OnTriggerEnter then destroys the pickup, HideThis
 * deactivates it, CleanUpResource deactivates it and reports it, and ActivateResource restores a
 * deactivated one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class Pickup : InteractiveObject
{
    /// <summary>
    /// Shown at the pickup's position on collection; the coroutines need it to hold a
    /// MODifyer/Animator child with an Animation, and they wait for that animation to finish.
    /// </summary>
    public GameObject m_pickupEffect;
    /// <summary>
    /// When null, a child named Points is shown and hidden in its place, so one of the two must
    /// exist.
    /// </summary>
    public GameObject m_model;
    public string pickupText = string.Empty;
    /// <summary>
    /// Amount carried by the pickup; Start forces 100 for the health pack clone, and the spawner
    /// sets it to the queued quantity.
    /// </summary>
    public int pickupValue = 1;
    public GameObject floatingTextPrefab;
    public Color fontColor;

    public GameObject N1;
    public GameObject N2;
    public GameObject N3;

    private AstarAI player;
    /// <summary>
    /// Flips on each multi-touch tap; first_spot holds the point of the tap that set it.
    /// </summary>
    private bool did_double = false;
    private Vector3 first_spot;
    private GameObject sph;
    private Tweener tween;
    private CombatManager m_Combat;
    // Use this for initialization
    public override void Start()
    {
        base.Start();
        input.onTap += OnTap;
        input.onDoubleTap += OnTap;
        // Until this coroutine finishes, player and m_Combat are null and OnTap returns without
        // moving anyone.
        StartCoroutine(FindCombatManager());
        sph = GameObject.FindGameObjectWithTag("MoveCursor");
        // Matches only an unrenamed clone of that prefab; any other instance keeps the value set
        // on it.
        if (this.gameObject.name == "Pickup_Health Pack(Clone)")
        {
            pickupValue = 100;
        }
    }
	
	private IEnumerator FindCombatManager()
    {
        yield return new WaitForSeconds(0.1f);
        GameObject combat = GameObject.Find("Combat Manager");
        if (combat != null)
        {
            // With no current hero, player stays null but m_Combat is still kept, so Update picks
            // up a hero once one appears.
            if (combat.GetComponent<CombatManager>().getNextPlayer() != null)
                player = combat.GetComponent<CombatManager>().getNextPlayer().GetComponent<AstarAI>();
            m_Combat = combat.GetComponent<CombatManager>();
        }
        
    }
	
    // Update is called once per frame
    public override void Update()
    {
        base.Update();
        
        if (m_Combat != null && m_Combat.getNextPlayer() != null)
        {
            player = m_Combat.getNextPlayer().GetComponent<AstarAI>();
        }
    }

    public virtual void OnTap(Gesture gesture)
    {
        if (gesture.touchCount <= 1)
        {
            Vector3 point = gesture.point;

            // A point of exactly zero is treated as a tap that hit nothing, and with no hero found
            // yet there is nobody to move, so no move is issued.
            if ((point.x == 0 && point.y == 0 && point.z == 0) || player == null)
            {
                return;
            }

            player.DetermineTargetFormation(point);

            //Display Move Cursor
            sph.transform.position = point + new Vector3(0,0.1f,0);
            sph.transform.localScale = new Vector3(.5f, .5f, .5f);

            if (tween != null)
            {
                tween.Kill();
            }

            tween = HOTween.To(sph.transform, 1, new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutQuad));
        }
        else
        {
            // Multi-touch taps alternate: the first records its point and sets the flag, the next
            // clears it; neither moves the hero.
            if (did_double)
            {
                did_double = false;
                return;
            }
            else
            {
                first_spot = gesture.point;
                did_double = true;
                return;
            }
        }
    }

    protected virtual void OnTriggerEnter(Collider col)
    {
        // Every collider tag reaches this base handler; the subclasses filter colliders by tag
        // before calling it.
        MeshRenderer ren = this.gameObject.GetComponent<MeshRenderer>();
        MeshRenderer[] rens = this.gameObject.GetComponentsInChildren<MeshRenderer>();
        if (ren != null)
        {
            ren.enabled = false;
        }
        for (int i = 0; i < rens.Length; i++)
        {
            rens[i].enabled = false;
        }

        this.gameObject.collider.enabled = false;
        m_pickupEffect.transform.position = this.transform.position;
        if (m_model != null)
        {
            m_model.SetActive(false);
        }
        else
        {
            this.transform.FindChild("Points").gameObject.SetActive(false);
        }
        m_pickupEffect.SetActive(true);

        StartCoroutine(DestroySelf());
    }

    public void HideThis()
    {
        // Same hiding steps as OnTriggerEnter, but HideSelf only deactivates the object, so
        // ActivateResource can show it again later.
        MeshRenderer ren = this.gameObject.GetComponent<MeshRenderer>();
        MeshRenderer[] rens = this.gameObject.GetComponentsInChildren<MeshRenderer>();
        if (ren != null)
        {
            ren.enabled = false;
        }
        for (int i = 0; i < rens.Length; i++)
        {
            rens[i].enabled = false;
        }

        this.gameObject.collider.enabled = false;
        m_pickupEffect.transform.position = this.transform.position;
        if (m_model != null)
        {
            m_model.SetActive(false);
        }
        else
        {
            this.transform.FindChild("Points").gameObject.SetActive(false);
        }
        m_pickupEffect.SetActive(true);
       
        StartCoroutine(HideSelf());
    }

    IEnumerator HideSelf()
    {
        Animation modAnim = m_pickupEffect.gameObject.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>();
        modAnim.Play();
        // Polls once per frame; if the clip is not playing right after Play, the loop ends on the
        // first check.
        while (modAnim.isPlaying)
        {
            yield return null;
        }
        

        m_pickupEffect.SetActive(false);
        this.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    IEnumerator DestroySelf()
    {
        Animation modAnim = m_pickupEffect.gameObject.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>();
        modAnim.Play();
        while (modAnim.isPlaying)
        {
            yield return null;
        }

        m_pickupEffect.SetActive(false);
        this.gameObject.SetActive(false);
        Destroy(m_pickupEffect);
        Destroy(this.gameObject);
    }

    IEnumerator CleanupPickupEffect()
    {
        Animation modAnim = m_pickupEffect.gameObject.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>();
        modAnim.Play();
        while (modAnim.isPlaying)
        {
            yield return null;
        }

        m_pickupEffect.SetActive(false);
        this.gameObject.SetActive(false);
        
        // Needs m_Combat from FindCombatManager; the report happens after the pickup is already
        // inactive.
        m_Combat.ReportPickup(this.gameObject);
    }

    //used to activate resource
    public void ActivateResource()
    {
        m_pickupEffect.SetActive(false);
        if (m_model != null)
        {
            m_model.SetActive(true);
        }
        else
        {
            this.transform.FindChild("Points").gameObject.SetActive(true);
        }
        // The object is activated before its renderers are gathered, because
        // GetComponentsInChildren skips inactive objects unless asked to include them.
        this.gameObject.SetActive(true);
        // Renderers hidden by HideThis are shown again.
        foreach (MeshRenderer ren in this.gameObject.GetComponentsInChildren<MeshRenderer>())
        {
            ren.enabled = true;
        }
        this.gameObject.collider.enabled = true;
    }

    public void CleanUpResource(Collider col)
    {
        // Unlike OnTriggerEnter, this leaves the mesh renderers enabled and only swaps the
        // collider, model and effect before the reporting coroutine.
        this.gameObject.collider.enabled = false;
        m_pickupEffect.transform.position = this.transform.position;
        if (m_model != null)
        {
            m_model.SetActive(false);
        }
        else
        {
            this.transform.FindChild("Points").gameObject.SetActive(false);
        }
        m_pickupEffect.SetActive(true);
        


        StartCoroutine(CleanupPickupEffect());
    }

    protected virtual void SpawnText(string pickupText)
    {
        GameObject go = Instantiate(floatingTextPrefab, transform.position + (transform.up * 2), Quaternion.identity) as GameObject;

        HUDText hudText = go.GetComponent<HUDText>();

        go.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
        UIFollowTarget uiFollow = go.AddComponent("UIFollowTarget") as UIFollowTarget;
        uiFollow.gameCamera = Camera.mainCamera;
        uiFollow.uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
        // The text follows the current hero rather than the pickup; with no hero it has no follow
        // target.
        if(player != null) {
            uiFollow.target = player.transform;
        }

        go.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
        hudText.transform.localScale = new Vector3(1f, 1f, 1f);
        hudText.Add(pickupText, fontColor, 0.5f);
    }
}
