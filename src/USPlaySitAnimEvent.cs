/*
 * Firing plays Sit on the affected object's AstarAI anim, shown in the menu as General_Sit; a null
 * anim means nothing is played.
 */
using UnityEngine;

[USequencerEvent("Animation/Play General_Sit Animation")]
[USequencerFriendlyName("Play General_Sit Animation (Legacy)")]
public class USPlaySitAnimEvent : USEventBase
{
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("Sit");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
