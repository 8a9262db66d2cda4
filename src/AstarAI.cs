using UnityEngine;

/// <summary>
/// Hero movement: walks the squad in formation to a tapped point at speed (doubled while boosted)
/// and faces the way the level-end sequence asks.
/// </summary>
[RequireComponent(typeof(RVOController))]
public class AstarAI : MonoBehaviour
{
	public Animation anim;
	public bool canMove = true;
	public float speed = 5f;

	private Vector3 destination;
	private bool hasDestination;
	private bool speedBoost;
	private bool moveToEnd;
	private Vector3 endDirection;
	private Vector3 endPos;

	void Update ()
	{
		if(GetDeathStatus())
			return;
		if(moveToEnd)
			Face(endPos);
		if(!canMove || !hasDestination)
			return;

		Vector3 toGo = destination - transform.position;
		toGo.y = 0f;
		float step = speed * (speedBoost ? 2f : 1f) * Time.deltaTime;
		if(toGo.magnitude <= step)
		{
			transform.position = new Vector3(destination.x, transform.position.y, destination.z);
			hasDestination = false;
			if(anim != null)
				anim.Play("Idle");
		}
		else
		{
			transform.position += toGo.normalized * step;
			Face(destination);
		}
	}

	/// <summary>
	/// This hero heads for the point and the other living heroes for places 2 units around it.
	/// </summary>
	public void DetermineTargetFormation (Vector3 point)
	{
		MoveTo(point);

		GameObject combat = GameObject.Find("Combat Manager");
		if(combat == null)
			return;
		int slot = 0;
		foreach(GameObject hero in combat.GetComponent<CombatManager>().GetPlayerArray())
		{
			AstarAI other = hero.GetComponent<AstarAI>();
			if(other == null || other == this || other.GetDeathStatus())
				continue;
			slot++;
			other.MoveTo(point + Quaternion.AngleAxis(120f * slot, Vector3.up) * new Vector3(0f, 0f, 2f));
		}
	}

	void MoveTo (Vector3 point)
	{
		destination = point;
		hasDestination = true;
		if(anim != null)
			anim.Play("Walk");
	}

	void Face (Vector3 point)
	{
		Vector3 level = new Vector3(point.x, transform.position.y, point.z);
		if((level - transform.position).sqrMagnitude > 0.0001f)
			transform.LookAt(level);
	}

	public bool GetDeathStatus ()
	{
		Player player = GetComponent<Player>();
		return player != null && player.health <= 0f;
	}

	/// <summary>
	/// At the end the hero stops and turns to the end direction (the portal).
	/// </summary>
	public void SetAtEnd (bool state)
	{
		if(!state)
			return;
		hasDestination = false;
		Face(endDirection);
	}

	public void SetEndDirection (Vector3 point)
	{
		endDirection = point;
	}

	public void SetEndPos (Vector3 point)
	{
		endPos = point;
	}

	/// <summary>
	/// While moved to the end position, the hero faces it and walks.
	/// </summary>
	public void SetMoveToEnd (bool state)
	{
		moveToEnd = state;
		if(state && anim != null && !anim.IsPlaying("Walk"))
			anim.Play("Walk");
	}

	public void SetSpeedBoost (bool state)
	{
		speedBoost = state;
	}
}
