/*
 * Shared fields for store entries; level starts at 1 and ownership at false.
 */
using UnityEngine;

public class StoreItem {
    public int curLevel = 1;
    public string itemID;
    public string itemName;
    public int quantity;
    public int price;
    public string itemType;
    public string spriteName;
    public bool isOwned;
    public string defaultWeapon;
    public string unlock = "1-0";

    public StoreItem()
    {

    }
}
