using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The base tutorial ("MPTutorialManager", kept across loads between the editor and the raid). Its
/// steps are set on the object (an action and a text each) and shown one at a time; after the last
/// one the tutorial is marked complete and removed.
/// </summary>
public class MPTutorialManager : MonoBehaviour {
	
	public static bool hasStarted;
	
	public MPTutorialStep.TutorialAction[] actions;
	public string[] texts;
	public UILabel popupLabel;
	
	private static MPTutorialManager running;
	private List<MPTutorialStep> steps = new List<MPTutorialStep>();
	private int current;
	
	void Awake ()
	{
		if(PlayerPrefs.GetInt("MPtutorialComplete") == 1 || (running != null && running != this))
		{
			Destroy(gameObject);
			return;
		}
		running = this;
		DontDestroyOnLoad(gameObject);
		for(int i = 0; i < actions.Length; i++)
			steps.Add(new MPTutorialStep(texts[i], actions[i]));
		
		hasStarted = true;
		PlayerPrefs.SetInt("MPtutorialhasStarted", 1);
		PlayerPrefs.Save();
		ShowStep();
	}
	
	public MPTutorialStep GetCurrentStep ()
	{
		if(current < steps.Count)
			return steps[current];
		return null;
	}
	
	public void NextPage ()
	{
		current++;
		if(current >= steps.Count)
		{
			hasStarted = false;
			PlayerPrefs.SetInt("MPtutorialComplete", 1);
			PlayerPrefs.SetInt("MPtutorialhasStarted", 0);
			PlayerPrefs.Save();
			Destroy(gameObject);
			return;
		}
		ShowStep();
	}
	
	private void ShowStep ()
	{
		if(current < steps.Count)
			popupLabel.text = steps[current].m_PopupText;
	}
}
