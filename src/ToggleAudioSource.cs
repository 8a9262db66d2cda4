using UnityEngine;

/// <summary>
/// This is a <see cref="USequencer.USEventBase">USequencer Event</see> that toggles an audio source
/// either on or off.
/// </summary>
[USequencerEvent("Audio/Toggle Audio Source")]
[USequencerFriendlyName("Toggle Audio Source")]
public class ToggleAudioSource : USEventBase {
	
	/// <summary>Whether to disable/enable a sound.</summary>
	public bool enabled;
	
	public override void FireEvent()
	{
		// Requires an AudioSource on the affected object; enabled sets its state directly rather
		// than flipping it.
		AffectedObject.GetComponent<AudioSource>().enabled = enabled;
	}
							
	public override void ProcessEvent (float deltaTime)
	{
	}
}
