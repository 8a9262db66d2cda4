using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Customizable piece (a helmet) worn by the lead hero.
/// </summary>
public class CustomizeItem : StoreItem
{
	public string prefabName;

	public CustomizeItem()
	{
		this.itemType = "Customizables";
	}
}
