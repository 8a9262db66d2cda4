/*
 * When the Player enters this trigger, marks the parent StealthObj complete, but only the first
 * time. The stealth achievement is reported only if the objective has not already failed.
 */
using UnityEngine;

public class StealthEndTrigger : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" && !transform.parent.GetComponent<StealthObj>().GetComplete())
        {
            transform.parent.GetComponent<StealthObj>().SetComplete(true);

            if( !transform.parent.GetComponent<StealthObj>().IsFailed() ) 
            {
                AchievementManager.Instance.ReportStealthUnlock();
            }
        }
    }
}
