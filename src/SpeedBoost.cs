/*
 * When StartTurbo is called with m_bInit set, waits 5.3 seconds and then turns off the speed boost
 * on the parent's AstarAI.
 */
using UnityEngine;
using System.Collections;

public class SpeedBoost : MonoBehaviour
{
    public bool m_bInit;
    bool _isAlive = false;

    public void StartTurbo()
    {
        if (m_bInit)
	{
        StartCoroutine(CheckIfAlive());
	}

    }

    IEnumerator CheckIfAlive()
    {
        _isAlive = true;
        yield return new WaitForSeconds(5.3f);
        transform.parent.GetComponent<AstarAI>().SetSpeedBoost(false);

    }

}
