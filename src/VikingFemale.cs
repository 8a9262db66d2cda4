using UnityEngine;

/// <summary>
/// Viking warrior woman that only blasts hurt: grenades and rockets knock her, and the third one
/// fells her.
/// </summary>
public class VikingFemale : MonoBehaviour
{
	private const int BlastsToFell = 3;
	private int blasts;

	public void TakeGrenadeDamage ()
	{
		blasts++;
		if(blasts == BlastsToFell)
			Destroy(gameObject);
	}
}
