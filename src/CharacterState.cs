using UnityEngine;

/// <summary>
/// Idle state hooks; each one only logs its state name.
/// </summary>
public class CharacterState : StateMachine {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	/// <summary>
	/// Entered, during, and exit callbacks for the idle state.
	/// </summary>
	public void InIdle()
	{
		Debug.Log("IN IDLE");
	}
	public void OnIdle()
	{
		Debug.Log("ON IDLE");	
	}
	public void OutIdle()
	{
		Debug.Log("OUT IDLE");	
	}
}
