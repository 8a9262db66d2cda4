using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The store catalogue, read from Data/Catalogue.xml beside the game. Item levels are kept in
/// PlayerPrefs under the item's ID (a saved level means the item is owned), side-arm counts under
/// "SideArm" + ID, and the currencies under Gold, DarkMatter, Artifacts and TimeGems.
/// </summary>
public class ItemManager
{
	/// <summary>
	/// Root of the catalogue file.
	/// </summary>
	public class Catalogue
	{
		public List<CharacterItem> characters = new List<CharacterItem>();
		public List<WeaponItem> weapons = new List<WeaponItem>();
		public List<AbilityItem> abilities = new List<AbilityItem>();
		public List<CustomizeItem> customItems = new List<CustomizeItem>();
		public List<MissionItem> sideArms = new List<MissionItem>();
	}

	private Catalogue catalogue;
	private List<MissionItem> sideArms = new List<MissionItem>();

	private ItemManager()
	{
		string path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data/Catalogue.xml");
		using(StreamReader reader = new StreamReader(path))
		{
			catalogue = (Catalogue)new XmlSerializer(typeof(Catalogue)).Deserialize(reader);
		}

		foreach(CharacterItem character in catalogue.characters)
			LoadLevel(character);
		foreach(CustomizeItem item in catalogue.customItems)
			LoadLevel(item);
		foreach(AbilityItem ability in catalogue.abilities)
		{
			LoadLevel(ability);
			ability.abilityLevel = PlayerPrefs.GetInt(ability.itemID);
		}
		foreach(WeaponItem weapon in catalogue.weapons)
		{
			LoadLevel(weapon);
			weapon.UpdateIsOwned();
			weapon.UpdateLevelValues();
		}
	}

	private static ItemManager _instance;

	public static ItemManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new ItemManager();
			}

			return _instance;
		}
	}

	private void LoadLevel(StoreItem item)
	{
		if(PlayerPrefs.HasKey(item.itemID))
		{
			item.isOwned = true;
			item.curLevel = PlayerPrefs.GetInt(item.itemID);
		}
	}

	/// <summary>
	/// Fresh side-arm items from the catalogue; one is owned while its saved count is above 0.
	/// </summary>
	public void CreateMissionStoreItems()
	{
		sideArms.Clear();
		foreach(MissionItem m in catalogue.sideArms)
		{
			MissionItem item = new MissionItem(m.itemID, m.itemName, m.price, m.spriteName, m.itemInfo, m.itemType);
			item.isOwned = PlayerPrefs.GetInt("SideArm" + item.itemID) > 0;
			sideArms.Add(item);
		}
	}

	public List<MissionItem> GetSideArms()
	{
		return sideArms;
	}

	/// <summary>
	/// An unknown name gives an empty item (itemName empty).
	/// </summary>
	public MissionItem GetSideArmByName(string itemName)
	{
		MissionItem item = sideArms.Find(m => m.itemName == itemName);
		return item != null ? item : new MissionItem();
	}

	public MissionItem GetMagnet()
	{
		return GetSideArmByName("Magnet");
	}

	public List<AbilityItem> GetAbilities()
	{
		return catalogue.abilities;
	}

	/// <summary>
	/// An unknown ID gives an empty item (abilityLevel 0).
	/// </summary>
	public AbilityItem GetAbilityByID(string id)
	{
		AbilityItem item = catalogue.abilities.Find(a => a.itemID == id);
		return item != null ? item : new AbilityItem();
	}

	public string GetAbilityIDByName(string itemName)
	{
		AbilityItem item = catalogue.abilities.Find(a => a.itemName == itemName);
		return item != null ? item.itemID : string.Empty;
	}

	public List<CharacterItem> GetCharacters()
	{
		return catalogue.characters;
	}

	public CharacterItem GetCharacterByName(string itemName)
	{
		return catalogue.characters.Find(c => c.itemName == itemName);
	}

	public List<CustomizeItem> GetCustomItems()
	{
		return catalogue.customItems;
	}

	public List<WeaponItem> GetWeapons()
	{
		return catalogue.weapons;
	}

	public WeaponItem GetWeaponByName(string itemName)
	{
		return catalogue.weapons.Find(w => w.itemName == itemName);
	}

	/// <summary>
	/// Saving a level makes the item owned at that level.
	/// </summary>
	public void SaveItemLevel(StoreItem item, int level)
	{
		PlayerPrefs.SetInt(item.itemID, level);
		PlayerPrefs.Save();
		item.isOwned = true;
		item.curLevel = level;

		if(item is AbilityItem)
			((AbilityItem)item).abilityLevel = level;
		if(item is WeaponItem)
			((WeaponItem)item).UpdateLevelValues();
	}

	public void AddGold(int amount)
	{
		AddCurrency("Gold", amount);
	}

	public void AddDarkMatter(int amount)
	{
		AddCurrency("DarkMatter", amount);
	}

	public void AddArtifact(int amount)
	{
		AddCurrency("Artifacts", amount);
	}

	public void AddTimeGems(int amount)
	{
		AddCurrency("TimeGems", amount);
	}

	public int GetGold()
	{
		return PlayerPrefs.GetInt("Gold");
	}

	public int GetDarkMatter()
	{
		return PlayerPrefs.GetInt("DarkMatter");
	}

	private void AddCurrency(string key, int amount)
	{
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + amount);
		PlayerPrefs.Save();
	}
}
