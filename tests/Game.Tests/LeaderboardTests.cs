using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The three leaderboards loaded from the server stand-in and drawn by OnGUIShowLeaderBoard, as a
/// page's scroll view draws them in its OnGUI.
/// </summary>
public class LeaderboardTests
{
	class BoardView : MonoBehaviour
	{
		public Leaderboard m_board;

		void OnGUI()
		{
			m_board.OnGUIShowLeaderBoard(new Rect(0, 0, 600, 400));
		}
	}

	static void Add(GameServer a_server, int a_id, string a_name, int a_region, int a_credits, string a_fbId = "")
	{
		string[] l_name = a_name.Split(' ');
		a_server.Players.Add(a_id, new GameServer.Player { Id = a_id, FirstName = l_name[0], LastName = l_name[1], Region = a_region, TotalCredits = a_credits, FbId = a_fbId });
	}

	/// <summary>
	/// Selects the board and returns the labels it draws once loaded, joined by '|'.
	/// </summary>
	static string Show(Leaderboard a_board, STATE_CURRENT_LEADERBOARD a_kind, string a_loadedWhen)
	{
		a_board.setLeaderBoard(a_kind);
		return Loaded(a_loadedWhen);
	}

	/// <summary>
	/// Runs until the board shows a_loadedWhen and returns the labels drawn, joined by '|'.
	/// </summary>
	static string Loaded(string a_loadedWhen)
	{
		EngineLoop.Frame();
		Assert.True(EngineLoop.RunUntil(() => EngineLoop.FindControl(a_loadedWhen) != null, 200), EngineLoop.DumpControls());
		return string.Join("|", EngineLoop.LastControls.Where(a_control => a_control.Kind == "Label").Select(a_control => a_control.Text));
	}

	[Fact]
	public void BoardsShowTheRightPlayers()
	{
		TestGame.Reset();
		using GameServer l_server = TestGame.StartServer();
		Add(l_server, 1, "Moi Joueur", (int)FranceRegion.REGION_BRETAGNE, 5, "f1");
		l_server.Players[1].TotalTime = 93725;
		Add(l_server, 2, "Anne Alsace", (int)FranceRegion.REGION_ALSACE, 300, "f2");
		Add(l_server, 3, "Rene Reunion", (int)FranceRegion.REGION_REUNION, 200, "f3");
		Add(l_server, 4, "Rhea Rhone", (int)FranceRegion.REGION_RHONE_ALPES, 100, "f4");
		Add(l_server, 5, "Ivan Idf", (int)FranceRegion.REGION_ILE_DE_FRANCE, 50);
		Add(l_server, 6, "Bea Bretagne", (int)FranceRegion.REGION_BRETAGNE, 400);
		for (int i = 7; i < 27; i++)
			Add(l_server, i, "Joueur N" + i, (int)FranceRegion.REGION_AUVERGNE, i);
		TestGame.Start(l_server);
		MEProfile.id = "1";
		Leaderboard l_board = GameObject.Find("Leaderboard").GetComponent<Leaderboard>();
		BoardView l_view = new GameObject("Classement").AddComponent<BoardView>();
		l_view.m_board = l_board;

		// Regions: three rows under each region's name, empty slots skipped, the overseas regions
		// under their shared name.
		string l_regions = Show(l_board, STATE_CURRENT_LEADERBOARD.LEADERBOARD_REGION, "Rhône-Alpes");
		Assert.StartsWith("Alsace|1-Anne Alsace|Aquitaine|Soyez le premier|Auvergne|1-Joueur N26|2-Joueur N25|3-Joueur N24|Bourgogne|", l_regions);
		Assert.Contains("|Bretagne|1-Bea Bretagne|2-Moi Joueur|Centre|", l_regions);
		Assert.Contains("|Île-de-France|1-Ivan Idf|Languedoc-Roussillon|", l_regions);
		Assert.EndsWith("|PACA|Soyez le premier|Collectivités d'outre-mer|1-Rene Reunion|Rhône-Alpes|1-Rhea Rhone", l_regions);
		Assert.Equal(27, l_regions.Split('|').Count(FranceRegionMap.m_instance.getListOfRegion().Contains));
		// Reopened, the board is loaded afresh.
		Add(l_server, 27, "Cora Corse", (int)FranceRegion.REGION_CORSE, 1);
		Assert.Contains("|Corse|1-Cora Corse|Franche-Comté|", Show(l_board, STATE_CURRENT_LEADERBOARD.LEADERBOARD_REGION, "Rhône-Alpes"));
		// Stepped back two regions from the last, the board reloads from there on, in place.
		Add(l_server, 28, "Paul Paca", (int)FranceRegion.REGION_PROVENCE_ALPES_COTE_D_AZUR, 1);
		l_board.changeRegion(-2);
		l_regions = Loaded("Rhône-Alpes");
		Assert.Contains("|Corse|1-Cora Corse|Franche-Comté|", l_regions);
		Assert.EndsWith("|PACA|1-Paul Paca|Collectivités d'outre-mer|1-Rene Reunion|Rhône-Alpes|1-Rhea Rhone", l_regions);

		// Friends: the player and the friends using the app, ranked; the player is not pinned twice.
		MEFacebook.Instance.Login(null, null);
		MEFacebook.Instance.friendListWithApp = new List<MEFacebookFriend> { new MEFacebookFriend("f2", "Anne"), new MEFacebookFriend("f4", "Rhea") };
		string l_friends = Show(l_board, STATE_CURRENT_LEADERBOARD.LEADERBOARD_FRIENDS, "Rhea Rhone");
		Assert.EndsWith("|1|Anne Alsace|300€|00h:00m:00s|2|Rhea Rhone|100€|00h:00m:00s|3|Moi Joueur|5€|26h:02m:05s", l_friends);

		// Global: the first twenty, then the player pinned below an ellipsis.
		string l_global = Show(l_board, STATE_CURRENT_LEADERBOARD.LEADERBOARD_GLOBAL, "Bea Bretagne");
		Assert.Contains("|1|Bea Bretagne|400€|00h:00m:00s|2|Anne Alsace|300€|", l_global);
		Assert.Contains("|20|Joueur N12|12€|", l_global);
		Assert.EndsWith("|...||Moi Joueur|5€|26h:02m:05s", l_global);

		// With no reply from the server, a board never loaded before draws no row, and no error.
		MEServerDialog.Instance.m_serverUrl = "http://localhost:9/";
		l_view.m_board = new GameObject("Hors ligne").AddComponent<Leaderboard>();
		string l_output = TestGame.StandardOutput(() => { l_view.m_board.setLeaderBoard(STATE_CURRENT_LEADERBOARD.LEADERBOARD_REGION); EngineLoop.RunFor(0.5f); });
		Assert.DoesNotContain("Error:", l_output);
		Assert.DoesNotContain(EngineLoop.LastControls, a_control => a_control.Kind == "Label");
	}
}
