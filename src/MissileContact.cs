/*
 * Sets a flag when a trigger collider on one of four layers enters; only Missile clears it.
 */
using UnityEngine;

public class MissileContact : MonoBehaviour {
	
	public bool collided;

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == 8 || other.gameObject.layer == 15 || other.gameObject.layer == 22 || other.gameObject.layer == 12)
		{
			collided = true;
		}
	}
}
