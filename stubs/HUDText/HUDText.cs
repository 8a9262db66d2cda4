// Stand-in for the HUD Text add-on of NGUI: floating texts shown for a while, and its example chat manager.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// Shows each added text until its stay time is over, then drops it.
public class HUDText : MonoBehaviour
{
	public class Entry
	{
		public string text;
		public Color color;
		public float endTime;
	}

	List<Entry> mList = new List<Entry>();

	/// The texts shown now, oldest first.
	public ReadOnlyCollection<Entry> entries { get { return mList.AsReadOnly(); } }

	public void Add (object text, Color color, float stayDuration)
	{
		Entry e = new Entry();
		e.text = text.ToString();
		e.color = color;
		e.endTime = Time.time + stayDuration;
		mList.Add(e);
	}

	void Update ()
	{
		mList.RemoveAll(e => Time.time >= e.endTime);
	}
}

/// Keeps the chat participants (the game's ChatParticipant components) that register with it.
public class ChatManager : MonoBehaviour
{
	static public ChatManager instance;

	public List<MonoBehaviour> participants = new List<MonoBehaviour>();

	void Awake () { instance = this; }

	public void AddParticipant (MonoBehaviour p)
	{
		participants.Add(p);
	}
}
