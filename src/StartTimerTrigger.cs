/*
 * Starts the parent TimerObj's countdown when an object tagged Player or Companions enters this
 * trigger.
 */
using UnityEngine;

public class StartTimerTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.tag == "Companions")
        {
            transform.parent.GetComponent<TimerObj>().SetStart(true);
        }
    }
}
