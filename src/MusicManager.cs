using UnityEngine;
using System.Collections;

/// <summary>
/// Background music kept across scenes. A scene change fades the music out, loads the scene
/// (or leaves the load to the loading screen's LevelLoader), and fades it back in once loaded.
/// </summary>
public class MusicManager : MonoBehaviour
{
	public float fadeTime = 1f;

	private AudioSource music;
	private float fullVolume;
	private float targetVolume;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		music = GetComponent<AudioSource>();
		fullVolume = music.volume;
		targetVolume = fullVolume;
	}

	// The volume moves toward targetVolume, a full fade taking fadeTime seconds.
	void Update()
	{
		float step = fullVolume * Time.deltaTime / fadeTime;
		if(music.volume < targetVolume)
			music.volume = Mathf.Min(music.volume + step, targetVolume);
		else
			music.volume = Mathf.Max(music.volume - step, targetVolume);
	}

	/// <summary>
	/// With the loading screen, its LevelLoader loads the scene and calls FadeInMusic; without
	/// it, the scene is loaded here once the music is silent.
	/// </summary>
	public void FadeOutLoadLevel(bool loadingScreen, string scene)
	{
		targetVolume = 0f;
		if(!loadingScreen)
			StartCoroutine(LoadWhenSilent(scene));
	}

	IEnumerator LoadWhenSilent(string scene)
	{
		while(music.volume > 0f)
			yield return null;

		Application.LoadLevel(scene);
		targetVolume = fullVolume;
	}

	public void FadeInMusic(AsyncOperation loading, string scene)
	{
		StartCoroutine(FadeInWhenLoaded(loading));
	}

	IEnumerator FadeInWhenLoaded(AsyncOperation loading)
	{
		while(!loading.isDone)
			yield return null;

		targetVolume = fullVolume;
	}

	/// <summary>
	/// Back to full volume at once, dropping any pending fade.
	/// </summary>
	public void Reset()
	{
		StopAllCoroutines();
		targetVolume = fullVolume;
		music.volume = fullVolume;
	}
}
