using UnityEngine;

namespace NTPMP
{
	/// <summary>
	/// An obstacle placed in the base editor (kept under "Buildings" with the structures). prefabPath is
	/// the Resources path of its prefab, by which a saved base spawns it again.
	/// </summary>
	public class MPEObstacle : MonoBehaviour
	{
		public string prefabPath;
	}
}
