using UnityEngine;
using System.Collections;

/// <summary>
/// HUD comm link: shows a message on its label for waitTime seconds, then hides the label.
/// </summary>
public class CommLinkHandler : MonoBehaviour
{
	public float waitTime = 3f;

	public void UpdateCommLinkText(string text)
	{
		UILabel label = GetComponentInChildren<UILabel>();
		label.text = text;
		label.enabled = true;

		// A new message restarts the wait of the previous one.
		StopAllCoroutines();
		StartCoroutine(HideAfterWait(label));
	}

	IEnumerator HideAfterWait(UILabel label)
	{
		yield return new WaitForSeconds(waitTime);
		label.enabled = false;
	}
}
