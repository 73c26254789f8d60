// The host's part (the engine's player, not rebuilt): creates the object that holds the game's start class,
// runs its frames in the engine stand-in's loop and turns standard input into device input.
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
	static float Number(string a_text)
	{
		return float.Parse(a_text, CultureInfo.InvariantCulture);
	}

	static void Main(string[] a_args)
	{
		GameObject l_main = new GameObject("Main1000e");
		l_main.SetActive(false);
		Main1000e l_start = l_main.AddComponent<Main1000e>();
		if (a_args.Length > 0)
		{
			l_start.m_serverUrl = a_args[0];
		}
		l_main.SetActive(true);
		EngineLoop.Frames(10);

		string l_line;
		while ((l_line = Console.ReadLine()) != null)
		{
			string[] l_words = l_line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (l_words.Length == 0)
			{
				continue;
			}
			switch (l_words[0])
			{
				case "click":
					EngineLoop.Click(Number(l_words[1]), Number(l_words[2]));
					break;
				case "key":
					EngineLoop.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), l_words[1], true));
					break;
				case "wait":
					EngineLoop.RunFor(Number(l_words[1]));
					break;
				case "screen":
					Console.Write(EngineLoop.DumpControls());
					continue;
				default:
					EngineLoop.Type(l_line);
					EngineLoop.PressKey(KeyCode.Return);
					break;
			}
			EngineLoop.Step();
		}
		EngineLoop.Quit();
	}
}
