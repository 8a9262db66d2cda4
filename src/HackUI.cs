using UnityEngine;

/// <summary>
/// Fields are set in the Inspector, and Awake and Start do nothing.
/// </summary>
public class HackUI : MonoBehaviour 
{		
	public GameObject m_BG; // png sprite
	public GameObject m_Portal; // top layer 3d object

	
	void Awake () 
	{
	}
	
	
	void Start () 
	{
	}
	
}
