/*
 * Tracks the player's level and XP. Update promotes one level per frame once XP reaches that
 * level's threshold, and in the MP Editor scene it mirrors the MP_Base object's current upgrade
 * level into TMLevel. HUD refreshes run after the frame ends.
 */
using UnityEngine;
using System.Collections;

public class PlayerLevelCollection : MonoBehaviour {
	
	[SerializeField]
	public int[] XpPerLevel;
	
	public int PlayerLevel;
	
	public int PlayerCurrentXP;
	
	public int TMLevel;
	
	private GameObject TM;
	
	private int maxLevel = 19;
	
	private bool loadInChanges = true;
	
	// Use this for initialization
	void Start () {
		
	}
	
	public int GetPlayerLevel()
	{
		// PlayerLevel is zero-based, so a stored 0 is shown as level 1.
		return PlayerLevel+1;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(TM == null && Application.loadedLevelName == "MP Editor"){
			
			TM = GameObject.FindGameObjectWithTag("MP_Base");
			
			if(TM != null)
			{
				TMLevel = TM.GetComponent<UpgradeStatCollection>().Level[TM.GetComponent<UpgradeStatCollection>().currentIndex];
			}
		}
		
		else if (Application.loadedLevelName == "MP Editor")
		{
			TMLevel = TM.GetComponent<UpgradeStatCollection>().Level[TM.GetComponent<UpgradeStatCollection>().currentIndex];
		}
		
		// XpPerLevel needs at least maxLevel entries. Example: at PlayerLevel 2 with XpPerLevel[2]
		// = 500 and 520 XP, the level becomes 3 and XP resets to 0, so the extra 20 are dropped.
		if(PlayerLevel < maxLevel && PlayerCurrentXP >= XpPerLevel[PlayerLevel])
		{
			PlayerLevel ++;
			PlayerCurrentXP = 0;
			
			StartCoroutine(DelayedHUDUpdate());
		}
	}
	
	public void AddXP(int amount)
	{
		PlayerCurrentXP += amount;
		StartCoroutine(DelayedHUDUpdate());
	}
		
	IEnumerator DelayedHUDUpdate()
	{
		// Waiting for the end of the frame lets the HUD read values changed earlier in the frame.
		yield return new WaitForEndOfFrame();
		if(Application.loadedLevelName == "MP Editor"){
			GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>().UpdatePlayerInfo();	
		}
	}
}
