/*
 * Firing plays Cutscene_Idle through the anim held by the affected object's EnemyPathing
 * component; a null anim turns the event into a no-op.
 */
using UnityEngine;

[USequencerFriendlyName("Play MIB Idle Animation (Legacy)")]
[USequencerEvent("Animation/Play MIB Idle Animation")]
public class USPlayMIBIdleAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<EnemyPathing>().anim != null )
			AffectedObject.GetComponent<EnemyPathing>().anim.Play("Cutscene_Idle");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
