// Tests of the leaderboard panel (LeaderboardManager) on the server and sign-in stand-ins.
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using Xunit;

public class LeaderboardTests
{
	/// <summary>
	/// The panel root built by Open; Click, Shown and Active all look up children of it, and each
	/// test's Open replaces it.
	/// </summary>
	static GameObject panel;

	// 23 players, "P0" with the most trophies; the leaderboard panel as its scene
	// holds it: two tabs of ten rows, the arrows and the buttons (Facebook's with its label).
	static void Open ()
	{
		TestKit.Fresh();
		PlayerIO.Clear();
		// Written from P22 down to P0 with RankedSkill 1000 - 10 * i, so P0 has 1000 and P22 has
		// 780. Because P0 is written last yet listed first, the board must order by skill rather
		// than by write order.
		for(int i = 22; i >= 0; i--)
		{
			DatabaseObject p = new DatabaseObject();
			p.Set("UserName", "P" + i);
			p.Set("RankedSkill", 1000 - i * 10);
			// The record key "id" + i is what the Facebook login matches later: id7, id1 and id3
			// become P7, P1 and P3.
			BaseScene.Write("PlayerLevel", "id" + i, p);
		}
		Host.Scene("Leaderboard", () => {
			new GameObject("ServerController").AddComponent<ServerController>();
			panel = new GameObject("Leaderboard");
			LeaderboardManager board = panel.AddComponent<LeaderboardManager>();
			// Each private field m_<name> gets the panel child with that name, so the arrows, tabs
			// and button can be switched on and off and read back through Active.
			foreach(string f in new[] { "TopPlayers", "TopPlayersHighlight", "Friends", "FriendsHighlight", "NextArrow", "PrevArrow", "Facebook" })
				Set(board, "m_" + f, BaseScene.Child(panel, f));
			Set(board, "m_PlayerScripts", Rows<TopPlayerInfo>(panel.transform.Find("TopPlayers").gameObject));
			Set(board, "m_FriendScripts", Rows<FriendInfo>(panel.transform.Find("Friends").gameObject));
			Set(board, "m_FacebookLabel", BaseScene.Child(panel.transform.Find("Facebook").gameObject, "Label").AddComponent<UILabel>());
			// Only the top players tab is active at the start; the friends tab shows after
			// FriendsButton.
			panel.transform.Find("Friends").gameObject.SetActive(false);
			foreach(string b in new[] { "TopPlayersButton", "FriendsButton", "NextPage", "PreviousPage", "Close", "Facebook" })
				(panel.transform.Find(b) ?? BaseScene.Child(panel, b).transform).gameObject.AddComponent<buttonHandler>().panelController = panel;
		});
		Host.Load("Leaderboard");
		Host.Run(0.04f);	// Start asks the server; the answer comes a frame later
	}

	/// <summary>
	/// Builds ten rows Row0 to Row9, each with rank, name, level and trophy labels. The
	/// TopPlayerInfo constraint lets FriendInfo rows be built the same way and read through
	/// TopPlayerInfo in Shown.
	/// </summary>
	static T[] Rows<T> (GameObject parent) where T : TopPlayerInfo
	{
		return Enumerable.Range(0, 10).Select(i => {
			T row = BaseScene.Child(parent, "Row" + i).AddComponent<T>();
			row.rankLabel = BaseScene.Child(row.gameObject, "Rank").AddComponent<UILabel>();
			row.nameLabel = BaseScene.Child(row.gameObject, "Name").AddComponent<UILabel>();
			row.levelLabel = BaseScene.Child(row.gameObject, "Level").AddComponent<UILabel>();
			row.trophyLabel = BaseScene.Child(row.gameObject, "Trophies").AddComponent<UILabel>();
			return row;
		}).ToArray();
	}

	static void Set (object o, string field, object value)
	{
		// Reflection on private instance fields. GetField returns null for a name that does not
		// exist, so a misspelt field fails here with a NullReferenceException.
		o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(o, value);
	}

	// NGUI sends OnClick to the button; its buttonHandler tells the panel.
	static void Click (string button)
	{
		panel.transform.Find(button).gameObject.SendMessage("OnClick");
		// The frame lets the panel update its rows and arrows before the test asserts.
		Host.Frame();
	}

	// The names on the shown rows of a tab.
	static string[] Shown (string tab)
	{
		// Rows the panel switched off are skipped, so a short last page gives fewer than ten
		// names.
		return panel.transform.Find(tab).GetComponentsInChildren<TopPlayerInfo>().Where(r => r.gameObject.activeSelf).Select(r => r.nameLabel.text).ToArray();
	}

	static bool Active (string name) { return panel.transform.Find(name).gameObject.activeSelf; }

	[Fact]
	public void TheBoardShowsTheTopPlayersAndAfterLoginTheFriends()
	{
		Open();
		Assert.Equal(Enumerable.Range(0, 10).Select(i => "P" + i), Shown("TopPlayers"));
		TopPlayerInfo first = panel.GetComponentsInChildren<TopPlayerInfo>()[0];
		// Rank "1", trophies 1000 (1000 - 0 * 10) and level "1" for the first row.
		Assert.Equal(new[] { "1", "1000", "1" }, new[] { first.rankLabel.text, first.trophyLabel.text, first.levelLabel.text });
		Assert.True(Active("NextArrow"));
		Assert.False(Active("PrevArrow") || Active("Facebook"));
		Click("FriendsButton");
		Assert.Empty(Shown("Friends"));
		Assert.True(Active("Facebook"));
		Click("Facebook");
		Assert.Equal(FacebookSessionLoginBehavior.ssoOnly, FacebookAndroid.loginBehavior);
		Assert.NotNull(FacebookAndroid.publishPermissionsAsked);
		// "nobody" matches no record and drops out. The remaining friends are listed by trophies:
		// P1 (990), P3 (970), P7 (930).
		FacebookAndroid.LogIn("id7", "id1", "nobody", "id3");
		Host.Frame();
		Assert.Equal(new[] { "P1", "P3", "P7" }, Shown("Friends"));
		Assert.Equal("Invite Friends", panel.transform.Find("Facebook/Label").GetComponent<UILabel>().text);
		Assert.False(Active("Facebook"));
		Click("Close");
		Assert.False(panel.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ThePagesTurnOnlyWhereThereIsAPage()
	{
		Open();
		Click("NextPage");
		// The second page holds ranks 11 to 20.
		Assert.Equal(Enumerable.Range(10, 10).Select(i => "P" + i), Shown("TopPlayers"));
		Assert.True(Active("NextArrow") && Active("PrevArrow"));
		Click("NextPage");
		// Of 23 players, 23 - 20 = 3 remain for the third page.
		Assert.Equal(new[] { "P20", "P21", "P22" }, Shown("TopPlayers"));
		// The first row's rank on page three is 2 * 10 + 1 = 21.
		Assert.Equal("21", panel.GetComponentsInChildren<TopPlayerInfo>()[0].rankLabel.text);
		Assert.False(Active("NextArrow"));
		// Next on the last page changes nothing.
		Click("NextPage");
		Assert.Equal(new[] { "P20", "P21", "P22" }, Shown("TopPlayers"));
		Assert.True(Active("PrevArrow"));
		Click("PreviousPage");
		Assert.Equal("P10", Shown("TopPlayers")[0]);
		Click("PreviousPage");
		// A second Previous on the first page is ignored.
		Click("PreviousPage");
		Assert.Equal("P0", Shown("TopPlayers")[0]);
		Assert.False(Active("PrevArrow"));
		Assert.True(Active("NextArrow"));
		Assert.Empty(Host.Errors);
	}
}
