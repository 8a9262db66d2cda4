using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Prison the heroes break open: its blocker pieces (beams aim at the nearest) and the pylons that
/// hold it up (missiles aim at the first).
/// </summary>
public class PrisonEvents : MonoBehaviour
{
	public List<GameObject> blocker = new List<GameObject>();
	public List<GameObject> pilons = new List<GameObject>();
}
