/*
 * Firing plays the Idle clip on the affected object's AstarAI anim unless anim is null;
 * USPlaySimpleAnimEvent, by contrast, plays Idle2 on the same anim.
 */
using UnityEngine;

[USequencerFriendlyName("Play Idle Alt Animation (Legacy)")]
[USequencerEvent("Animation/Play Idle Alt Animation")]
public class USPlayIdleAltAnimEvent : USEventBase {
	

	public override void FireEvent( ) {
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("Idle"); //Idle animations stored in animation clip Idle (not Idle2)
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
