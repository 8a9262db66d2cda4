/*
 * A singleton, created on first access, that requests scene changes and records the current,
 * previous and last scene names. LoadScene optionally creates a persistent loading UI, shifts the
 * name history and asks the music manager to fade out and load the scene. LevelLoader later reads
 * ScenetoLoad and calls Cleanup, which marks the loading UI so that LoadingUIManager destroys it
 * after the next level load. The multiplayer helpers may request saved actors and buildings from
 * the server before loading their scene.
 */
using UnityEngine;

public class LoadManager
{
    public string ScenetoLoad = string.Empty;
    private string PreviousScene = string.Empty;
	private string LastScene = string.Empty;

    public bool m_bProgress = false;

    private GameObject m_Loading;

	private LoadManager()
    {
		// Set once, when the singleton is created.
		Application.backgroundLoadingPriority = ThreadPriority.High;
	}

    private void LoadUI()
    {
		
        if (m_Loading == null)
        {
            // DontDestroyOnLoad keeps the loading UI alive across the scene change. A new one is
            // created only when none is held.
            m_Loading = Object.Instantiate(Resources.Load("UI/LoadingUI"), Vector3.zero, Quaternion.identity) as GameObject;
            m_Loading.gameObject.name = "LoadingUI";
            Object.DontDestroyOnLoad(m_Loading);
        }
	}
    
    private static LoadManager _instance;

    public static LoadManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LoadManager();
            }

            return _instance;
        }
    }
    
    public void Cleanup()
    {
        // m_Loading must be non-null, meaning LoadScene with a loading screen has run since the
        // last Cleanup. The UI is only marked here; LoadingUIManager destroys it after the next
        // level load.
        m_Loading.GetComponent<LoadingUIManager>().m_bMarkForDeletion = true;
        m_Loading = null;
    }

	public string MenuToLoad;

	public void ReloadMPEditor()
	{
		Application.LoadLevel("Blank");
		// Setting ScenetoLoad to "Blank" keeps the same-scene check in LoadScene from rejecting a
		// reload of "MP Editor".
		ScenetoLoad = "Blank";
		GameObject go = GameObject.Find("ServerController");
		ServerController serverCon = go.GetComponent<ServerController>();
		// When "MPFirstStart" is 1 and internet is available, the saved actors and buildings for
		// this device id are requested from the server.
		if( PlayerPrefs.GetInt("MPFirstStart") == 1 )
		{
			Debug.Log("GETTING OLD STATE");
			if( ServerController.CheckInternet() )
				serverCon.RetrieveActorsAndBuildings(SystemInfo.deviceUniqueIdentifier);
		}
		LoadScene("MP Editor",true);
	}
	
	public void LoadSceneAndMPEditor()
	{
		GameObject go = GameObject.Find("ServerController");
		ServerController serverCon = go.GetComponent<ServerController>();
		if( PlayerPrefs.GetInt("MPFirstStart") == 1 )
		{
			Debug.Log("GETTING OLD STATE");
			if( ServerController.CheckInternet())
				serverCon.RetrieveActorsAndBuildings(SystemInfo.deviceUniqueIdentifier);
		}
		LoadScene("MP Editor",true);
	}
	
	public void LoadSceneAndMPLevel()
	{
		GameObject go = GameObject.Find("ServerController");
		ServerController serverCon = go.GetComponent<ServerController>();
		LoadScene("SquadSetup",true);
	}

	public void LoadScene(string sceneToLoad, bool bLoadingScreen = false)
    {
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		// Asking for the scene that is already recorded as current does nothing.
		if( sceneToLoad == ScenetoLoad ) return;
        if (bLoadingScreen)
        {
            LoadUI();
        }
		
        // Example: after loading A, then B, then C, LastScene is A, PreviousScene is B and
        // ScenetoLoad is C.
        LastScene = PreviousScene;
        PreviousScene = ScenetoLoad;
        ScenetoLoad = sceneToLoad;
		
		GameObject missionController = GameObject.FindGameObjectWithTag("MissionController");
		GameObject BGM =  GameObject.FindGameObjectWithTag("Music");
		
		// The actual load is started by MusicManager, which requires an object tagged "Music".
		BGM.GetComponent<MusicManager>().FadeOutLoadLevel(bLoadingScreen, sceneToLoad);
    }
}
