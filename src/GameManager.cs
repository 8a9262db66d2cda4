/*
 * A singleton, created on first access, that instantiates the mission controller, background music
 * and tutorial manager prefabs from Resources and names each instance. On the first run it seeds
 * the difficulty preference. Timing is handled by the MissionController component on the
 * instantiated mission controller: StartTimer resets and starts it, and EndTimer stops it and
 * returns the elapsed value. After CleanupTutorial destroys the tutorial object, ToggleTutorial
 * does nothing.
 */
using UnityEngine;

public class GameManager
{
	public GameObject m_MissionController;
	public GameObject m_BGM;
	public GameObject m_TutorialManager;

	public bool isTiming = false;

	private float m_fTimeStart;

	public bool m_isMultiplayer;

	private GameManager()
	{
		m_MissionController = (GameObject)Object.Instantiate(Resources.Load("MissionController"));
		m_MissionController.name = "MissionController";

		m_BGM = (GameObject)Object.Instantiate(Resources.Load("BackgroundMusic"));
		m_BGM.name = "BackgroundMusic";

		m_TutorialManager = (GameObject)Object.Instantiate(Resources.Load("Tutorial/TutorialManager"));
		m_TutorialManager.name = "TutorialManager";

        // An absent "GameStarted" key reads as 0, so only the first run writes Difficulty 1 and
        // sets the flag. The save makes later runs skip this block.
        if (PlayerPrefs.GetInt("GameStarted") == 0)
        {
            PlayerPrefs.SetInt("Difficulty", 1);
            PlayerPrefs.SetInt("GameStarted", 1);
            PlayerPrefs.Save();
        }
	}

	private static GameManager _instance;
	public static GameManager Instance
	{
		get
		{
			// The three prefabs are instantiated here, on the first read of Instance.
			if(_instance == null)
			{
				_instance = new GameManager();
			}
			
			return _instance;
		}
	}

    public void ToggleTutorial(bool bToggle)
    {
        if (m_TutorialManager != null)
            m_TutorialManager.SetActive(bToggle);
    }

    public static bool OniPhone4()
    {
        return false;
    }

    public static bool OniPhone5()
    {
		return false;
    }

	public void CleanupTutorial()
	{
		Object.Destroy(m_TutorialManager);
		m_TutorialManager = null;
	}

	public void StartTimer()
	{
		// The count itself runs inside MissionController; these lines only zero it and switch it
		// on.
		m_MissionController.GetComponent<MissionController>().m_fTimer = 0;
		m_MissionController.GetComponent<MissionController>().m_bTiming = true;
	}

	public float EndTimer()
	{
		m_MissionController.GetComponent<MissionController>().m_bTiming = false;
		return m_MissionController.GetComponent<MissionController>().m_fTimer;
	}

	void Update()
	{

		if(isTiming)
		{
			
			m_fTimeStart += Time.deltaTime;
		}
	}

	~GameManager()
    {

    }
}
