/*
 * Firing plays Cheer on the affected object's AstarAI anim and does nothing when anim is null; the
 * per-frame and stop hooks stay empty.
 */
using UnityEngine;

[USequencerFriendlyName("Play Cheer Animation (Legacy)")]
[USequencerEvent("Animation/Play Cheer Animation")]
public class USPlayCheerAnimEvent : USEventBase {
	
	public override void FireEvent( ) {
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("Cheer");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
