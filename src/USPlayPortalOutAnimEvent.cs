/*
 * Firing makes the target visible and plays its portal-out animation: it activates the object's
 * direct children, or the object itself when it has none, mutes the muzzle on Player or Companions
 * objects, then plays PortalOut on the AstarAI anim.
 */
using UnityEngine;

/// <summary>
/// Play the portal 'out' animation.  This will make the target appear.
/// </summary>
[USequencerFriendlyName("Play Portal Out Animation (Legacy)")]
[USequencerEvent("Animation/Play Portal Out Animation")]
public class USPlayPortalOutAnimEvent : USEventBase
{
	public bool enable;
	
	public override void FireEvent( )
	{
		// Only direct children are switched on; when any exist, the parent's own active state is
		// left untouched here.
		if( AffectedObject.transform.childCount > 0 )
			foreach(Transform t in AffectedObject.transform)
				t.gameObject.SetActive(true);
		else
			AffectedObject.SetActive(true);
			
		if(AffectedObject.tag == "Player" || AffectedObject.tag=="Companions"){
			AffectedObject.GetComponent<Player>().SetMuzzleInactive();
		}
		
		if( AffectedObject.GetComponent<AstarAI>().anim != null )
			AffectedObject.GetComponent<AstarAI>().anim.Play("PortalOut");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
