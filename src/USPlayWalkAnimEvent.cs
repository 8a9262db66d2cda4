/*
 * Firing sets the Walk clip of the affected object's AstarAI anim to loop and then plays it, so
 * the walk repeats instead of ending after one cycle.
 */
using UnityEngine;

[USequencerFriendlyName("Play Walk Animation (Legacy)")]
[USequencerEvent("Animation/Play Walk Animation")]
public class USPlayWalkAnimEvent : USEventBase
{
	public override void FireEvent( )
		{
		if( AffectedObject.GetComponent<AstarAI>().anim != null ) {
			AffectedObject.GetComponent<AstarAI>().anim["Walk"].wrapMode = WrapMode.Loop;
			AffectedObject.GetComponent<AstarAI>().anim.Play("Walk");
		}
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
