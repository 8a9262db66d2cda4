using UnityEngine;

public class Rotate : MonoBehaviour {

	public Vector3 axis;
	public float rate;
	
	// Update is called once per frame
	void Update () {
		// Scaled by deltaTime, so rate is degrees per second about axis.
		transform.Rotate(axis * Time.deltaTime *rate);
	}
}
