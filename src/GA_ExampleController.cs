using UnityEngine;

public class GA_ExampleController : MonoBehaviour
{
	public float Speed = 1;
	public float MaxVelocityChange = 10;
	
	// Update is called once per frame
	void Update ()
	{
		var targetVelocity = new Vector3(Input.GetAxis("Horizontal"), 0, 0);
		targetVelocity *= Speed;
 
		// Apply a force that attempts to reach our target velocity
		var velocity = rigidbody.velocity;
		var velocityChange = (targetVelocity - velocity);
		// The change is capped per frame. A target of 5 with a current velocity of -10 gives 15,
		// clamped to 10. Zeroing y and z keeps the paddle on the x axis.
		velocityChange.x = Mathf.Clamp(velocityChange.x, -MaxVelocityChange, MaxVelocityChange);
		velocityChange.y = 0;
		velocityChange.z = 0;

		rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
	}
}
