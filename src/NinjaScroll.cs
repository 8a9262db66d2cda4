using UnityEngine;

/// <summary>
/// Scroll record with an id, info text and level.
/// </summary>
public class NinjaScroll : MonoBehaviour
{

	public string id;
	public string info;
	public string level;

	/// <summary>
	/// Constructing a MonoBehaviour with new does not attach it to any GameObject.
	/// </summary>
	public NinjaScroll(string _id, string _info) {
		this.id = _id;
		this.info = _info;
    }

    public NinjaScroll() {
        
    }

    // Use this for initialization
    void Start () {

	}

	// Update is called once per frame
	void Update () {

	}
}
