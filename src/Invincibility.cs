/*
 * Turns on the parent Player's invincibility and plays a force-field sequence: a start clip, a
 * loop held for invulTime seconds, then an end clip. After the end clip it switches invincibility
 * off and destroys this object.
 */
using UnityEngine;
using System.Collections;

public class Invincibility : MonoBehaviour
{
    public Animation anim;
    private float invulTime = 30.0f;

    /// <summary>
    /// effectValue is ignored, so the period is always invulTime, which is 30 seconds.
    /// </summary>
    void SetInvincible(int effectValue)
    {
        transform.parent.GetComponent<Player>().SetInvincible(true);
        StartCoroutine(PlayInvulAnim());
    }

    void Update()
    {

    }

    IEnumerator PlayInvulAnim()
    {
        anim.Play("ANM_ForceField_Start_L01_01");

        while (anim.IsPlaying("ANM_ForceField_Start_L01_01"))
        {
            yield return null;
        }

        anim.Play("ANM_ForceField_Loop_L01_01");

        yield return new WaitForSeconds(invulTime);

        anim.Stop();
        anim.Play("ANM_ForceField_End_L01_02");

        while (anim.IsPlaying("ANM_ForceField_End_L01_02"))
        {
            yield return null;
        }

        transform.parent.GetComponent<Player>().SetInvincible(false);

        Destroy(this.gameObject);
    }
}
