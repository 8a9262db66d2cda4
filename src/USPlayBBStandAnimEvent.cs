/*
 * When FireEvent runs, the affected object's AstarAI anim plays Cutscene_Stand; if that anim is
 * null, nothing happens, and stopping does nothing either.
 */
using UnityEngine;

[USequencerFriendlyName("Play BlackBeard Stand Animation (Legacy)")]
[USequencerEvent("Animation/Play BlackBeard Stand Animation")]
public class USPlayBBStandAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("Cutscene_Stand");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
