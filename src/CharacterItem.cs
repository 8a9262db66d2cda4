using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Hero record. abilityName is the PlayerPrefs key holding the ID of the hero's ability.
/// </summary>
public class CharacterItem : StoreItem
{
	public string prefabName;
	public float maxHealth;
	public string abilityName;

	public CharacterItem()
	{
		this.itemType = "Characters";
	}
}
