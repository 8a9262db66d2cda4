/*
 * Switches the parent Player's magnet on and checks every half second whether this object's
 * particle system or its children are still alive. Once none are, it switches the magnet off and
 * destroys the object.
 */
using UnityEngine;
using System.Collections;

public class Magnet : MonoBehaviour
{
    void SetMagnet(int effectValue)
    {
        transform.parent.GetComponent<Player>().SetMagnet(true);
    }

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);

            if (!particleSystem.IsAlive(true))
            {
                transform.parent.GetComponent<Player>().SetMagnet(false);
                Destroy(this.gameObject);
            }
        }
    }
}
