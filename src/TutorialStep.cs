using UnityEngine;

/// <summary>
/// One page of the single-player tutorial and the action that moves it on.
/// </summary>
[System.Serializable]
public class TutorialStep
{
	public enum TutorialAction
	{
		None,
		PickUpGem,
	};

	public TutorialAction m_Action;
}
