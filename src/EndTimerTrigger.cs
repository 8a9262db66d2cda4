using UnityEngine;

/// <summary>
/// Child of the TimerObj; the player or a companion reaching it stops the countdown.
/// </summary>
public class EndTimerTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.tag == "Companions")
        {
            transform.parent.GetComponent<TimerObj>().SetEndReached(true);
        }
    }

    public void TriggerTheEnd()
    {
        transform.parent.GetComponent<TimerObj>().SetEndReached(true);
    }

    /// <summary>
    /// Setting pause stops the TimerObj's countdown, its delay as well as the main one.
    /// </summary>
    public void Pause()
    {
        transform.parent.GetComponent<TimerObj>().pause = true;
    }
}
