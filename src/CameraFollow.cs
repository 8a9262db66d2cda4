using UnityEngine;

/// <summary>
/// Main camera: keeps its starting offset from the hero in charge, moves over the end point when
/// the level ends, and shakes on "Shake" (strength 1 jolts it about 0.1 units, dying out within a
/// second).
/// </summary>
public class CameraFollow : MonoBehaviour
{
	private CombatManager cManager;
	private bool following;
	private Vector3 offset;
	private Vector3 basePosition;
	private bool atEnd;
	private Vector3 endPoint;
	private float shake;

	void Start ()
	{
		GameObject combat = GameObject.Find("Combat Manager");
		if(combat != null)
			cManager = combat.GetComponent<CombatManager>();
	}

	void LateUpdate ()
	{
		Vector3 focus;
		if(atEnd)
		{
			focus = endPoint;
		}
		else
		{
			GameObject hero = cManager == null ? null : cManager.getNextPlayer();
			if(hero == null)
				return;
			focus = hero.transform.position;
		}

		if(!following)
		{
			following = true;
			offset = transform.position - focus;
			basePosition = transform.position;
		}
		basePosition = Vector3.Lerp(basePosition, focus + offset, Time.deltaTime * 2f);
		transform.position = basePosition + Random.insideUnitSphere * shake * 0.1f;
		shake = Mathf.Max(0f, shake - Time.deltaTime * 3f);
	}

	public void AtEnd (bool state, Vector3 point)
	{
		atEnd = state;
		endPoint = point;
	}

	public void Shake (float strength)
	{
		shake = Mathf.Max(shake, strength);
	}
}
