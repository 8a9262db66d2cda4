using UnityEngine;

/// <summary>
/// A row of the friends board, shown like a top-players row; a row with no friend to show is hidden.
/// </summary>
public class FriendInfo : TopPlayerInfo {
	
	public void DisableFriendInfo ()
	{
		gameObject.SetActive(false);
	}
}
