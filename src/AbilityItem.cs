using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Ability record: the values handed to the ability when it is spawned, and its saved level.
/// </summary>
public class AbilityItem : StoreItem
{
	public string prefabName;
	public float damage;
	public float radius;
	public float length;
	public int abilityLevel;

	public AbilityItem()
	{
		this.itemType = "Abilities";
	}
}
