/*
 * Colours the floor red at start; when an object named "Ball" hits it, reports game over at the
 * ball's position and destroys the ball.
 */
using UnityEngine;

public class GA_ExampleFloor : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        renderer.material.color = Color.red;
    }

	void OnCollisionEnter (Collision collision)
    {
        if (collision.gameObject.name.Equals("Ball"))
        {
			GA_ExampleHighScore.GameOver (collision.transform.position);

			Destroy(collision.gameObject);
        }
    }
}
