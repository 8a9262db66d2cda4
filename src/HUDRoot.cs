using UnityEngine;

/// <summary>
/// Put this script on the object that serves as the root for your HUD-type objects (buttons, labels, etc).
/// If you are using a GUIText or a TextMesh for HUD fonts, don't worry about this.
/// </summary>

[AddComponentMenu("NGUI/Examples/HUD Root")]
public class HUDRoot : MonoBehaviour
{
	/// <summary>
	/// Game object that holds the HUD. Modify this if you want to save RAM for some reason.
	/// </summary>

	static public GameObject go;

	/// <summary>
	/// Set in Awake so it is ready before ChatParticipant.Start reads it. A later HUDRoot replaces
	/// the reference.
	/// </summary>
	void Awake () { go = gameObject; }
}
