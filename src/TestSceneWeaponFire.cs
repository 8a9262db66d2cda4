using UnityEngine;

public class TestSceneWeaponFire : MonoBehaviour {

	public Weapon weapon;
	public GameObject target;


	// Use this for initialization
	void Start () {
		// Needs an object tagged Player; the weapon then sits at that object's origin.
		weapon.transform.parent = GameObject.FindGameObjectWithTag("Player").transform;
		weapon.transform.localPosition = Vector3.zero;
		Fire();
	}
	
	// Update is called once per frame
	void Update () {
		Debug.Log(weapon.IsFiring());
		//Fire continually
		if(weapon.IsFiring() == false) {
			Fire();
		}
	
	}


	
	void Fire()
	{
		weapon.target = target.transform;
		weapon.IsFiring();
		weapon.Fire();
	}

}
