using UnityEngine;

/// <summary>
/// Play the portal 'in' animation on an object.  This will cause it to disapear.
/// </summary>
[USequencerFriendlyName("Play Portal In Animation (Legacy)")]
[USequencerEvent("Animation/Play Portal In Animation")]
public class USPlayPortalInAnimEvent : USEventBase
{
	/// <summary>
	/// Only starts the PortalIn clip; this event never deactivates the object or its children
	/// itself.
	/// </summary>
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("PortalIn");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
