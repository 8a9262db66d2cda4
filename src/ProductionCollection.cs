using UnityEngine;
using System;
using System.Collections;
using Holoville.HOTween;

/// <summary>
/// Accumulates currency on a building in the editor scene, one tick per second, up to
/// productionCap, and credits it when collected.
/// </summary>
public class ProductionCollection : MonoBehaviour {
	
	public enum ProductionType {DM, Gold, Both};
	public ProductionType pType = ProductionType.DM;
	public float productionRatePerHour = 100;
	public float productionCap = 250;
	public int currentProductionValue=0;
	
	public bool boostified;
	
	
	public GameObject pickupFX;
	private float pickTimer;
	private GameObject collectionHUD;
	private UISprite collectionSprite;
	
	private GameObject collectLabelContainer;
	private UILabel collectLabel;
	private DateTime localTimer;
	public float exactAmount;
	private DateTime lastKnownTime;
	
	private bool inEditor;
	private bool loaded;
	private bool freezeProduction;
	
	private float activeTimer;
	private bool endCondition;
	
	public AudioSource m_CollectSound;
	
	private BuildingProduction bProd;
	
	private DateTime boostStartTime;
	
	// Use this for initialization
	void Start () {
		
		if(Application.loadedLevelName == "MP Editor"){
			inEditor = true;
			endCondition = true;
			SpawnCollectionUI();
			bProd = gameObject.GetComponent<BuildingProduction>();
		}
	}
	
	public void IsLoaded(bool state)
	{
		loaded = state;
	}
	
	public void IsBoosting(int state)
	{
		if(state == 1)
			boostified = true;
		else
			boostified = false;
	}
	
	public int GetBoosting()
	{
		if(boostified)
			return 1;
		return 0;
	}
	
	public void FreezeProduction(bool state)
	{
		freezeProduction = state;
	}
	
	public void ApplyBoost()
	{
		boostified = true;
		boostStartTime = DateTime.UtcNow;
	}
	
	void Update () {
		
		if(bProd == null)
			bProd = gameObject.GetComponent<BuildingProduction>();
		
		// Production pauses while the building is under construction (IsBuilding() == 1).
		if(inEditor && bProd.IsBuilding() != 1)
		{
			
			if(! freezeProduction)
			{
				
				if(loaded)
					loaded = false;
				// endCondition lets only one TrackProduction run at a time; it is set back at the
				// end of each tick.
				if(currentProductionValue < productionCap && endCondition)
				{
					if(gameObject.tag == "MP_DMCollector")
						Debug.Log("Here4");
					
					if(boostified){
						// A boost doubles the rate and expires 24 hours after ApplyBoost.
						if(DateTime.UtcNow.Subtract(boostStartTime).TotalHours >= 24.0f){
							boostified = false;
						}
					}
					
					endCondition = false;
					StartCoroutine(TrackProduction());
				}
				else if(currentProductionValue >= productionCap && currentProductionValue/productionCap >= 0.005f)
					DisplayCollectUI();	// a full collector runs no tick, which would show its button
			}else
			{
				collectionHUD.gameObject.SetActive(false);	
			}
			
			if(pickupFX != null && pickupFX.activeSelf)
			{
				pickTimer += Time.deltaTime;
				
				if(pickTimer >= 6.0f)
				{
					pickupFX.transform.GetComponentInChildren<ParticleSystem>().Stop();
					pickupFX.SetActive(false);
					pickTimer = 0;
				}
			}
		}
	}
	
	IEnumerator TrackProduction()
	{
		yield return new WaitForSeconds(1);
		if(! boostified){
			// Per-second share of the hourly rate: 100 per hour gives about 0.0278 per tick, so
			// one whole unit takes 36 seconds.
			AddProduction(productionRatePerHour/3600.0f);
		}
		else{
			AddProduction(2.0f*(productionRatePerHour/3600.0f));
		}
		
		activeTimer = 0;
		
		// Integer divided by float: with a cap of 250 the button appears once the value reaches 2
		// (0.008), not at 1 (0.004).
		if(currentProductionValue/productionCap >= 0.005f)
		{
			DisplayCollectUI();
		}
			
		yield return new WaitForEndOfFrame();
		if(! endCondition)
			endCondition = true;
	}
	
	private void SpawnCollectionUI()
	{
		collectionHUD = Instantiate(Resources.Load("HUD/MPCollect"),
			transform.position, Quaternion.identity) as GameObject;
		collectionHUD.name = "Collect";
		//Each building has two objects. One is a collection object that looks like a fill button that tracks the 
		//production amount. The other one is a label that displays 1-3 instances of the production
		
		//The label instance appears above the collection button, floats up, fades out, and a decrease tween
		//decreases the collection button
		collectionSprite = collectionHUD.transform.Find("Offset").Find("collectType").GetComponent<UISprite>();
		collectionHUD.GetComponentInChildren<buttonHandler>().panelController = gameObject;
		
		collectionHUD.transform.parent = transform; //Make the collect object a child of the building
		
		
		collectionHUD.gameObject.SetActive(false);
		
		
		collectLabelContainer = Instantiate(Resources.Load("HUD/MPCollectLabel"),
			transform.position, Quaternion.identity) as GameObject;
		
		collectLabelContainer.transform.parent = transform;
		collectLabel = collectLabelContainer.GetComponentInChildren<UILabel>();
		
		if(pType == ProductionType.DM)
			collectLabel.color = new Color(154f/255f, 53f/255f, 255f/255f);
		
		collectLabelContainer.SetActive(false);
	}
	
	private void DisplayCollectUI()
	{
		collectionHUD.gameObject.SetActive(true);
		
		switch (pType) {
		case ProductionType.DM:
			collectionSprite.spriteName = "darkOrb";
			break;
		case ProductionType.Gold:
			collectionSprite.spriteName = "coin";
			break;
		default:
			collectionSprite.spriteName = "coin";
			break;
		}
	}
	
	public void CollectProduction()
	{
		if(currentProductionValue != 0 && !freezeProduction)
		{	
			if(pType == ProductionType.DM)
			{
				GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>().IncreaseDMAnim(ItemManager.Instance.GetDarkMatter(),currentProductionValue+ItemManager.Instance.GetDarkMatter());
				ItemManager.Instance.AddDarkMatter(currentProductionValue);
			}else if (pType == ProductionType.Gold)
			{
				GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>().IncreaseGoldAnim(ItemManager.Instance.GetGold(),currentProductionValue+ItemManager.Instance.GetGold());
				ItemManager.Instance.AddGold(currentProductionValue);
			}else if (pType == ProductionType.Both)
			{
				// Both credits the full amount as dark matter and as gold, with no HUD count-up.
				ItemManager.Instance.AddDarkMatter(currentProductionValue);
				ItemManager.Instance.AddGold(currentProductionValue);
			}
			
			AnimateCollectText();
			
			if(pickupFX != null)
				pickupFX.SetActive(true);
			
			if(m_CollectSound != null)
				m_CollectSound.Play();
			
			// localTimer marks when production was last reset; GrabLatestTime saves it so offline
			// catch-up starts from here.
			localTimer = DateTime.UtcNow;
			
			GameObject database = GameObject.Find("ServerController");
			database.GetComponent<ServerController>().SaveBuildingsAndActors(false, false, false);
			
			currentProductionValue = 0;
			exactAmount = 0;
			collectionHUD.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Stolen amounts are subtracted through AddProduction, which stops at zero.
	/// </summary>
	public void UpdateCollectionStolen(ServerController _database)
	{
		if(pType == ProductionType.DM)
			AddProduction (-_database.DMStolen);
		if(pType == ProductionType.Gold)
			AddProduction (-_database.goldStolen);
		
		localTimer = DateTime.UtcNow;
	}
	
	//Animating the label showing the player his current build DM/Gold.
	private void AnimateCollectText()
	{
		//Set the label's text to match the accumulated DM/Gold
		collectLabelContainer.SetActive(true);
		collectLabel.text = currentProductionValue.ToString();
		
		Transform offset = collectLabelContainer.transform.Find("Offset");
		
		//Create the tween for the label's y position
		Sequence tweenTransform = new Sequence(new SequenceParms().AutoKill(true));
		// Relative moves: up 5 over one second, then another 5 over half a second, fading in the
		// last half second.
		tweenTransform.Append( HOTween.To( offset, 1.0f, 
				new TweenParms().Prop("localPosition", new Vector3(0,5,0), true).Ease(EaseType.EaseInQuad) ) );
		tweenTransform.Append( HOTween.To( offset, 0.5f, 
				new TweenParms().Prop("localPosition", new Vector3(0,5,0), true).Ease(EaseType.EaseOutQuad) ) );
		
		//Create the tween for the label's alpha
		Sequence tweenAlpha = new Sequence(new SequenceParms().AutoKill(true).OnComplete(this.ResetCollectLabel));
		tweenAlpha.AppendInterval(1.0f);
		tweenAlpha.Append( HOTween.To(collectLabel, 0.5f, "alpha", 0));
		
		tweenTransform.Play();
		tweenAlpha.Play();
	}
	
	//Reset the label's position and alpha back to their initial values to prep it for trigger in the next frame.
	public void ResetCollectLabel()
	{
		collectLabel.alpha = 1;
		collectLabelContainer.transform.Find("Offset").localPosition = new Vector3(0,10,0);
		collectLabelContainer.SetActive(false);
	}
	
	private void HandleClick(string name)
	{
		if(name == "Collect")
		{
			Debug.Log("Collecting from: "+transform.name);
			CollectProduction();
		}
	}
	
	/// <summary>
	/// Offline catch-up: seconds since the saved time times the per-second rate; two hours at 100
	/// per hour adds 200, capped at productionCap.
	/// </summary>
	public void CalculateTimePassed()
	{
		DateTime currentTime = DateTime.UtcNow;
		
		Debug.Log("Retrieved Time: "+lastKnownTime);
		
		double secondsPassed = (currentTime.Subtract(lastKnownTime)).TotalSeconds;
		
		Debug.Log("Seconds Past: "+secondsPassed);
		float final = (float)secondsPassed * (productionRatePerHour/3600.0f);
		
		Debug.Log("Amount added: "+final);
		
		//Added on for boosts
		double boostTimePassed = (currentTime.Subtract(boostStartTime)).TotalHours;
		// An expired boost is cleared before crediting, so a boost that ended while away doubles
		// the whole gap or none of it.
		if(boostTimePassed >= 24){
			boostified = false;
		}
		
		if(! boostified){
			AddProduction(final);
		}else{
			AddProduction(2.0f * final);
		}
		
		localTimer = currentTime;
	}
	
	/// <summary>
	/// Fractional progress stays in exactAmount, clamped to 0 through productionCap; the shown
	/// value is its truncated integer, so 2.9 shows 2.
	/// </summary>
	public void AddProduction(float value)
	{
		
		if((exactAmount + value) > productionCap)
			exactAmount = productionCap;
		else if ((exactAmount + value) < 0)
			exactAmount = 0;
		else
			exactAmount += value;
		currentProductionValue = (int)exactAmount;
	}
	
	public void SetLastKnownTime(DateTime lastTime)
	{
		Debug.Log("Brought in: "+lastTime);
		lastKnownTime = lastTime;
	}
	
	public void SetBoostTime(DateTime boostTime)
	{
		boostStartTime = boostTime;
	}
	
	/* IMPORTANT. This function gets called when the game is saved in the ServerController.SaveFrontPageObjects().
	   The function is called in order to update the build's time for saving purposes.
	   DO NOT DELETE UNLESS YOU WANT NEW BUILTS TO HAVE THE DEFAULT DATETIME OVER AND OVER AGAIN.*/
	public DateTime GrabLatestTime()
	{
		Debug.Log("Saved Time: "+localTimer);
		// Year 1 means DateTime's default, never set; substituting now stops a new building saving
		// that default time.
		if(localTimer.Year == 1)
			localTimer = DateTime.UtcNow;
		return localTimer;
	}
	
	public DateTime GrabLatestBoostTime()
	{
		return boostStartTime;
	}
}
