/*
 * Plays its particle system on start and, when SetHealAmount is sent, heals the parent. A
 * VehicleControl parent takes priority over a Player parent, and afterwards the object moves to
 * the parent's position.
 */
using UnityEngine;

public class RegenHealth : MonoBehaviour
{
    public int healAmount;
    private int healthIncrease;
    // Use this for initialization
    void Start()
    {
        particleSystem.Play();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void SetHealAmount(int setHeal)
    {
        healAmount = setHeal;

        if (transform.parent.GetComponent<VehicleControl>() != null)
        {
            transform.parent.GetComponent<VehicleControl>().AddHealth(healAmount, this.gameObject);
        }
        else
        {
            transform.parent.GetComponent<Player>().AddHealth(healAmount);
        }
        transform.position = transform.parent.position;
    }

    void AddHealth()
    {

    }
}
