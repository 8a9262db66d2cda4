using UnityEngine;

/// <summary>
/// Simple script showing how players are added to the chat participant list.
/// </summary>

[AddComponentMenu("NGUI/Examples/Chat Participant")]
public class ChatParticipant : MonoBehaviour
{
	public GameObject prefab;
	public Transform lookAt;

	HUDText mText;

	/// <summary>
	/// Chat participant's HUD text entry.
	/// </summary>

	public HUDText hudText { get { return mText; } }

	/// <summary>
	/// Create a chat entry and register ourselves.
	/// </summary>

	void Start ()
	{
		// Without a HUD root there is nowhere to parent the label. Only this component is removed,
		// and the game object stays.
		if (HUDRoot.go == null)
		{
			Destroy(this);
			return;
		}

		GameObject go = NGUITools.AddChild(HUDRoot.go, prefab);
		mText = go.GetComponentInChildren<HUDText>();

		// The label tracks this transform on screen.
		go.AddComponent<UIFollowTarget>().target = transform;

		if (ChatManager.instance != null)
		{
			ChatManager.instance.AddParticipant(this);
		}
	}
}
