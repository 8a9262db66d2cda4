/*
 * Runs when its scene starts. It takes the scene name from LoadManager.ScenetoLoad, tells
 * LoadManager to release its loading UI, and starts an asynchronous load. It passes the load
 * operation to the music manager on the "Music"-tagged object, then updates the percentage label
 * each frame until the load finishes.
 */
using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour {
    
    GameObject spinner = null;
    private GameObject spinnerPrefab;

    void Start()
    {
        if (spinner == null)
        {
            GameObject Go = GameObject.Find("Loader");

            // Requires a scene object named "PercentageLabel" that has a UILabel.
            percentageLabel = GameObject.Find("PercentageLabel").GetComponent<UILabel>();
        }
		
        StartCoroutine(LoadLevel(LoadManager.Instance.ScenetoLoad));
    }

    public void StartLoadingLevel(string sceneToLoad)
    {
    }
    
    UnityEngine.AsyncOperation m_Loading;
	GameObject BGM;
    private UILabel percentageLabel;
    
    IEnumerator LoadLevel(string sceneToLoad)
    {
        float fTime = Time.time;

        LoadManager.Instance.Cleanup();
        
        m_Loading = Application.LoadLevelAsync(sceneToLoad);
        
       BGM =  GameObject.FindGameObjectWithTag("Music");
        
        BGM.GetComponent<MusicManager>().FadeInMusic(m_Loading, sceneToLoad);
        
		while (!m_Loading.isDone)
		{
            // Example: a progress of 0.45 shows "45%" followed by "Loading" and the current dots.
            percentageLabel.text = ((int)(m_Loading.progress * 100.0f)).ToString() + "%\nLoading" + szLoading;
            if ((Time.time - fTime) > 0.3f)
            {
                // Every 0.3 seconds one dot is added, giving "", ".", "..", "...". A fourth dot
                // would make the length 4, so the dots reset to empty.
                szLoading += ".";
                if (szLoading.Length > 3) szLoading = string.Empty;
                fTime = Time.time;
            }
			yield return null;
		}
    }

    string szLoading;

	public void ResetBGM()
	{
		// Depends on LoadLevel having run, since BGM is assigned there.
		BGM.GetComponent<MusicManager>().Reset();
	}
}
