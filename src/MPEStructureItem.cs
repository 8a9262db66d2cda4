using UnityEngine;

namespace NTPMP
{
	/// <summary>
	/// A structure placed in the base editor (kept under "Buildings"). prefabPath is the Resources path
	/// of its prefab, by which a saved base spawns it again.
	/// </summary>
	public class MPEStructureItem : MonoBehaviour
	{
		public string prefabPath;
	}
}
