/*
 * Weapon store entry whose price and stats come from upgradeValues, one row per level; the fifteen
 * rows start null and must be filled before either update method runs.
 */
using UnityEngine;
using System.Xml.Serialization;

public class WeaponItem : StoreItem
{
    public string prefabName;
    public string abilityName;
    public string weaponInfo;
    public string isDefault;
    
    public bool isEquipped;
    public int sortIndex;

    public float damage;
    public float fireRate;
    public float range;
    public float accuracy;

    public int[][] upgradeValues = new int[15][];
	public int[][] storeValues = new int[15][];
	

	public int maxLevel = 15;

    public WeaponItem()
    {
        this.itemType = "Weapons";
        this.isEquipped = false;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateLevelValues()
    {

        this.UpdatePrice();
        // Row curLevel - 1 holds the current level's stats in columns 1 to 4, so level 3 reads row
        // 2.
        this.damage = upgradeValues[curLevel - 1][1];
        this.range = upgradeValues[curLevel - 1][2];
        this.fireRate = upgradeValues[curLevel - 1][3];
        this.accuracy = upgradeValues[curLevel - 1][4];
    }

    public void UpdatePrice()
    {
        // Unowned weapons cost row 0's price; owned ones cost the next level's, so level 3 reads
        // row 3; at maxLevel the price is 0.
        if (!this.isOwned)
        {
            this.price = upgradeValues[0][0];
        }
        else if (curLevel < maxLevel)
        {
            this.price = upgradeValues[curLevel][0];
        }
        else
        {
            this.price = 0;
        }
    }

    public void UpdateIsOwned()
    {
		//checking to see whether or not weapon is the preLoaded weapon
		if(itemName == "Purple Laser Rifle" || itemName == "Blue Laser Rifle")
		{
			this.isOwned = true;
			return;
		}

		// Any stored key equal to itemID marks the weapon owned.
		if (!PlayerPrefs.HasKey(itemID))
        {
            this.isOwned = false;
        }
        else
        {
            this.isOwned = true;
        }
    }
}
