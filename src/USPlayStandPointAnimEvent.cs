/*
 * Firing plays StandPoint on the affected object's AstarAI anim, listed in the menu as
 * General_StandPoint; when anim is null nothing is played.
 */
using UnityEngine;

[USequencerEvent("Animation/Play General_StandPoint Animation")]
[USequencerFriendlyName("Play General_StandPoint Animation (Legacy)")]
public class USPlayStandPointAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("StandPoint");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
