using UnityEngine;

public class LightFlicker : MonoBehaviour {

	
	// Update is called once per frame
	void Update () {
		float value = Mathf.Sin(transform.position.x + 15.58213f*Time.time)
			+ Mathf.Sin(transform.position.y + 6.4624f*Time.time);
		
		// The two sines span -2..2, and this maps them to 0..1. Intensity therefore stays between
		// 1.5 and 1.85.
		value *= 0.25f;
		value += 0.5f;
		
		light.intensity = 1.5f+0.35f*value;
	}
}
