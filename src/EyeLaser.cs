/*
 * Loops a laser effect on a target. Start caches the child Animation, spawns one copy of
 * hitEffect, and hides both that copy and this object. While this object is active and target is
 * set, Update keeps the copy 2 units above the target and plays the muzzle and hit clips. Disable
 * stops both clips and hides everything again.
 */
using UnityEngine;

public class EyeLaser : MonoBehaviour {
	
	public float speed = 1f;
	public float scale = 3f;
	public LineRenderer lineRend;
	public float fireTime = 1.5f;
	private Animation anim;
	private Animation hitAnim;
	private int lineRendPoints = 10;
	private Vector3 heightModifier = new Vector3(0f, 1f, 0f);
	public GameObject target;
	private float dist;
	public AudioSource m_PlasmaBeamEffect;
	private float startFire;
	private RaycastHit hit;
	private Perlin noise;
	private Vector3 posOffset;
	public int weaponDistance = 100;
	public GameObject hitEffect;
	private GameObject hitfx;
	public LineRenderer[] lineRenderGroup;
	
	// Use this for initialization
	void Start () {
		anim = transform.GetComponentInChildren<Animation>();
		hitfx = (GameObject)Instantiate(hitEffect);
		hitAnim = hitfx.transform.GetComponentInChildren<Animation>();
		hitfx.SetActive(false);
		// Update does not run until something else activates this object again.
		gameObject.SetActive(false);
	}
	
	public void Disable()
	{
		anim.Stop();
		hitAnim.Stop();
		hitfx.SetActive(false);
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		if(weaponDistance <= 0)
		{
			weaponDistance = 100;
		}
		
		if(target != null)
		{
			hitfx.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 2f, target.transform.position.z);
			hitfx.SetActive(true);
			anim.Play("ANM_MonkeyLaserMZL_L0_01");
			hitAnim.Play("ANM_MonkeyLaserHIT_L01_01");
		}
		else
		{
		}
	}
}
