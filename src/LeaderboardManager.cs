/*
 * Shows two paged lists, top players and Facebook friends, with ten entries per page; players are
 * fetched from ServerController. Start asks for the top players and the friends. Friend retrieval
 * sends the Facebook friend ids to the server, and the matching players come back through
 * GetFriends or GetFriendsAndDisplay. DisplayPage draws the page at nPage into the row scripts of
 * whichever panel is active and sets the arrows. nLastPage suppresses redrawing a page that is
 * already drawn. HandleClick routes button names to tab switches, paging, closing and Facebook
 * login or invites. The login chain runs: login, LoginSucceeded, read-permission reauthorization,
 * then Reauthorized, which fetches and draws friends.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardManager : MonoBehaviour 
{
	public delegate void LeaderBoardEvent(bool result, List<DBPlayer> _players);
	[SerializeField]
	private GameObject			m_TopPlayers;
	[SerializeField]
	private GameObject			m_TopPlayersHighlight;
	[SerializeField]
	private GameObject			m_Friends;
	[SerializeField]
	private GameObject			m_FriendsHighlight;

	[SerializeField]
	private GameObject 			m_NextArrow;
	[SerializeField]
	private GameObject 			m_PrevArrow;

	[SerializeField]
	private TopPlayerInfo[]		m_PlayerScripts;
	[SerializeField]
	private FriendInfo[]		m_FriendScripts;

	private List<DBPlayer>		_topPlayers 	= new List<DBPlayer>();
	private List<DBPlayer>		_friends		= new List<DBPlayer>();

	private ServerController	_database;

	[SerializeField]
	private GameObject			m_Facebook;
	[SerializeField]
	private UILabel				m_FacebookLabel;

	/// <summary>
	/// Set by GetLeaderboards and cleared only when a friends result arrives. While it is true,
	/// OpenLeaderBoard does not start another friends fetch.
	/// </summary>
	private bool 				hasMetaData		= false;

	/// <summary>
	/// nPage is the page to draw. nLastPage is the page last drawn; setting it to -1 forces the
	/// next DisplayPage call to redraw.
	/// </summary>
	private int 				nPage			= 0;
	private int 				nLastPage		= -1;

	LeaderBoardEvent 			eventRef;

	void Start()
	{
		// Requires a scene object named "ServerController". The rows are hidden here and are shown
		// again only when a fetch result draws a page.
		_database = GameObject.Find("ServerController").GetComponent<ServerController>();
		GetLeaderboards();
	
		ClearEntries();
		m_Facebook.SetActive(false);
	}

	private void ClearEntries()
	{
		for( int i = 0; i < m_PlayerScripts.Length; ++i )
		{
			m_PlayerScripts[i].gameObject.SetActive(false);
		}
	}

	public void OpenLeaderBoard()
	{
		m_TopPlayers.SetActive(true);
		m_TopPlayersHighlight.SetActive(true);
		m_FriendsHighlight.SetActive(false);
		m_Facebook.SetActive(false);
		m_Friends.SetActive(false);
		if( _friends.Count == 0 && !hasMetaData)
		{
			GetFacebookFriends();
		}
	}

	private void GetLeaderboards()
	{
		hasMetaData = true;
		_database.GetTopPlayers(LeaderBoardRetrieved);
		GetFacebookFriends();
	}

	private void GetFacebookFriends()
	{
		if( FacebookAndroid.isSessionValid())
		{
			// Collects the friend ids from the Facebook response and asks the server for matching
			// players. GetFriends stores them without drawing.
			Facebook.instance.getFriends((string error, FacebookFriendsResult result)=> {
				List<string> friends = new List<string>();
				for( int i = 0; i < result.data.Count; i ++ )
				{
					friends.Add(result.data[i].id);
				}
				_database.GetFriends(GetFriends, friends);
			});
		}
	}

	private void GetFacebookFriendsAndDisplay()
	{
		if( FacebookAndroid.isSessionValid())
		{
			Facebook.instance.getFriends((string error, FacebookFriendsResult result)=> {
				List<string> friends = new List<string>();
				for( int i = 0; i < result.data.Count; i ++ )
				{
					friends.Add(result.data[i].id);
				}
				_database.GetFriends(GetFriendsAndDisplay, friends);
			});
		}
	}

	private void GetFriends(bool didSucceed, List<DBPlayer> friends)
	{
		hasMetaData = false;
		if( didSucceed )
		{
			_friends.Clear();
			_friends = friends;
			nPage = 0;
		}
	}

	private void GetFriendsAndDisplay(bool didSucceed, List<DBPlayer> friends)
	{
		hasMetaData = false;
		if( didSucceed )
		{
			_friends.Clear();
			_friends = friends;
			nPage = 0;
			// nLastPage is reset so that DisplayPage does not skip page 0 when it was the last
			// page drawn.
			nLastPage = -1;
			DisplayPage(0);

			if( _friends.Count > 0 )
			{
				m_Facebook.SetActive(false);
			}
		}
	}
	
	private void LeaderBoardRetrieved(bool didSucceed, List<DBPlayer> _players)
	{
		if( didSucceed )
		{
			_topPlayers.Clear();
			_topPlayers = _players;
			// nLastPage is not reset here, so DisplayPage redraws only if the page last drawn was
			// not 0.
			nPage = 0;
			DisplayPage(0);
		}
	}

	/// <summary>
	/// The argument is not read; the page comes from nPage. The page size is fixed at 10, and the
	/// number of rows filled equals the length of the row-script array.
	/// </summary>
	private void DisplayPage(int page)
	{
		if( m_TopPlayers.activeSelf )
		{
			// Example: with 25 players, page 1 gives 20 < 25, so Next is shown; page 2 gives 30 >=
			// 25, so Next is hidden.
			if( (nPage+1) * 10 >= _topPlayers.Count )
			{
				m_NextArrow.SetActive(false);
			}
			else
			{
				m_NextArrow.SetActive (true);
			}
			
			// This is negative only for page 0, so Prev is hidden on the first page and shown on
			// every later one.
			if( (nPage - 1) * 10 < 0 )
			{
				m_PrevArrow.SetActive (false);
			}
			else
			{
				m_PrevArrow.SetActive (true);
			}
		}

		if( m_Friends.activeSelf )
		{
			if( (nPage+1) * 10 >= _friends.Count )
			{
				m_NextArrow.SetActive(false);
			}
			else
			{
				m_NextArrow.SetActive (true);
			}
			
			if( (nPage - 1) * 10 < 0 )
			{
				m_PrevArrow.SetActive (false);
			}
			else
			{
				m_PrevArrow.SetActive (true);
			}
		}
		
		// Catches the -1 that PreviousPage produces on page 0.
		if (nPage < 0)
		{
			nPage = 0;
		}

		int nIndex = 0 + (nPage * 10);

		if( m_TopPlayers.activeSelf )
		{
			// An overshoot steps back one page. Example: page 3 of 25 players gives index 30, so
			// the page becomes 2 and the index 20.
			if ( nIndex >= _topPlayers.Count)
			{
				nPage--;
				if (nPage < 0)
				{
					nPage = 0;
				}
				
				nIndex = 0 + (nPage * 10);
			}
			
			// Combined with the step-back above, pressing Next on the last page lands on the same
			// page again and returns without drawing.
			if (nLastPage == nPage)
			{
				return;
			}
			
			nLastPage = nPage;
			
			if( m_TopPlayers.activeSelf )
			{
				// Rows past the end of the list are hidden. Each shown row receives its absolute
				// list index as well as the player.
				for (int nPlayerEntry = 0; nPlayerEntry < m_PlayerScripts.Length; ++nPlayerEntry)
				{
					if ( nIndex >= _topPlayers.Count)
					{
						m_PlayerScripts[nPlayerEntry].gameObject.SetActive(false);
					}
					else
					{
						m_PlayerScripts[nPlayerEntry].gameObject.SetActive(true);
						m_PlayerScripts[nPlayerEntry].SetPlayerInfo (nIndex, _topPlayers[nIndex]);
					}
					nIndex += 1;
				}
			}
		}
		else if( m_Friends.activeSelf )
		{
			if ( nIndex >= _friends.Count)
			{
				nPage--;
				if (nPage < 0)
				{
					nPage = 0;
				}
				
				nIndex = 0 + (nPage * 10);
			}
			
			if (nLastPage == nPage)
			{
				return;
			}
			
			nLastPage = nPage;
			if( m_Friends.activeSelf )
			{
				for (int nPlayerEntry = 0; nPlayerEntry < m_FriendScripts.Length; ++nPlayerEntry)
				{
					if ( nIndex >= _friends.Count)
					{
						// Friend rows past the end are cleared through DisableFriendInfo rather
						// than being deactivated.
						m_FriendScripts[nPlayerEntry].DisableFriendInfo();
					}
					else
					{
						m_FriendScripts[nPlayerEntry].gameObject.SetActive(true);
						m_FriendScripts[nPlayerEntry].SetPlayerInfo (nIndex, _friends[nIndex]);
					}
					nIndex += 1;
				}
			}
		}
	}


	private void LoginSucceeded()
	{
		// Unsubscribing makes this run once per login. The read-permission request continues in
		// Reauthorized.
		FacebookManager.preLoginSucceededEvent -= LoginSucceeded;
		FacebookManager.reauthorizationSucceededEvent += Reauthorized;
		FacebookAndroid.reauthorizeWithReadPermissions(new string[]{"user_friends","user_profile"});
	}

	private void Reauthorized()
	{
		FacebookManager.reauthorizationSucceededEvent -= Reauthorized;
		GetFacebookFriendsAndDisplay();
		m_FacebookLabel.text = "Invite Friends";
	}
	
	private void HandleClick (string button)
	{
		int nIndex = 0;
		switch (button)
		{
		case "FriendsButton":
			m_Friends.gameObject.SetActive(true);
			m_FriendsHighlight.SetActive(true);
			m_TopPlayersHighlight.SetActive(false);
			m_TopPlayers.gameObject.SetActive(false);
			nPage = 0;
			nLastPage = -1;
			DisplayPage(0);

			// With no friends, the Facebook button is shown. When a session already exists, its
			// label reads "Invite Friends" instead.
			if( _friends.Count == 0 && !FacebookAndroid.isSessionValid())
			{
				m_Facebook.SetActive(true);
			}
			else if( _friends.Count == 0 && FacebookAndroid.isSessionValid())
			{
				m_FacebookLabel.text = "Invite Friends";
				m_Facebook.SetActive(true);
			}
			else
			{
				m_Facebook.SetActive(false);
			}

			break;
		case "TopPlayersButton":
			m_TopPlayers.gameObject.SetActive(true);
			m_Friends.gameObject.SetActive(false);
			m_FriendsHighlight.SetActive(false);
			m_TopPlayersHighlight.SetActive(true);
			nPage = 0;
			nLastPage = -1;
			DisplayPage(0);
			break;
		case "NextPage":
			// nPage is changed first because DisplayPage reads nPage, not its argument.
			nIndex = ++nPage;
			DisplayPage(nIndex);
			break;
		case "PreviousPage":
			nIndex = --nPage;
			DisplayPage(nIndex);
			break;
		case "Close":
			gameObject.SetActive(false);
			break;
		case "Facebook":
			// Without a session, this logs in with publish permissions and starts the
			// LoginSucceeded chain. Otherwise it opens the app-request invite dialog.
			if( !FacebookAndroid.isSessionValid())
			{
				string[] permissions = {"publish_actions","publish_stream"};
				FacebookManager.preLoginSucceededEvent += LoginSucceeded;
				FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.ssoOnly);
				FacebookAndroid.loginWithPublishPermissions(permissions);
			}
			else
			{
				Dictionary<string,string> options = new Dictionary<string, string> {
					{"message","Come play NinjaTimePirates!"},
					{"title","Ninja Time Pirates"}
				};
				FacebookAndroid.showDialog("apprequests",options);
			}
			break;
		}
	}
}
