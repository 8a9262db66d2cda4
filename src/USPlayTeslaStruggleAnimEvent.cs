/*
 * Firing plays Cutscene_Struggle on the affected object's own Animation component, not on the anim
 * field of a pathing script.
 */
using UnityEngine;

[USequencerEvent("Animation/Play Tesla Struggle Animation")]
[USequencerFriendlyName("Play Tesla Struggle Animation (Legacy)")]
public class USPlayTeslaStruggleAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		AffectedObject.GetComponent<Animation>().Play("Cutscene_Struggle");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
