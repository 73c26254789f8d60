/*
 * These tests drive the game through TestGame and EngineLoop: each resets the shared static state,
 * starts the game (as a guest or against a local GameServer), steps simulated frames or time, and
 * asserts on MEProfile, the quiz and the controls shown. StartGuestQuizz prepares a guest quiz in
 * Bretagne with exactly enough money to start. PlaySequence plays one sequence and then closes its
 * transition, so repeated calls walk the chain of sequences. Tests that start a server stop it,
 * and remove any listener they added, in a finally block, because the event and the profile are
 * static and outlive the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as the host runs it, the connection, and the quiz from the start.
/// </summary>
public class StartQuizzTests
{
	/// <summary>
	/// Plays the current sequence with a_right right answers first, then, as the transition page would,
	/// moves on once it is closed.
	/// </summary>
	static void PlaySequence(MEQuizz a_quizz, int a_right)
	{
		// The condition is checked before every answer, and l_i counts the answers given, so the
		// first a_right are right and the rest wrong. For example, a_right = 2 on a three-question
		// sequence answers right, right, wrong.
		for (int l_i = 0; !a_quizz.CurrentQuizz.IsComplete; l_i++)
		{
			TestGame.Answer(a_quizz, l_i < a_right);
		}
		// Once the whole quiz is complete there is no transition to close. Otherwise the 0.5 s
		// timeout is started and 0.6 s is run, so it has passed when the next call reads
		// CurrentQuizz.
		if (!a_quizz.IsComplete)
		{
			a_quizz.TransitionTimeout(0.5f);
			EngineLoop.RunFor(0.6f);
		}
	}

	/// <summary>
	/// A fresh guest start; its quiz set in Bretagne, with the start cost in hand.
	/// </summary>
	static MEQuizz StartGuestQuizz()
	{
		TestGame.Reset();
		TestGame.Start();
		MEQuizz l_quizz = TestGame.Quizz();
		l_quizz.SetRegion(FranceRegion.REGION_BRETAGNE);
		// 10 is the amount the start needs: the start-cost test refuses 9 and accepts 10.
		MEProfile.Money = 10;
		return l_quizz;
	}

	[Fact]
	public void StartCreatesTheProfileInFrenchThenReloadsTheSavedProfileOnTheNextStart()
	{
		TestGame.Reset();
		// The system language is set to English, yet the text read below is in French, so the
		// start does not follow the system language.
		EngineLoop.SystemLanguage = SystemLanguage.English;
		TestGame.Start();
		Assert.Equal(MEProfile.MEPROFILE_STATUS_t.CREATING, MEProfile.Status);
		Assert.Equal("Valider", METext.GetText("_Valid"));
		Assert.True(Main1000e.m_guestMode);
		Assert.NotNull(GameObject.Find("MEQuizz").GetComponent<MEQuizz>().m_textAsset);

		// An old last-connection date is stored before the restart, so the check below proves that
		// loading replaces it with today's date.
		PlayerPrefs.SetString("PROFILE_LASTCONNECT", "01/01/2000");
		EngineLoop.Reset();
		TestGame.Start();
		Assert.Equal(MEProfile.MEPROFILE_STATUS_t.LOADED, MEProfile.Status);
		Assert.Equal(DateTime.Today.ToShortDateString(), MEProfile.LastConnexion);

		// Reloading or creating over the loaded profile.
		MEProfile.Reload();
		Assert.Equal(MEProfile.MEPROFILE_STATUS_t.LOADED, MEProfile.Status);
		MEProfile.Money = 5;
		// Create replaces the loaded profile: the status goes back to CREATING and the 5 set above
		// drops to 0.
		MEProfile.Create();
		Assert.Equal(MEProfile.MEPROFILE_STATUS_t.CREATING, MEProfile.Status);
		Assert.Equal(0, MEProfile.Money);
	}

	[Fact]
	public void LoginLogsInWithTheProfileAndLogoutErasesIt()
	{
		TestGame.Reset();
		GameServer l_server = TestGame.StartServer();
		// The listener is declared outside try so the finally block can unsubscribe it; if setup
		// fails first, it is still null, and removing a null delegate does nothing.
		Action l_listener = null;
		try
		{
			TestGame.AddPlayer(l_server);
			TestGame.Start(l_server);
			int l_connections = 0;
			l_listener = () => l_connections++;
			MEAbstractConnection.m_onConnection += l_listener;

			// With a wrong password nothing changes: no connection event fires and guest mode
			// stays on. The error control only appears two frames later.
			TestGame.LogIn("anne@exemple.fr", "faux");
			Assert.Equal(MEProfile.MEPROFILE_GLOBAL_STATUS_t.DISCONNECTED, MEProfile.GlobalState);
			Assert.Equal(0, l_connections);
			Assert.True(Main1000e.m_guestMode);
			EngineLoop.Frames(2);
			Assert.NotNull(EngineLoop.FindControl("Connexion impossible."));

			TestGame.LogIn();
			Assert.Equal(MEProfile.MEPROFILE_GLOBAL_STATUS_t.LOGGEDIN, MEProfile.GlobalState);
			Assert.Equal("1", MEProfile.id);
			Assert.False(Main1000e.m_guestMode);
			Assert.Equal(1, l_connections);
			// Money and the avatar arrive after the login, so they are polled for a bounded number
			// of steps, and RunUntil must report success.
			Assert.True(EngineLoop.RunUntil(() => MEProfile.Money == 100, 20));
			Assert.True(EngineLoop.RunUntil(() => MEAvatarCreation.m_instance.m_AvatarCreationState == MEAvatarCState.MEAVATC_LOADED, 50));

			// The next start logs in again with the saved profile.
			EngineLoop.Reset();
			// The state is forced back so the poll below can only succeed if this restart logs in
			// again.
			MEProfile.GlobalState = MEProfile.MEPROFILE_GLOBAL_STATUS_t.DISCONNECTED;
			TestGame.Start(l_server);
			Assert.True(EngineLoop.RunUntil(() => MEProfile.GlobalState == MEProfile.MEPROFILE_GLOBAL_STATUS_t.LOGGEDIN, 20));

			// Logout(false) leaves the mail in place, while Logout(true) below clears it in both
			// the profile and PlayerPrefs.
			MEAbstractConnection.Logout(false);
			Assert.Equal(MEProfile.MEPROFILE_GLOBAL_STATUS_t.DISCONNECTED, MEProfile.GlobalState);
			Assert.True(Main1000e.m_guestMode);
			Assert.Equal("anne@exemple.fr", MEProfile.mail);

			// Logged out, the next start is a guest's.
			EngineLoop.Reset();
			TestGame.Start(l_server);
			EngineLoop.Frames(10);
			Assert.True(Main1000e.m_guestMode);
			Assert.Equal(MEProfile.MEPROFILE_GLOBAL_STATUS_t.DISCONNECTED, MEProfile.GlobalState);
			MEAbstractConnection.Logout(true);
			Assert.Equal(string.Empty, MEProfile.mail);
			Assert.Equal(string.Empty, PlayerPrefs.GetString("PROFILE_MAIL"));
		}
		finally
		{
			MEAbstractConnection.m_onConnection -= l_listener;
			l_server.Stop();
		}
	}

	[Fact]
	public void StartQuizzNeedsTheStartCostThenAsksTheShippedQuestions()
	{
		TestGame.Reset();
		TestGame.Start();
		MEQuizz l_quizz = TestGame.Quizz();
		MEProfile.Money = 9;
		l_quizz.StartQuizz();
		EngineLoop.Frames(2);
		Assert.Null(l_quizz.CurrentQuizz);
		Assert.Equal(MEQuizz.QUIZZ_STATE.EMPTY, l_quizz.m_state);
		Assert.NotNull(EngineLoop.FindControl("Pas assez de crédits disponibles !"));
		// Going to the quiz page is refused while no quiz is ready and accepted once StartQuizz
		// has prepared one.
		MEPage l_quizzPage = new GameObject("Quizz").AddComponent<MEPage>();
		MEMenu.GotoPage(l_quizzPage);
		Assert.Null(MEMenu.pageActive);

		MEProfile.Money = 10;
		l_quizz.StartQuizz();
		Assert.Equal(MEQuizz.QUIZZ_STATE.READY_FOR_START, l_quizz.m_state);
		Assert.Equal(MEQuizzSequenceInstance.SequenceStatus.WAITING, l_quizz.CurrentQuizz.m_status);
		MEMenu.GotoPage(l_quizzPage);
		Assert.Equal(l_quizzPage, MEMenu.pageActive);
		Assert.Equal("1/3 : Questions blanches", l_quizz.CurrentQuizz.sequence.title);
		// The titles are checked against the raw text of the questions.xml copied beside the test
		// binaries.
		string l_shipped = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Questions", "questions.xml"));
		Assert.Equal(3, l_quizz.CurrentQuizz.questions.Count);
		Assert.All(l_quizz.CurrentQuizz.questions, a_question => Assert.Contains("title=\"" + a_question.title + "\"", l_shipped));
	}

	[Fact]
	public void AnswersPlayTheirSoundAndAreRevealedAfterTheDelay()
	{
		MEQuizz l_quizz = StartGuestQuizz();
		l_quizz.StartQuizz();
		MEQuestion l_first = l_quizz.CurrentQuizz.CurQuestion;

		// Array.IndexOf on rightAnswers gives the index of the first right answer, which is cast
		// to ANSWER_ID; the wrong answer below is found the same way with false.
		l_quizz.ValidateAnswer((MEQuestion.ANSWER_ID)Array.IndexOf(l_first.rightAnswers, true));
		Assert.Equal("right", MESound.Source.clip.name);
		Assert.Equal(MEQuizzSequenceInstance.SequenceStatus.DELAYED_ANSWER, l_quizz.CurrentQuizz.m_status);
		// The reveal of a right answer falls between 0.9 s and 1.1 s. A score of 1 then reads as
		// "10" points.
		EngineLoop.RunFor(0.9f);
		Assert.Equal(0, l_quizz.CurrentQuizz.step);
		EngineLoop.RunFor(0.2f);
		Assert.Equal(1, l_quizz.CurrentQuizz.step);
		Assert.Equal(1, l_quizz.CurrentQuizz.score);
		Assert.Equal("10", l_quizz.GetScorePoint());

		// A wrong answer waits the whole delay; played over another sound, its sound is queued.
		MESound.Play(l_quizz.m_timerTick);
		// The tick is still playing, so "wrong" waits behind it and starts within 0.6 s. The wrong
		// answer is revealed between 1.9 s and 2.1 s after it is given.
		l_quizz.ValidateAnswer((MEQuestion.ANSWER_ID)Array.IndexOf(l_quizz.CurrentQuizz.CurQuestion.rightAnswers, false));
		Assert.Equal("tick", MESound.Source.clip.name);
		EngineLoop.RunFor(0.6f);
		Assert.Equal("wrong", MESound.Source.clip.name);
		EngineLoop.RunFor(1.3f);
		Assert.Equal(1, l_quizz.CurrentQuizz.step);
		EngineLoop.RunFor(0.2f);
		Assert.Equal(2, l_quizz.CurrentQuizz.step);
		Assert.Equal(1, l_quizz.CurrentQuizz.score);
		Assert.False(l_quizz.CurrentQuizz.LastAnswerWasRight());
	}

	[Fact]
	public void CountdownRunningOutAnswersTimeOver()
	{
		MEQuizz l_quizz = StartGuestQuizz();
		l_quizz.StartQuizz();
		float l_start = Time.time;

		// The step limit is only an upper bound. The checks show at least 30 s passed, the answer
		// was recorded as TIMEOVER and TIME_OUT, and countDownValue equals 30 to one decimal
		// place.
		Assert.True(EngineLoop.RunUntil(() => l_quizz.CurrentQuizz.step == 1, 32 * 40));
		Assert.True(Time.time - l_start >= 30f);
		Assert.Equal("finaltick", MESound.Source.clip.name);
		Assert.Equal(MEQuestion.ANSWER_ID.TIMEOVER, l_quizz.CurrentQuizz.playerAnswers[0]);
		Assert.Equal(AnswerType.TIME_OUT, l_quizz.CurrentQuizz.playerResults[0]);
		Assert.Equal(30f, l_quizz.CurrentQuizz.countDownValue, 1);
	}

	[Fact]
	public void GuestGamesRunTheChainAndPayTheOverwrittenScore()
	{
		// Three games are played in a row. The first has 3, 2 and 1 right answers and then loses
		// Banco. The second reaches Super Banco and wins it. The third loses its first round with
		// one right answer, and money rises by 10.
		MEQuizz l_quizz = StartGuestQuizz();

		// Lost at Banco: its score on a loss replaces the 110 points won before.
		l_quizz.StartQuizz();
		PlaySequence(l_quizz, 3);
		PlaySequence(l_quizz, 2);
		PlaySequence(l_quizz, 1);
		Assert.Equal("Banco", l_quizz.CurrentQuizz.sequence.title);
		PlaySequence(l_quizz, 0);
		Assert.True(l_quizz.IsComplete);
		Assert.Equal(110, MEProfile.Money);
		// Four instances are kept: the three rounds and Banco.
		Assert.Equal(4, l_quizz.m_sequencesInstances.Count);

		// Won to the end: Super Banco's prize is paid.
		l_quizz.StartQuizz();
		PlaySequence(l_quizz, 2);
		PlaySequence(l_quizz, 1);
		PlaySequence(l_quizz, 1);
		PlaySequence(l_quizz, 1);
		Assert.Equal("Super Banco", l_quizz.CurrentQuizz.sequence.title);
		PlaySequence(l_quizz, 1);
		Assert.True(l_quizz.IsComplete);
		Assert.Equal(1110, MEProfile.Money);
		Assert.Equal(1110, int.Parse(PlayerPrefs.GetString("PROFILE_MONEY")));
		Assert.Equal(1, MEAchievementsManager.Instance.m_achievements.Find(a_achievement => a_achievement.name == "Breton").value);

		// A sequence lost before Banco ends the game with the points won so far.
		l_quizz.StartQuizz();
		PlaySequence(l_quizz, 1);
		Assert.True(l_quizz.IsComplete);
		Assert.Equal(1120, MEProfile.Money);

		// A round with too few questions of its level is refused: the game stops there, or does not start.
		l_quizz.m_questions.RemoveAll(a_question => a_question.difficulty == MEQuestion.DIFFICULTY_t.MEDIUM);
		l_quizz.StartQuizz();
		PlaySequence(l_quizz, 3);
		Assert.Equal(MEQuizz.QUIZZ_STATE.EMPTY, l_quizz.m_state);
		l_quizz.m_questions.Clear();
		l_quizz.StartQuizz();
		Assert.Equal(MEQuizz.QUIZZ_STATE.EMPTY, l_quizz.m_state);
	}

	[Fact]
	public void LoggedInGameSendsItsStatsAndCallsTheEndCallback()
	{
		TestGame.Reset();
		GameServer l_server = TestGame.StartServer();
		try
		{
			GameServer.Player l_player = TestGame.AddPlayer(l_server);
			TestGame.Start(l_server);
			MEQuizz l_quizz = TestGame.Quizz();
			// A guest game first, in another region: its stats session ends with it.
			MEProfile.Money = 10;
			l_quizz.SetRegion(FranceRegion.REGION_BRETAGNE);
			l_quizz.StartQuizz();
			PlaySequence(l_quizz, 0);
			TestGame.LogIn();
			l_quizz.SetRegion(FranceRegion.REGION_ILE_DE_FRANCE);
			int l_ends = 0;
			// The callback counts the games that complete; exactly one completes after it is set.
			l_quizz.SetEndQuizzCB(() => l_ends++);

			l_quizz.StartQuizz();
			PlaySequence(l_quizz, 1);
			Assert.True(l_quizz.IsComplete);
			Assert.Equal(1, l_ends);
			// stats_game credits the score (one right answer: 10), then the balance is read back.
			Assert.True(EngineLoop.RunUntil(() => MEProfile.Money == 110, 20));
			// The server player's counters show one game, with 10 credited, a max score of 10 and
			// a balance of 110.
			Assert.Equal((1, 10, 10, 110), (l_player.Games, l_player.TotalCredits, l_player.MaxScore, l_player.Money));
			Assert.InRange(l_player.TotalTime, 5, 9);
			Dictionary<string, string> l_stats = MEStats<GameStats>.Instance.getGameStatsConf().getParamsToSend();
			Assert.Equal(("11", "3"), (l_stats["region_id"], l_stats["nb_questions"]));
			// One right answer followed by two wrong ones gives 1, 0, 0 for the three questions.
			Assert.Equal(new[] { "1", "0", "0" }, new[] { l_stats["stat_question_isgood_0"], l_stats["stat_question_isgood_1"], l_stats["stat_question_isgood_2"] });
		}
		finally
		{
			// The server is stopped even when an assertion fails, so the next test can start its
			// own.
			l_server.Stop();
		}
	}
}
