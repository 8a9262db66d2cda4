/*
 * Once EnableAnimFinish starts the coroutine, this object follows objToTrack every frame while
 * m_Animation plays. It then stops its particle system and animation, or hides itself if it has no
 * particle system.
 */
using UnityEngine;
using System.Collections;

public class HideOnAnimFinish : MonoBehaviour {
	
	public UnityEngine.Animation m_Animation;
	public UnityEngine.ParticleSystem m_ParticleSystem;
	public GameObject objToTrack;
	
	public void EnableAnimFinish()
	{
		StartCoroutine(CheckIfAlive());
	}
	
	IEnumerator CheckIfAlive()
	{
		while(m_Animation.isPlaying){
			if(objToTrack != null)
			{
				gameObject.transform.position = objToTrack.transform.position;
			}
			
			yield return null;
		}
		
		StopAllCoroutines();
		if(m_ParticleSystem != null)
		{
			m_ParticleSystem.Stop();
			m_Animation.Stop();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
