using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What every test needs: a fresh engine (objects, time, input, PlayerPrefs in an empty folder), the game
/// started as the host starts it, and the server stand-in on a free loopback port.
/// </summary>
public static class TestGame
{
	/// <summary>
	/// Destroys every object and points PlayerPrefs and files at a new empty folder. The game statistics
	/// singleton starts with no session, as in a new process.
	/// </summary>
	public static void Reset()
	{
		EngineLoop.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(EngineLoop.PersistentDataPath);
		EngineLoop.Reset();
		MEStats<GameStats>.Instance.setGameStatsConf(new GameStats());
	}

	/// <summary>
	/// Starts Main1000e as the host does (its settings set while its object is inactive), then runs a few
	/// frames so that Start and the first server replies have run.
	/// </summary>
	public static Main1000e Start(GameServer a_server = null)
	{
		GameObject l_main = new GameObject("Main1000e");
		l_main.SetActive(false);
		Main1000e l_start = l_main.AddComponent<Main1000e>();
		l_start.m_serverUrl = a_server != null ? a_server.Url : "http://localhost:9/";
		l_main.SetActive(true);
		EngineLoop.Frames(5);
		return l_start;
	}

	/// <summary>
	/// The server stand-in, running in this process until disposed.
	/// </summary>
	public static GameServer StartServer()
	{
		GameServer l_server = new GameServer(GameServer.FreeLoopbackUrl(), null);
		l_server.Start();
		return l_server;
	}

	/// <summary>
	/// The first control of the last frame whose text contains a_text; the test fails when there is none.
	/// </summary>
	public static GUIControlRecord Control(string a_text)
	{
		GUIControlRecord l_control = EngineLoop.FindControl(a_text);
		Assert.True(l_control != null, "no control showing \"" + a_text + "\" in:\n" + EngineLoop.DumpControls());
		return l_control;
	}

	/// <summary>
	/// Clicks the centre of that control and runs the frames of the click.
	/// </summary>
	public static void Click(string a_text)
	{
		Vector2 l_at = Control(a_text).Rect.center;
		EngineLoop.Click(l_at.x, l_at.y);
		EngineLoop.Step();
	}

	/// <summary>
	/// The quiz object Main1000e sets up.
	/// </summary>
	public static MEQuizz Quizz()
	{
		return GameObject.Find("MEQuizz").GetComponent<MEQuizz>();
	}

	/// <summary>
	/// Answers the current question right or wrong and runs until the delayed answer is applied.
	/// </summary>
	public static void Answer(MEQuizz a_quizz, bool a_right)
	{
		MEQuestion l_question = a_quizz.CurrentQuizz.CurQuestion;
		a_quizz.ValidateAnswer((MEQuestion.ANSWER_ID)System.Array.IndexOf(l_question.rightAnswers, a_right));
		Assert.True(EngineLoop.RunUntil(() => a_quizz.CurrentQuizz.m_status != MEQuizzSequenceInstance.SequenceStatus.DELAYED_ANSWER, 100));
	}
}
