using UnityEngine;

/// <summary>
/// Guarantees that GetComponent in Start finds an InputManager.
/// </summary>
[RequireComponent(typeof(InputManager))]

public class InteractiveObject : MonoBehaviour {
	
	/// <summary>
	/// Subclasses overriding Start must call base.Start, or input stays null.
	/// </summary>
	protected InputManager input;
	// Use this for initialization
	
	public virtual void Start () 
	{
		input = GetComponent<InputManager>();	
	}
	
	// Update is called once per frame
	public virtual void Update () {
	
	}
	
	public virtual void FixedUpdate () {
	
	}
}
