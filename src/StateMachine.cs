using UnityEngine;

/// <summary>
/// Runs one named state at a time. Entering a state calls In<State>, every frame in it calls
/// On<State>, and leaving it calls Out<State>, on the components of this object.
/// </summary>
public class StateMachine : MonoBehaviour
{
	// Setting it to another name switches state on the next frame.
	public string state = "Idle";

	private string current = string.Empty;

	// LateUpdate, so that subclasses keep Update for themselves.
	void LateUpdate ()
	{
		if(state != current)
		{
			if(current != string.Empty)
				SendMessage("Out" + current, SendMessageOptions.DontRequireReceiver);
			current = state;
			SendMessage("In" + current, SendMessageOptions.DontRequireReceiver);
		}

		SendMessage("On" + current, SendMessageOptions.DontRequireReceiver);
	}
}
