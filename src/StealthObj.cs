using UnityEngine;

/// <summary>
/// Stealth objective that fails as soon as combat reports attackers once its start trigger has
/// started tracking, unless the end trigger already marked it complete.
/// </summary>
public class StealthObj : Objective
{
    private bool startObjTracking = false;
    private bool completed = false;
    public ObjectiveManager objPopout;
    CombatManager c_manager;

    // Use this for initialization
    void Start()
    {
        base.Start();

        c_manager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();

        if( objType == ObjectiveType.Secondary )
        {
            isOptional = true;
        }

        objPopout = transform.parent.GetComponent<ObjectiveManager>();
    }
    
    public void SetStart(bool state)
    {
        startObjTracking = state;
    }

    public bool GetStart()
    {
        return startObjTracking;
    }

    public void SetComplete(bool state)
    {
        completed = state;
    }

    public bool GetComplete()
    {
        return completed;
    }

    void Update()
    {
        // Runs every frame but reports only once, since isFailed latches true and is never reset
        // here.
        if (startObjTracking && !isFailed && !c_manager.noAttackers() && !completed)
        {
            isFailed = true;
            objPopout.getObjPop().AddObjectiveToShow(this);
            objPopout.getObjPop().DisplayMissionStatus();
        }
    }

    public override bool CheckObjective()
    {
        // A failure takes precedence, so reaching the end after being spotted still returns false.
        if (isFailed)
        {
            return false;
        }
        else if (completed)
        {
            return true;
        }
        return false;
    }
}
