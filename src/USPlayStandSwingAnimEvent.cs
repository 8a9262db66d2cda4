/*
 * Firing plays StandSwing on the affected object's AstarAI anim, listed in the menu as
 * General_StandSwing; a null anim leaves the object unchanged.
 */
using UnityEngine;

[USequencerFriendlyName("Play General_StandSwing Animation (Legacy)")]
[USequencerEvent("Animation/Play General_StandSwing Animation")]
public class USPlayStandSwingAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("StandSwing");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
