using UnityEngine;

namespace NTPMP
{
	/// <summary>
	/// The "NoInternet" object: the warning shown when the game server cannot be reached.
	/// </summary>
	public class NoInternetManager : MonoBehaviour
	{
		public GameObject warning;
		
		public void DisplayNoConnectionWarning ()
		{
			warning.SetActive(true);
		}
	}
}
