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
	/// Clicks the centre of the first control of the last frame whose text contains a_text, and runs the
	/// frames of the click.
	/// </summary>
	public static void Click(string a_text)
	{
		GUIControlRecord l_control = EngineLoop.FindControl(a_text);
		Assert.True(l_control != null, "no control showing \"" + a_text + "\" in:\n" + EngineLoop.DumpControls());
		EngineLoop.Click(l_control.Rect.center.x, l_control.Rect.center.y);
		EngineLoop.Step();
	}
}
