/*
 * Plays a YouTube video through IYoutubeBinding as soon as the component starts, set to close
 * itself on completion, and listens for playback-state events from the delegate. When playback
 * finishes, it turns the tutorial on and loads the "Level 1-1" scene.
 */
using UnityEngine;


// WARNING: This is for internal use to test functionality. Please do not use this directly and instead look at the IVideoManager.
public class IYoutubeDemo : MonoBehaviour 
{		
	public IYoutubeDelegate m_youtubeDel;
	public Texture2D m_youtubeThumbnailTexture;
	public string m_youtubeURL 			= "Enter Youtube URL Here.";
	public string m_youtubeThumbnailURL =  "Youtube Thumbnail URL";
	public string m_playYoutubeVideo    = "Play Video";
	private float m_overrideWidth = 480f;
	private float m_overrideHeight = 320f;
	void Start () 
	{		
		// Subscribing before PlayVideo lets state changes from this playback reach
		// YoutubeCallback.
		m_youtubeDel.MPMoviePlaybackStateCallback += this.YoutubeCallback;
		
		IYoutubeBinding.SetAutoCloseOnComplete( true );
		bool success = IYoutubeBinding.PlayVideo( m_youtubeURL, "medium" ); // high, medium, low
	}
	
	private void YoutubeCallback( IYoutubeDelegate.MPMoviePlaybackState state )
	{
		switch(state)
		{
		case IYoutubeDelegate.MPMoviePlaybackState.MPMoviePlaybackStatePlaying:
				break;
		case IYoutubeDelegate.MPMoviePlaybackState.MPMoviePlaybackStateFinish:
			GameManager.Instance.ToString();
			GameManager.Instance.ToggleTutorial(true);
			LoadManager.Instance.LoadScene("Level 1-1",true);
			break;
		}
	}
	
	/// <summary>
	/// Scales a length from the 480x320 reference layout to the screen; on a 960-wide screen, ratio
	/// 100 gives 200.
	/// </summary>
	private float GetWidthByRatio( float ratio )
	{
		return (Screen.width/m_overrideWidth) * ratio;
	}
	
	private float GetHeightByRatio( float ratio )
	{
		return (Screen.height/m_overrideHeight) * ratio;
	}
}
