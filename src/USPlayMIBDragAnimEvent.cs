/*
 * Firing plays Cutscene_Drag through the anim held by the affected object's EnemyPathing
 * component, and does nothing when that anim is null.
 */
using UnityEngine;

[USequencerFriendlyName("Play MIB Drag Animation (Legacy)")]
[USequencerEvent("Animation/Play MIB Drag Animation")]
public class USPlayMIBDragAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<EnemyPathing>().anim != null )
			AffectedObject.GetComponent<EnemyPathing>().anim.Play("Cutscene_Drag");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
