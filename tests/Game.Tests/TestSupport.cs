using System;
using System.IO;
using System.Text;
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
	/// A player of the server stand-in, stored as the server keeps it (the password as the dialog's digest).
	/// </summary>
	public static GameServer.Player AddPlayer(GameServer a_server, string a_mail = "anne@exemple.fr", string a_password = "secret")
	{
		GameServer.Player l_player = new GameServer.Player { Id = 1, Email = a_mail, Money = 100,
			Password = Hex(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(a_password))) };
		a_server.Players.Add(l_player.Id, l_player);
		return l_player;
	}

	/// <summary>
	/// Logs in with the profile's mail and password, as the login page does, and waits for the answer;
	/// once logged in, also for the player's money, which the login reads from the server.
	/// </summary>
	public static void LogIn(string a_mail = "anne@exemple.fr", string a_password = "secret")
	{
		MEProfile.mail = a_mail;
		MEProfile.password = a_password;
		MEAbstractConnection.Login();
		Assert.True(EngineLoop.RunUntil(() => MEProfile.GlobalState != MEProfile.MEPROFILE_GLOBAL_STATUS_t.CONNECT, 100));
		Assert.True(MEProfile.GlobalState != MEProfile.MEPROFILE_GLOBAL_STATUS_t.LOGGEDIN || EngineLoop.RunUntil(() => MEProfile.Money == 100, 20));
	}

	/// <summary>
	/// A digest as the dialog sends it and the server keeps it: lower-case hex.
	/// </summary>
	public static string Hex(byte[] a_digest)
	{
		return Convert.ToHexStringLower(a_digest);
	}

	/// <summary>
	/// What a_calls write to standard output (Debug.Log and the SDK stand-ins' lines).
	/// </summary>
	public static string StandardOutput(Action a_calls)
	{
		TextWriter l_out = Console.Out;
		StringWriter l_capture = new StringWriter();
		Console.SetOut(l_capture);
		try
		{
			a_calls();
		}
		finally
		{
			Console.SetOut(l_out);
		}
		return l_capture.ToString();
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
	/// The centre of a control's rect, where a click lands.
	/// </summary>
	public static Vector2 Center(Rect a_rect)
	{
		return new Vector2(a_rect.x + a_rect.width / 2f, a_rect.y + a_rect.height / 2f);
	}

	/// <summary>
	/// Clicks the centre of that control and runs the frames of the click.
	/// </summary>
	public static void Click(string a_text)
	{
		Vector2 l_at = Center(Control(a_text).Rect);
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
