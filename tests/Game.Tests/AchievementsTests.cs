/*
 * Drives the achievement manager through logged quiz events, save and reload, and the drawn list,
 * checking values, completion, popup text and the records a local GameServer keeps per player.
 * Tests step EngineLoop frames or RunUntil so that server syncs can complete, and they stop the
 * server in finally.
 */
using System;
using UnityEngine;
using Xunit;

public class AchievementsTests
{
	/// <summary>
	/// Draws what a page's ONGUI modifier would draw.
	/// </summary>
	internal class GuiProbe : MonoBehaviour
	{
		public Action m_draw;

		void OnGUI()
		{
			m_draw();
		}

		/// <summary>
		/// The action runs from the probe's OnGUI, so the Frame call here is what makes it run
		/// inside a GUI pass.
		/// </summary>
		public static GuiProbe Draw(Action a_draw)
		{
			GuiProbe l_probe = new GameObject("GuiProbe").AddComponent<GuiProbe>();
			l_probe.m_draw = a_draw;
			EngineLoop.Frame();
			return l_probe;
		}
	}

	/// <summary>
	/// List.Find gives null when no achievement has that id.
	/// </summary>
	static MEAchievement Find(int a_id)
	{
		return MEAchievementsManager.Instance.m_achievements.Find(a_achievement => a_achievement.id == a_id);
	}

	/// <summary>
	/// The lock matches the one the tests take when they write records; the result is null when the
	/// player has no record for that id.
	/// </summary>
	static string ServerRecord(GameServer a_server, GameServer.Player a_player, int a_id)
	{
		lock (a_server)
		{
			string l_record;
			return a_player.Achievements.TryGetValue(a_id, out l_record) ? l_record : null;
		}
	}

	[Fact]
	public void LogsAdvanceFilterCancelAndUnlockWithNotificationsAndSync()
	{
		TestGame.Reset();
		GameServer l_server = TestGame.StartServer();
		try
		{
			GameServer.Player l_player = TestGame.AddPlayer(l_server);
			TestGame.Start(l_server);
			TestGame.LogIn();
			MEAchievement l_breton = Find(1), l_streak = Find(2);

			// Logged as MEQuizz logs them: answers with the round's category, wins with the quiz's region.
			MELogs.Log("QUIZZ_WIN", (int)FranceRegion.REGION_CORSE);
			MELogs.Log("QUIZZ_ANSWER_CORRECT", 0);
			Assert.Equal(0, l_breton.value);
			Assert.Equal(1, l_streak.value);
			MELogs.Log("QUIZZ_ANSWER_BAD", 0);
			Assert.Equal(0, l_streak.value);

			// Four rounds give 4 of 5 Brittany wins, so the popup shows "4 / 5" and the server
			// holds "1,False,4,..." while the streak of 4 leaves no server record.
			for (int l_i = 1; l_i <= 4; l_i++)
			{
				MELogs.Log("QUIZZ_ANSWER_CORRECT", 0);
				MELogs.Log("QUIZZ_WIN", (int)FranceRegion.REGION_BRETAGNE);
				EngineLoop.Frame();
			}
			Assert.False(l_breton.completed);
			Assert.Equal(l_breton.description + Environment.NewLine + "4 / 5", MEMenu.GetPopup(l_breton.name).text.text);
			Assert.StartsWith("1,False,4,", ServerRecord(l_server, l_player, 1));
			Assert.Equal(4, l_streak.value);
			Assert.Null(ServerRecord(l_server, l_player, 2));

			// The fifth win completes it, the counter leaves the popup, and the sync is awaited
			// until the server record reads completed with 5.
			MELogs.Log("QUIZZ_WIN", (int)FranceRegion.REGION_BRETAGNE);
			Assert.True(l_breton.completed);
			Assert.Equal(l_breton.description, MEMenu.GetPopup(l_breton.name).text.text);
			Assert.True(EngineLoop.RunUntil(() => l_breton.serverSync && ServerRecord(l_server, l_player, 1).StartsWith("1,True,5,")));

			// A win after completion keeps the value at 5.
			MELogs.Log("QUIZZ_WIN", (int)FranceRegion.REGION_BRETAGNE);
			Assert.Equal(5, l_breton.value);
		}
		finally
		{
			l_server.Stop();
		}
	}

	[Fact]
	public void SaveThenReloadFromProfileThenFromServer()
	{
		TestGame.Reset();
		GameServer l_server = TestGame.StartServer();
		try
		{
			GameServer.Player l_player = TestGame.AddPlayer(l_server);
			TestGame.Start(l_server);
			TestGame.LogIn();
			Find(1).value = 3;
			Find(2).value = 2;
			Find(4).completed = true;
			GuiProbe.Draw(() => MEAchievementsManager.Instance.OnGUIAchievementList(new Rect(0, 0, 600, 2000), true));
			MEAchievementsManager.Instance.Save();
			Assert.Equal(2, Find(2).value);

			// After the restart the values start at 0 until Reload; with no network the profile
			// copy is used, giving LOCALONLY with 3, 0 and completed for ids 1, 2 and 4.
			EngineLoop.Reset();
			TestGame.Start(l_server);
			TestGame.LogIn();
			Assert.Equal(0, Find(1).value);
			Find(2).value = 4;
			EngineLoop.InternetReachability = NetworkReachability.NotReachable;
			MEAchievementsManager.Instance.Reload();
			Assert.Equal(MEAchievementsManager.MEAchievementsManagerState.LOCALONLY, MEAchievementsManager.state);
			Assert.Equal(3, Find(1).value);
			Assert.Equal(0, Find(2).value);
			Assert.True(Find(4).completed);

			lock (l_server)
			{
				// A server record reads id, completed flag, value, then the unlock date.
				l_player.Achievements[3] = "3,True,10,2024-05-01T10:00:00";
			}
			EngineLoop.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			MEAchievementsManager.Instance.Reload();
			Assert.True(EngineLoop.RunUntil(() => MEAchievementsManager.state == MEAchievementsManager.MEAchievementsManagerState.READY));
			Assert.True(Find(3).completed);
			Assert.Equal(10, Find(3).value);
			Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), Find(3).unlockDate);
			Assert.Equal(3, Find(1).value);

			// A reply with a trailing separator.
			MEAchievementsManager.Instance.ReceiveAchievementsFromServer(new MEHttpConnection(l_server.Url) { m_result = "2,True,6,2024-05-02T10:00:00;" });
			Assert.Equal(6, Find(2).value);
		}
		finally
		{
			l_server.Stop();
		}
	}

	[Fact]
	public void AchievementListDrawnAndShared()
	{
		TestGame.Reset();
		GameServer l_server = TestGame.StartServer();
		TestGame.Start(l_server);
		MEAchievementsManager l_manager = MEAchievementsManager.Instance;
		// No player was added or logged in, so this unlock is a guest's, and the server refuses
		// its sync.
		MEAchievementsManager.UnlockAchievement("Sans faute");
		// A guest's sync is refused by the server.
		EngineLoop.Frames(2);
		l_server.Stop();
		Assert.False(Find(4).serverSync);
		Find(3).value = 4;

		string l_list = MEAchievementsManager.GetAchievementListAsString();
		Assert.Contains("Habitué Gagner 10 quiz" + Environment.NewLine, l_list);
		Assert.Contains("Sans faute 0 / 1   " + Environment.NewLine + "Gagner un quiz sans erreur", l_list);
		Assert.StartsWith("Sans faute   Gagner un quiz sans erreur" + Environment.NewLine + "Premier quiz ", MEAchievementsManager.GetAchievementListAsString(true));

		Rect l_drawn = new Rect();
		GuiProbe.Draw(() => l_drawn = l_manager.OnGUIAchievementList(new Rect(0, 0, 600, 2000), true));
		// Each of the six rows is the first default picture's height scaled by GlobalRatio, times
		// 1.5, plus 10; rows are ordered with the unlocked achievement first.
		float l_row = l_manager.m_defaultPictures[0].height * MEMenu.GlobalRatio * 1.5f + 10f;
		Assert.Equal(6 * l_row, l_drawn.height, 3);
		Assert.Equal("Sans faute", l_manager.m_achievements[0].name);
		Assert.True(EngineLoop.FindControl("Sans faute").Rect.y < EngineLoop.FindControl("Premier quiz").Rect.y);
		Assert.True(EngineLoop.FindControl("Premier quiz").Rect.y < EngineLoop.FindControl("Habitué").Rect.y);
		Assert.Contains("4 / 10", EngineLoop.DumpControls());
	}
}
