using UnityEngine;

public class GA_ExampleBall : MonoBehaviour
{
	public float	Speed = 1;
    // Use this for initialization

    void Start()
    {
		// Starts downward with a random sideways drift in [-0.1, 0.1), scaled by Speed.
		rigidbody.velocity = new Vector3(UnityEngine.Random.value * 0.2f - 0.1f, -1, 0) * Speed;
    }

    // Update is called once per frame
    void Update()
    {
		rigidbody.AddForce(Vector3.down * 0.0001f); // needed for jolt to work instantly.
		// Renormalising every frame keeps the ball at exactly Speed after every bounce.
		rigidbody.velocity = rigidbody.velocity.normalized * Speed;
    }
}
