using UnityEngine;

/// <summary>
/// Turns the object 1 degree per frame around its local Y axis, so spin speed depends on frame
/// rate.
/// </summary>
public class Spin : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		gameObject.transform.Rotate(new Vector3(0f, 1f, 0f), 1f, Space.Self);
	}
}
