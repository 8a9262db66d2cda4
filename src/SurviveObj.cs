/*
 * An objective that passes only if every GameObject in survivors still exists once the end has
 * started. Start records the list's length as a baseline. CheckObjective drops destroyed entries;
 * if any were lost, it marks the objective failed and shows it through the objective popout.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurviveObj : Objective
{
    public List<GameObject> survivors;
    private Camera UICamera;
    private ObjectivePopoutManager objManager;
    private int totalCount;

    // Use this for initialization
    void Start()
    {
        base.Start();

        UICamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;

        objManager = GameObject.Find("ObjectivePopout").GetComponent<ObjectivePopoutManager>();

        icons = null;

        if (objType == ObjectiveType.Secondary)
        {
            isOptional = true;
        }

        // Every later check compares against this starting count, and an empty list gives a
        // baseline of zero.
        totalCount = survivors.Count;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override bool CheckObjective()
    {
        // Once entries have been removed, later calls return false here and never reach the
        // failure branch again.
        if (survivors.Count != totalCount)
        {
            return false;
        }

        for (int i = 0; i < survivors.Count; ++i)
        {
            if (survivors[i] == null)
            {
                // Destroyed GameObjects compare equal to null in Unity, so lost survivors are
                // taken out of the list here.
                survivors.Remove(survivors[i]);
            }
        }

        // endStarted comes from the base Objective. For example, with 3 survivors all present and
        // the end started, this returns true.
        if ((survivors.Count == totalCount) && endStarted)
        {
            return true;
        }

        if (survivors.Count < totalCount)
        {
            isFailed = true;
            objManager.AddObjectiveToShow(this);
            objManager.DisplayMissionStatus();
        }
        return false;
    }

    /// <summary>
    /// Maps keywords in objectiveName to a completion caption, checked in order so the first match
    /// wins. A name that matches none gets "Eliminated".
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
