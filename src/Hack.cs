/*
 * Actor that swaps the material on every object in stuff on each touch, and every five seconds
 * moves itself between two fixed z positions.
 */
using UnityEngine;

public class Hack : Actor {
	
	public int index;
	public GameObject[] stuff;
	public Material[] mats;
	// Use this for initialization
	void Start () 
	{
		base.Start();
		index = 0;
		
		input.onTouchStart += OnTap;
		
		switchInterval= 5;
		time = Time.time;
	}
	
	private void OnTap(Gesture gesture){
		// With three materials, taps give index 1, 2, 0, so the first tap shows mats[1].
		index++;
		if(index >= mats.Length){
			index = 0;
		}
		for(int i = 0; i < stuff.Length;i ++){
			stuff[i].renderer.material = mats[index];
			Debug.Log ("Changed to " + mats[index].name);
		}
	}
	
	private float switchInterval;
	private float time;
	void Update(){
		if(time+switchInterval < Time.time){
			if(transform.position.z == 71.12332f)
				transform.position =	new Vector3(transform.position.x, transform.position.y, 75.90853f);
			else
				transform.position = new Vector3(transform.position.x, transform.position.y, 71.12332f);
			time = Time.time;
		}
	}
}
