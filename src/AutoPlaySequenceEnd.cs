using UnityEngine;
using System.Collections;

/// <summary>
/// End cutscene of a level: plays its sequence on request and lets go of it (sequence becomes
/// null) once it has finished, which is what Evacuation waits for.
/// </summary>
public class AutoPlaySequenceEnd : MonoBehaviour
{
	public USSequencer sequence;

	public void PlayTheSequence()
	{
		sequence.Play();
		StartCoroutine(WaitForSequenceEnd());
	}

	IEnumerator WaitForSequenceEnd()
	{
		while(sequence.IsPlaying)
			yield return null;

		sequence = null;
	}
}
