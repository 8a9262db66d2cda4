/*
 * Firing plays Cutscene_Recover on the affected object's AstarAI anim when that anim is not null;
 * the per-frame and stop hooks are empty.
 */
using UnityEngine;

[USequencerEvent("Animation/Play Retro Recover Animation")]
[USequencerFriendlyName("Play Retro Recover Animation (Legacy)")]
public class USPlayRetroRecoverAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("Cutscene_Recover");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
