using UnityEngine;

/// <summary>
/// This is a <see cref="USequencer.USEventBase">USequencer Event</see> that 'adds' a new scene to the game.
/// </summary>
[USequencerFriendlyName( "Load Level Additively" )]
[USequencerEvent( "Application/Load Level Additive" )]
public class USLoadLevelAdditiveEvent : USEventBase {

	/// <summary>Whether or not to fire this in edit mode.</summary>
	public bool fireInEditor;
	/// <summary>The name of the scene to load.</summary>
	public string levelName = string.Empty;
	/// <summary>The index of the scene to load.</summary>
	public int levelIndex = -1;
	
	public override void FireEvent ()
	{
		if( levelName.Length == 0 && levelIndex < 0 )
			{return;}
		
		
		// An index past the last built scene cancels the event even when a name is set.
		if( levelIndex >= Application.levelCount )
		{
			return; 
		}
		
		if( !Application.isPlaying && !fireInEditor)
			{return;}
		
		
		
		// Name and index are not exclusive: each one set is loaded, name first.
		if( levelName.Length != 0 )
			Application.LoadLevelAdditive(levelName);
		if( levelIndex != -1 )
			Application.LoadLevelAdditive(levelIndex);
	}

	public override void ProcessEvent (float deltaTime)
	{
	}
}
