/*
 * Store entry for a mission item, adding display info, a sprite name, a use count and an index to
 * the shared store fields.
 */
using UnityEngine;

public class MissionItem : StoreItem {
	public string itemInfo;
	public string spriteName;
    public int numUses;
    public int index;

	public MissionItem(string _id, string _itemName, int _cost, string _spriteName, string _itemInfo, string _type) {
		itemID = _id;
		itemName = _itemName;
		price = _cost;
		spriteName = _spriteName;
		itemInfo = _itemInfo;
		itemType = _type;
   }

	public MissionItem() {
		itemName = string.Empty;
	}
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
