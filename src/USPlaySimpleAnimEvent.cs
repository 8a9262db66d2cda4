/*
 * Despite the Idle friendly name, firing plays Idle2 on the affected object's AstarAI anim, and
 * does nothing when anim is null.
 */
using UnityEngine;

[USequencerFriendlyName("Play Idle Animation (Legacy)")]
[USequencerEvent("Animation/Play Idle Animation")]
public class USPlaySimpleAnimEvent : USEventBase {
	

	public override void FireEvent( ) {
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("Idle2");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
