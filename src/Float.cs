/*
 * Makes an object bob once its parent's rigidbody has come to rest. Update records the resting
 * spot, then uses iTween to move the object between that spot and a point 0.75 units above it.
 */
using UnityEngine;

public class Float : MonoBehaviour
{
    private Vector3 originalPos;
    private bool stoppedMoving;
    // Use this for initialization
    void Start()
    {
        originalPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {        
        if (!stoppedMoving)
        {
            // A squared speed below 0.01 means less than 0.1 units per second, and the position at
            // that moment becomes the base of the bob.
            if (transform.parent.rigidbody.velocity.sqrMagnitude < 0.01f)
            {
                originalPos = transform.position;
                stoppedMoving = true;
            }
        }

        if (stoppedMoving)
        {
            // A new tween starts only when the object sits exactly at one end, so no move is
            // issued while one is still under way between the two points.
            if (transform.position == originalPos)
            {
                iTween.MoveTo(this.gameObject, iTween.Hash("position", originalPos + new Vector3(0.0f, 0.75f, 0.0f), "speed", 0.5f, "delay", 0.0f, "easetype", iTween.EaseType.linear));
            }
            else if (transform.position == originalPos + new Vector3(0.0f, 0.75f, 0.0f))
            {
                iTween.MoveTo(this.gameObject, iTween.Hash("position", originalPos, "speed", 0.5f, "delay", 0.0f, "easetype", iTween.EaseType.linear));
            }
        }
    }
}
