// Stand-in of the game's server, as a program: serves on the URL of the first argument until Ctrl+C.
using System;
using System.Threading;

static class Program
{
	/// <summary>Arguments: [url (default http://localhost:8080/)] [questions file].</summary>
	static void Main(string[] a_args)
	{
		GameServer l_server = new GameServer(a_args.Length > 0 ? a_args[0] : "http://localhost:8080/", a_args.Length > 1 ? a_args[1] : null);
		l_server.Start();
		Console.WriteLine("[GameServer] listening on " + l_server.Url + " with " + l_server.Questions.Count + " questions; Ctrl+C stops it");
		ManualResetEvent l_stop = new ManualResetEvent(false);
		Console.CancelKeyPress += (object a_sender, ConsoleCancelEventArgs a_event) => { a_event.Cancel = true; l_stop.Set(); };
		l_stop.WaitOne();
		l_server.Stop();
	}
}
