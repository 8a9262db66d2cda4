using UnityEngine;

/// <summary>
/// Firing cross-fades the affected object's AstarAI anim to Bow over 0.5 seconds; the call is
/// skipped when anim is null.
/// </summary>
[USequencerFriendlyName("Play Bow Animation (Legacy)")]
[USequencerEvent("Animation/Play Bow Animation")]
public class USPlayBowAnimEvent : USEventBase {

	public override void FireEvent( ) {
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.CrossFade("Bow",0.5f);
	}
	
	public override void ProcessEvent( float deltaTime ) {
	}

	public override void StopEvent() {
	}
}
