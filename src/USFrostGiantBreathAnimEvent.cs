using UnityEngine;

/// <summary>
/// This is a <see cref="USequencer.USEventBase">USequencer Event</see> that plays the breath animation of a Giant.
/// This make the giant breathe out some frost.  Use this, in tandem with the <see cref="USFrostGiantBreathFXEvent"/> 
/// to play the giant breath animation.  Use this with the <see cref="USFrostGiantBreathFXEvent"/>, which actually 
/// plays the effects and attack collider, to make the breath attack engage.  
/// </summary>
[USequencerFriendlyName("Play Frost Breath Animation (Legacy)")]
[USequencerEvent("Animation/Play Frost Breath Animation")]
public class USFrostGiantBreathAnimEvent : USEventBase
{
	/// <summary>
	/// Plays the clip named Roar; the FX event supplies the frost and collider. A GiantPathing
	/// component is required, and a null anim skips playback.
	/// </summary>
	public override void FireEvent( )
	{
		if( AffectedObject.GetComponent<GiantPathing>().anim != null )
			AffectedObject.GetComponent<GiantPathing>().anim.Play("Roar");
	}
	
	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
