using UnityEngine;

/// <summary>
/// This is a USequencer Event that starts or stops the Frost Giant's breath attack.  Use this, in tandem with 
/// the <see cref="USFrostGiantBreathAnimEvent"/> to play the giant breath animation.  Player the Breath Attack Collider
/// and the breath FX in the <see cref="EnemyGiant"/>.
/// </summary>
[USequencerFriendlyName("Play Frost Breath FX (Legacy)")]
[USequencerEvent("Animation/Play Frost Breath FX")]
public class USFrostGiantBreathFXEvent : USEventBase
{
	/// <summary>Whether or not to play the giant's breath attack.</summary>
	public bool enable;
	
	/// <summary>
	/// Passes enable to PlayBreath: one event with true starts the breath, a later one with false
	/// stops it. Without an EnemyGiant, nothing happens.
	/// </summary>
	public override void FireEvent ()
	{
		if( AffectedObject.GetComponent<EnemyGiant>() != null ) {
			AffectedObject.GetComponent<EnemyGiant>().PlayBreath( enable );
		}
	}

	public override void ProcessEvent (float deltaTime)
	{
	}

	public override void StopEvent ()
	{
	}	
}
