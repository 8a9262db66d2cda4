/*
 * Firing plays Stand on the affected object's AstarAI anim, listed in the menu as General_Stand;
 * when anim is null nothing is played.
 */
using UnityEngine;

[USequencerEvent("Animation/Play General_Stand Animation")]
[USequencerFriendlyName("Play General_Stand Animation (Legacy)")]
public class USPlayStandAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("Stand");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
