/*
 * Drops items from a portal above the current hero. Each Spawn method places the single reused
 * portal ten units over the hero, plays its arrival clip and sounds, appends items and quantities
 * to two parallel lists, and restarts the timer that runs CreatePickupBox. Each call of that
 * method instantiates one pickup prefab for the next item, and after the last it clears the queue
 * and closes the portal. Update loops the portal clip while items remain and, once the closing
 * clip ends, parks the portal far away for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class PickupSpawner : MonoBehaviour
{
	public GameObject spawnEffect;
	public Transform player;
    public ParticleSystem flashParticles;
    public GameObject shadowPlane;

	/// <summary>
	/// Portal instance, created on the first drop and kept rather than destroyed.
	/// </summary>
	private GameObject spawn_GO;
	/// <summary>
	/// Indexed together with quantities: entries are always added in pairs and cleared together.
	/// </summary>
	private List<MissionItem> items = new List<MissionItem>();
	private List<int> quantities = new List<int>();
    private Color shadowColor = Color.gray;
    private int itemIndex = 0;
    private bool isSpawned = false;

	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
        if (isSpawned)
        {
            //if spawner is active but it stops playing, loop the animation
            if (!spawn_GO.transform.Find("PFB_PortalDrop").Find("MODifyer").Find("Animator").GetComponent<Animation>().IsPlaying("ANM_PortalArrive_Start"))
            {
                spawn_GO.transform.Find("PFB_PortalDrop").Find("MODifyer").Find("Animator").GetComponent<Animation>().Play("ANM_PortalArrive_Loop");
            }
        }
        else if (spawn_GO != null && !spawn_GO.transform.Find("PFB_PortalDrop").Find("MODifyer").Find("Animator").GetComponent<Animation>().isPlaying)
        {
            // The finished portal is moved to a height of 10000, out of view, so the next drop can
            // reuse it.
            spawn_GO.transform.position = new Vector3(0, 10000, 0);
        }
	}

	public GameObject SpawnPickup(string itemPath, Vector3 location)
	{
		// The path must name a prefab under a Resources folder.
		return Instantiate(Resources.Load(itemPath), location, Quaternion.identity) as GameObject;
	}

	public GameObject SpawnPickup(GameObject itemGO, Vector3 location)
	{
		GameObject pickup = Instantiate(itemGO, location, Quaternion.identity) as GameObject;
        // This overload needs the prefab to contain the portal animator path, and it sets
        // isSpawned without queuing anything.
        pickup.transform.Find("PFB_PortalDrop").Find("MODifyer").Find("Animator").GetComponent<Animation>().Play("ANM_PortalArrive_Start");
        isSpawned = true;
		return pickup;
	}

	public void Cleanup()
	{

	}

	public void SpawnMagnet() {
		// Needs a Combat Manager object with a current hero; boxes later appear 1.5 below the
		// portal, so 8.5 above the hero.
		player = GameObject.Find("Combat Manager").GetComponent<CombatManager>().getNextPlayer().transform;

		if (spawn_GO == null) {
			spawn_GO = Instantiate(spawnEffect,Vector3.zero,Quaternion.identity) as GameObject;
		}
		spawn_GO.transform.position = player.position + new Vector3(0,10,0);
        spawn_GO.transform.Find("PFB_PortalDrop").Find("MODifyer").Find("Animator").GetComponent<Animation>().Play("ANM_PortalArrive_Start");
        spawn_GO.transform.Find("PortalOpen").GetComponent<AudioSource>().Play();
        //play loop 1.044 seconds after open is played 
        spawn_GO.transform.Find("PortalLoop").GetComponent<AudioSource>().PlayDelayed(1.044f);

        isSpawned = true;
        // A drop asked for while one is running joins it: its items queue behind the ones still to
        // drop, and the boxes start again two seconds on.
        CancelInvoke("CreatePickupBox");
		items.Add(ItemManager.Instance.GetMagnet());
		quantities.Add(1);
        // The first box appears two seconds after the call, then one per second: three queued
        // items drop at 2, 3 and 4 seconds.
        InvokeRepeating("CreatePickupBox", 2f, 1f);
	}

	public void SpawnAstralGiant()
    {
		player = GameObject.Find("Combat Manager").GetComponent<CombatManager>().getNextPlayer().transform;
		
        if (spawn_GO == null) {
			spawn_GO = Instantiate(spawnEffect,Vector3.zero,Quaternion.identity) as GameObject;
		}
		spawn_GO.transform.position = player.position + new Vector3(0,10,0);
        spawn_GO.transform.Find("PFB_PortalDrop").Find("MODifyer").Find("Animator").GetComponent<Animation>().Play("ANM_PortalArrive_Start");
        spawn_GO.transform.Find("PortalOpen").GetComponent<AudioSource>().Play();
        //play loop 1.044 seconds after open is played 
        spawn_GO.transform.Find("PortalLoop").GetComponent<AudioSource>().PlayDelayed(1.044f);

        isSpawned = true;
        CancelInvoke("CreatePickupBox");
		items.Add(ItemManager.Instance.GetSideArmByName("Astral Giant"));
		quantities.Add(1);
        InvokeRepeating("CreatePickupBox", 2f, 1f);
    }

	private void SpawnStorePickup(List<MissionItem> purchaseItems)
	{
		player = GameObject.Find("Combat Manager").GetComponent<CombatManager>().getNextPlayer().transform;

		if (spawn_GO == null) {
			spawn_GO = Instantiate(spawnEffect,Vector3.zero,Quaternion.identity) as GameObject;
		}
		spawn_GO.transform.position = player.position + new Vector3(0,10,0);
        spawn_GO.transform.Find("PFB_PortalDrop").Find("MODifyer").Find("Animator").GetComponent<Animation>().Play("ANM_PortalArrive_Start");
        spawn_GO.transform.Find("PortalOpen").GetComponent<AudioSource>().Play();
        //play loop 1.044 seconds after open is played 
        spawn_GO.transform.Find("PortalLoop").GetComponent<AudioSource>().PlayDelayed(1.044f);
        isSpawned = true;
        CancelInvoke("CreatePickupBox");
		// Each item becomes one box carrying its whole quantity, not one box per unit.
		foreach(MissionItem item in purchaseItems)
		{
			items.Add(item);
			quantities.Add(item.quantity);
		}
        InvokeRepeating("CreatePickupBox", 2f, 1f);
    }

    private void CreatePickupBox()
    {
        // The prefab path is built from the item name, so an item named X loads Pickups/Pickup_X.
        GameObject pickup = SpawnPickup("Pickups/Pickup_" + items[itemIndex].itemName, spawn_GO.transform.position - new Vector3(0, 1.5f ,0));
        // The quantity becomes the pickup's value, so an item queued with quantity 3 drops one
        // pickup worth 3.
        pickup.GetComponent<Pickup>().pickupValue = quantities[itemIndex];

        itemIndex++;
        // After the last item, itemIndex, both lists and the repeating call are reset and the portal plays
        // its closing clip.
        if (itemIndex >= items.Count)
        {
            itemIndex = 0;
            items.Clear();
            quantities.Clear();

            CancelInvoke("CreatePickupBox");
            isSpawned = false;
            // With isSpawned now false, Update stops looping and moves the portal away once this
            // closing clip ends.
            spawn_GO.transform.Find("PFB_PortalDrop").Find("MODifyer").Find("Animator").GetComponent<Animation>().Play("ANM_PortalArrive_EOLD");
            spawn_GO.transform.Find("PortalClose").GetComponent<AudioSource>().Play();
            spawn_GO.transform.Find("PortalLoop").GetComponent<AudioSource>().Stop();
        }

    }
}
