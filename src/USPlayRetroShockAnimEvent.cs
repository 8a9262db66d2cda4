/*
 * Firing plays Cutscene_Shock on the affected object's AstarAI anim, with no effect if anim is
 * null; nothing runs per frame or on stop.
 */
using UnityEngine;

[USequencerFriendlyName("Play Retro Shock Animation (Legacy)")]
[USequencerEvent("Animation/Play Retro Shock Animation")]
public class USPlayRetroShockAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("Cutscene_Shock");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
