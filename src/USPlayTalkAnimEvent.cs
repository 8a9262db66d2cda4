/*
 * Firing plays Talk on the affected object's AstarAI anim, doing nothing when anim is null; the
 * per-frame and stop hooks are empty.
 */
using UnityEngine;

[USequencerEvent("Animation/Play Talk Animation")]
[USequencerFriendlyName("Play Talk Animation (Legacy)")]
public class USPlayTalkAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("Talk");

	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
