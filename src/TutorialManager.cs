using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Single-player tutorial, kept across scenes. It shows its steps one page at a time; triggers and
/// pickups turn the page when the current step's action is done.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	public List<TutorialStep> steps = new List<TutorialStep>();

	private int currentStep = 0;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Past the last page the step awaits no action (None).
	/// </summary>
	public TutorialStep GetCurrentStep()
	{
		if(currentStep < steps.Count)
			return steps[currentStep];

		return new TutorialStep();
	}

	public void NextPage()
	{
		if(currentStep < steps.Count)
			currentStep++;
	}

	/// <summary>
	/// The tutorial level is finished: MissionController stops forcing the tutorial squad.
	/// </summary>
	public void ReportLevelDone()
	{
		PlayerPrefs.SetInt("tutorialComplete", 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// End of the first chapter: the player is taken to the level select screen.
	/// </summary>
	public void GoToLevelSelect()
	{
		LoadManager.Instance.LoadScene("PlayScreen", true);
	}
}
