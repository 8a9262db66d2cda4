using UnityEngine;

/// <summary>
/// Keeps this object at the position of toAttach every frame.
/// </summary>
public class HealthAttach : MonoBehaviour
{
    public GameObject toAttach;
    
    // Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (toAttach != null)
        {
            transform.position = toAttach.transform.position;
        }
    }
}
