using UnityEngine;

/// <summary>
/// This is a <see cref="USequencer.USEventBase">USequencer Event</see> that loads a new scene.
/// </summary>
[USequencerFriendlyName( "Load Level" )]
[USequencerEvent( "Application/Load Level" )]
public class USLoadLevelEvent : USEventBase {

	/// <summary>Whether or not to fire this in edit mode. </summary>
	public bool fireInEditor;
	/// <summary>The name of the scene to load.</summary>
	public string levelName = string.Empty;
	/// <summary>The index of the scene to load.</summary>
	public int levelIndex = -1;
	
	public override void FireEvent ()
	{
		if( levelName.Length == 0 && levelIndex < 0 )
			{return;}
		
		
		// An index past the built scene count cancels the load even when a name is given.
		if( levelIndex >= Application.levelCount )
		{
			return; 
		}
		
		if( !Application.isPlaying && !fireInEditor)
			{return;}
		
		
		
		// Both may load: name first, then index, which replaces the named scene.
		if( levelName.Length != 0 )
			Application.LoadLevel(levelName);
		if( levelIndex != -1 )
			Application.LoadLevel(levelIndex);
	}

	public override void ProcessEvent (float deltaTime)
	{
	}
}
