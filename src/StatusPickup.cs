/*
 * Power-up that, when touched by a hero or companion, applies its effect to every hero in the
 * combat manager's list, then runs the base collection that destroys it; vehicle colliders are
 * ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatusPickup : Pickup
{
	public GameObject statusEffectPrefab;
    public string callBackMethod;
    private CombatManager combatManager;


	// Use this for initialization
	void Start()
    {
		base.Start();
        //Find the Combat Manager
        combatManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
    }

	// Update is called once per frame
	void Update()
    {
		base.Update();
	}

    protected override void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Vehicle_Control")
            return;

        if (col.tag == "Player" || col.tag == "Companions")
        {
            SpawnText(pickupText);

            if (combatManager == null)
            {
                combatManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
            }

            List<GameObject> goList = combatManager.GetPlayerArray();

            foreach (GameObject go in goList)
            {
                if (go == null)
                    continue;

                // callBackMethod chooses the effect: two names call Player methods directly;
                // otherwise a prefab is attached to the hero and sent the method with pickupValue,
                // and without a prefab the method goes to the combat manager.
                if(callBackMethod == "SetSpeedBoost")
                {
                    go.GetComponent<Player>().SetSpeedBoost();
                }
				else if (callBackMethod == "SetHealAmount")
				{
					go.GetComponent<Player>().AddHealth(pickupValue);
				}
                else if(statusEffectPrefab != null)
                {
                    GameObject effectGO = Instantiate(statusEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    effectGO.transform.localEulerAngles = new Vector3(-90, 0, 0);
                    effectGO.transform.parent = go.transform;
                    // Set after parenting, the offset is 0.1 above the hero's origin.
                    effectGO.transform.localPosition = new Vector3(0, 0.1f, 0);
                    effectGO.SendMessage(callBackMethod,pickupValue);
                }
                else
                {
                    // Sent once per non-null hero, so three heroes mean three calls.
                    combatManager.SendMessage(callBackMethod);
                }
            }

            base.OnTriggerEnter(col);
        }
    }

	public override void OnTap(Gesture gesture)
	{
		base.OnTap(gesture);
	}
}
