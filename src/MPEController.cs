using UnityEngine;

/// <summary>
/// The base editor's controller: the one instance, holding the panel of the selected building.
/// </summary>
public class MPEController : MonoBehaviour {
	
	public static MPEController instance;
	public GameObject selectUI;
	
	void Awake ()
	{
		instance = this;
	}
}
