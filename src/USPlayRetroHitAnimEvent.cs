/*
 * Firing plays Cutscene_Hit on the affected object's AstarAI anim, skipping the call if anim is
 * null; per-frame and stop hooks do nothing.
 */
using UnityEngine;

[USequencerEvent("Animation/Play Retro Hit Animation")]
[USequencerFriendlyName("Play Retro Hit Animation (Legacy)")]
public class USPlayRetroHitAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("Cutscene_Hit");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
