using UnityEngine;

namespace NTPMP
{
	/// <summary>
	/// A guardian placed in the base (kept under "Enemies"). prefabPath is the Resources path of its
	/// prefab, by which a saved base spawns it again; the raid tutorial lowers its health.
	/// </summary>
	public class TimeGuardianEnemy : MonoBehaviour
	{
		public string prefabPath;
		public int health;
		
		public void SetPortalEnemyHealth (int value)
		{
			health = value;
		}
	}
}
