using UnityEngine;

/// <summary>
/// Base of the hero abilities. Activate puts the ability in use by the next hero; UpdateCooldown
/// starts its cooldown. An ability cannot be used again while it is active or cooling down.
/// </summary>
public class Ability : MonoBehaviour
{
	public float damage;
	public float radius;
	public float length;
	// Seconds after UpdateCooldown before the ability can be used again.
	public float cooldown = 10f;

	public bool isActive;
	public Vector3 abilityTarget;
	public GameObject player;
	public Transform abilityContainer;
	public AudioSource audioEffect;

	private float readyTime;

	protected virtual void Start ()
	{
		// Abilities are spawned under the AbilityContainer and return there after use.
		abilityContainer = transform.parent;
	}

	protected virtual void Update ()
	{
	}

	/// <summary>
	/// Validates the activation for the subclass: the ability becomes active, used by the hero
	/// the Combat Manager hands out next.
	/// </summary>
	public virtual void Activate ()
	{
		isActive = true;
		player = GameObject.Find("Combat Manager").GetComponent<CombatManager>().getNextPlayer();
	}

	/// <summary>
	/// The ability's action is over: the cooldown runs from now.
	/// </summary>
	public void UpdateCooldown ()
	{
		isActive = false;
		readyTime = Time.time + cooldown;
	}

	/// <summary>
	/// True when the ability is neither active nor cooling down.
	/// </summary>
	public bool IsReady ()
	{
		return !isActive && Time.time >= readyTime;
	}

	public virtual float GetRadius ()
	{
		return radius;
	}

	public void SetUpgradeValues (float _damage, float _radius, float _length)
	{
		damage = _damage;
		radius = _radius;
		length = _length;
	}
}
