/*
 * Runs the game's server requests over HTTP against a local game server and checks both the
 * handler results and the records the server keeps. Ask is the common path: it passes a success
 * and an error handler into a request and steps the engine loop until one of them answers or
 * RunUntil's limit of 100 is reached. Some cases start the game and log a player in first; others
 * point MEServerDialog.Instance.m_serverUrl straight at the server. Pointing it at a free loopback
 * address gives a request with no server behind it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// The server jobs of the scripts (HttpRequests, MEMoney, MEQuizz downloads, MEStats) through
/// MEServerDialog against the server stand-in.
/// </summary>
public class ServerTests
{
	/// <summary>
	/// Runs a request of HttpRequests' shape and returns what reached its handler ("error:" + text
	/// for the error handler), or null when nothing came.
	/// </summary>
	static string Ask(Action<Action<string>, Action<string>> a_request)
	{
		string l_answer = null;
		a_request(a_result => l_answer = a_result, a_error => l_answer = "error:" + a_error);
		// Returns null when neither handler is called within the limit, as the three-answer
		// AddQuestion case checks.
		EngineLoop.RunUntil(() => l_answer != null, 100);
		return l_answer;
	}

	[Fact]
	public void SubscribeThenLogin()
	{
		TestGame.Reset();
		using GameServer l_server = TestGame.StartServer();
		MEServerDialog.Instance.m_serverUrl = l_server.Url;

		// The success handler gets the new player's id as text, which is parsed to find the
		// server's record.
		string l_id = Ask((ok, ko) => HttpRequests.Suscribe("Martin", "Paul", 4, "paul@example.fr", "motdepasse", ok, ko));
		GameServer.Player l_player = l_server.Players[int.Parse(l_id)];
		Assert.Equal("Martin", l_player.LastName);
		Assert.Equal(4, l_player.Region);
		// The password is a secret item: only its SHA-256 digest leaves the game.
		Assert.Equal(TestGame.Hex(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes("motdepasse"))), l_player.Password);

		Assert.Equal(l_id, Ask((ok, ko) => HttpRequests.Login("paul@example.fr", "motdepasse", ok, ko)));
		// A wrong password arrives through the success handler as wrong_login, not through the
		// error handler.
		Assert.Equal("wrong_login", Ask((ok, ko) => HttpRequests.Login("paul@example.fr", "autre", ok, ko)));

		// A required item left empty is refused at once, before anything is sent.
		string l_refused = null;
		// The empty email reaches the error handler synchronously, with no loop step in between.
		HttpRequests.Suscribe("Martin", "Luc", 4, "", "pwd", a_result => l_refused = a_result, a_error => l_refused = "error:" + a_error);
		Assert.Equal("error:Erreur de connexion", l_refused);
		MEHttpConnection l_connection = null;
		// Called directly with the same empty item, the connection it hands back is already in
		// ERROR and its message names the item. Three frames later the server still holds only the
		// first player.
		MEServerDialog.Instance.computeCommand("add_user", a_request => l_connection = a_request,
			new Dictionary<string, string> { { "email", "" } }, new Dictionary<string, bool> { { "email", false } });
		Assert.Equal(MEHTTP_STATE_t.ERROR, l_connection.connexionState);
		Assert.Contains("email", l_connection.connexionError);
		EngineLoop.Frames(3);
		Assert.Single(l_server.Players);

		// No server listening: the error handler is called.
		MEServerDialog.Instance.m_serverUrl = GameServer.FreeLoopbackUrl();
		// With nothing listening, the request ends in the error handler with the same message.
		Assert.Equal("error:Erreur de connexion", Ask((ok, ko) => HttpRequests.Suscribe("Martin", "Luc", 4, "luc@example.fr", "pwd", ok, ko)));
	}

	[Fact]
	public void FacebookLogin()
	{
		TestGame.Reset();
		using GameServer l_server = TestGame.StartServer();
		TestGame.Start(l_server);

		Main1000e.LoginFB();
		// LoginFB creates a server player tied to the Facebook user's id; the profile then takes
		// the server's id and, soon after, the new player's starting money.
		Assert.True(EngineLoop.RunUntil(() => MEProfile.GlobalState == MEProfile.MEPROFILE_GLOBAL_STATUS_t.LOGGEDIN, 100));
		GameServer.Player l_player = l_server.Players.Values.Single();
		Assert.Equal(MEFacebook.Instance.myUser.id, l_player.FbId);
		Assert.Equal(l_player.Id.ToString(), MEProfile.id);
		Assert.Equal(l_player.FbId, MEProfile.FacebookID);
		Assert.True(EngineLoop.RunUntil(() => MEProfile.Money == l_server.NewPlayerMoney, 20));

		Assert.Equal("ok", Ask((ok, ko) => HttpRequests.FBUpdateInfos(l_player.FbId, "infos", ok, ko)));
		Assert.Equal("infos", l_player.FbInfos);
	}

	[Fact]
	public void RecoverThenResetPassword()
	{
		TestGame.Reset();
		using GameServer l_server = TestGame.StartServer();
		MEServerDialog.Instance.m_serverUrl = l_server.Url;
		Ask((ok, ko) => HttpRequests.Suscribe("Martin", "Paul", 4, "paul@example.fr", "ancien", ok, ko));

		Assert.Equal("ok", Ask((ok, ko) => HttpRequests.RecoverPassword("paul@example.fr", ok, ko)));
		// The server keeps the last code it issued, and the reset below must present it.
		string l_code = l_server.LastRecoveryCode;

		// The dialog's hash method chooses the digest of the secrets.
		MEServerDialog.Instance.m_hashMethod = HASH_METHOD_t.MD5;
		Assert.Equal("ok", Ask((ok, ko) => HttpRequests.ResetPassword("paul@example.fr", "nouveau", l_code, ok, ko)));
		// Players[1] is the player subscribed above; the new password is stored as its MD5 digest.
		Assert.Equal(TestGame.Hex(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes("nouveau"))), l_server.Players[1].Password);
	}

	[Fact]
	public void ProfileRequests()
	{
		TestGame.Reset();
		using GameServer l_server = TestGame.StartServer();
		MEServerDialog.Instance.m_serverUrl = l_server.Url;
		// The answer is the new id, stored as the profile's id so that the later requests act for
		// this player.
		MEProfile.id = Ask((ok, ko) => HttpRequests.Suscribe("Martin", "Paul", 4, "paul@example.fr", "pwd", ok, ko));
		GameServer.Player l_player = l_server.Players[1];

		// reset infos: both passwords go hashed.
		Assert.Equal("ok", Ask((ok, ko) => HttpRequests.ResetInfos("Petit", "Jean", "neuf", "pwd", ok, ko)));
		Assert.Equal("Petit Jean", l_player.LastName + " " + l_player.FirstName);
		Assert.Equal(TestGame.Hex(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes("neuf"))), l_player.Password);

		// set info: the fields reach the player's record.
		Assert.Equal("ok", Ask((ok, ko) => HttpRequests.SetInfo(new Dictionary<string, string> { { "region", "11" }, { "pseudo", "pp" } }, ok, ko)));
		Assert.Equal(11, l_player.Region);
		Assert.Equal("pp", l_player.Infos["pseudo"]);

		// propose question: four answers, the profile's region; any other count sends nothing.
		MEProfile.Region = "11";
		List<string> l_answers = new List<string> { "Rennes", "Brest", "Nantes", "Vannes" };
		Assert.Equal("ok", Ask((ok, ko) => HttpRequests.AddQuestion("Préfecture de Bretagne ?", l_answers, "2", ok, ko)));
		Dictionary<string, string> l_proposed = l_server.ProposedQuestions.Single();
		// reponse4 is the fourth answer; region_id comes from MEProfile.Region and author is the
		// profile id set above.
		Assert.Equal(("Préfecture de Bretagne ?", "Vannes", "11", "2", "1"), (l_proposed["question"], l_proposed["reponse4"], l_proposed["region_id"], l_proposed["cat_id"], l_proposed["author"]));
		// With three answers neither handler fires, so Ask returns null and the server's list
		// still holds one question.
		Assert.Null(Ask((ok, ko) => HttpRequests.AddQuestion("Trois ?", l_answers.Take(3).ToList(), "2", ok, ko)));
		Assert.Single(l_server.ProposedQuestions);

		// profile stats: games, credits and time.
		l_player.Games = 3;
		l_player.TotalCredits = 250;
		l_player.TotalTime = 95;
		// The three values come back in one string, separated by the U+0001 character.
		Assert.Equal("3\u0001250\u000195", Ask((ok, ko) => HttpRequests.GetStatsProfil(ok, ko)));
	}

	[Fact]
	public void MoneyThroughMEMoney()
	{
		TestGame.Reset();
		using GameServer l_server = TestGame.StartServer();
		GameServer.Player l_player = TestGame.AddPlayer(l_server);
		TestGame.Start(l_server);
		TestGame.LogIn();

		// 100 + 50 = 150, minus 30 = 120, and cancelling that 30 gives 150 again, on the server as
		// well; updateMoney then pulls the server's 7.
		MEMoney.Instance.AddMoney(50);
		Assert.True(EngineLoop.RunUntil(() => MEProfile.Money == 150, 20));
		MEMoney.Instance.spendMoney(30);
		Assert.True(EngineLoop.RunUntil(() => MEProfile.Money == 120, 20));
		MEMoney.Instance.CancelLastBuy(30);
		Assert.True(EngineLoop.RunUntil(() => MEProfile.Money == 150, 20));
		Assert.Equal(150, l_player.Money);
		l_player.Money = 7;
		MEMoney.Instance.updateMoney();
		Assert.True(EngineLoop.RunUntil(() => MEMoney.getMoney() == 7, 20));

		// A guest's money stays on the device.
		MEMoney.Instance.AddMoney(5, true);
		Assert.Equal(12, MEProfile.Money);
		EngineLoop.Frames(3);
		Assert.Equal(7, l_player.Money);
	}

	static XmlElement Question(int a_id, string a_difficulty)
	{
		XmlDocument l_doc = new XmlDocument();
		// Four answers with only "a" correct. The quizz case relies on difficulty: the first
		// sequence takes the three EASY questions and the second the two MEDIUM ones.
		l_doc.LoadXml("<question id=\"" + a_id + "\" title=\"Q" + a_id + "\" category=\"1\" difficulty=\"" + a_difficulty + "\">"
			+ "<answer text=\"a\" correct=\"true\" count=\"0\"/><answer text=\"b\" correct=\"false\" count=\"0\"/>"
			+ "<answer text=\"c\" correct=\"false\" count=\"0\"/><answer text=\"d\" correct=\"false\" count=\"0\"/></question>");
		return l_doc.DocumentElement;
	}

	[Fact]
	public void QuizzWithDownloadedQuestions()
	{
		TestGame.Reset();
		using GameServer l_server = TestGame.StartServer();
		l_server.Questions.Clear();
		l_server.Questions.AddRange(new[] { Question(901, "EASY"), Question(902, "EASY"), Question(903, "EASY"), Question(904, "MEDIUM"), Question(905, "MEDIUM") });
		GameServer.Player l_player = TestGame.AddPlayer(l_server);
		TestGame.Start(l_server);
		TestGame.LogIn();
		MEQuizz l_quizz = TestGame.Quizz();
		l_quizz.m_downloadUGC = true;
		// A second chance after the first round, to take the failure branch of NextSequence.
		l_quizz.m_sequences[0].failNextSequenceId = 1;

		l_quizz.StartQuizz();
		// The quizz waits for the download before it becomes READY_FOR_START.
		Assert.Equal(MEQuizz.QUIZZ_STATE.WAITINGUGC_FOR_START, l_quizz.m_state);
		Assert.True(EngineLoop.RunUntil(() => l_quizz.m_state == MEQuizz.QUIZZ_STATE.READY_FOR_START, 20));
		Assert.Equal(new[] { 901, 902, 903 }, l_quizz.CurrentQuizz.questions.Select(a_question => a_question.id).OrderBy(a_id => a_id));
		// The cost is spent once the questions are in hand.
		Assert.True(EngineLoop.RunUntil(() => l_player.Money == 90 && MEProfile.Money == 90, 20));

		TestGame.Answer(l_quizz, false);
		TestGame.Answer(l_quizz, false);
		TestGame.Answer(l_quizz, false);
		Assert.False(l_quizz.CurrentQuizz.IsSuccessfull);
		// A failed round sends NextSequence to failNextSequenceId, so sequence 1 loads the MEDIUM
		// questions.
		l_quizz.NextSequence();
		Assert.True(EngineLoop.RunUntil(() => l_quizz.m_sequenceId == 1, 20));
		Assert.Equal(new[] { 904, 905 }, l_quizz.CurrentQuizz.questions.Select(a_question => a_question.id).OrderBy(a_id => a_id));
	}

	[Fact]
	public void QuizzDownloadFailures()
	{
		TestGame.Reset();
		using GameServer l_server = TestGame.StartServer();
		TestGame.AddPlayer(l_server);
		TestGame.Start(l_server);
		TestGame.LogIn();
		MEQuizz l_quizz = TestGame.Quizz();
		l_quizz.m_downloadUGC = true;

		// No answer from the server, then no connection at all: an error popup, the game closed as
		// failed, nothing spent.
		MEServerDialog.Instance.m_serverUrl = GameServer.FreeLoopbackUrl();
		l_quizz.StartQuizz();
		Assert.True(EngineLoop.RunUntil(() => l_quizz.IsComplete, 20));
		// With no server, the error popup is of Transition type.
		Assert.Equal(MEPopupType.Transition, MEMenu.GetPopup("Erreur").type);
		MEMenu.RemovePopup("Erreur", true);
		MEServerDialog.Instance.m_serverUrl = l_server.Url;
		EngineLoop.InternetReachability = NetworkReachability.NotReachable;
		// With no network, StartQuizz closes the game at once with an Alert, and the money stays
		// at 100.
		l_quizz.StartQuizz();
		Assert.True(l_quizz.IsComplete);
		Assert.Equal(MEPopupType.Alert, MEMenu.GetPopup("Erreur").type);
		Assert.Equal(100, MEProfile.Money);

		// Too few questions on the server: the local list is played.
		EngineLoop.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		l_server.Questions.Clear();
		// An empty server list sets m_ugcState to ERRROR, and three questions are drawn from the
		// local m_questions instead.
		l_quizz.StartQuizz();
		Assert.True(EngineLoop.RunUntil(() => l_quizz.m_state == MEQuizz.QUIZZ_STATE.READY_FOR_START, 20));
		Assert.Equal(MEQuizz.UGC_STATE.ERRROR, l_quizz.m_ugcState);
		Assert.All(l_quizz.CurrentQuizz.questions, a_question => Assert.Contains(a_question, l_quizz.m_questions));
		Assert.Equal(3, l_quizz.CurrentQuizz.questions.Count);
	}

	[Fact]
	public void Sha256GivesTheStandardDigest()
	{
		// Lengths 3, 56 and 200 cover one block, a message whose padding spills into a second
		// block (56 + 1 + 8 > 64), and several blocks.
		foreach (int l_length in new[] { 3, 56, 200 })
		{
			byte[] l_message = l_length == 3 ? Encoding.ASCII.GetBytes("abc") : Enumerable.Range(0, l_length).Select(i => (byte)(i * 7)).ToArray();
			// SHA256.hash is the game's class, since System.Security.Cryptography is not imported;
			// it is compared with the library's digest of the same bytes.
			Assert.Equal(TestGame.Hex(System.Security.Cryptography.SHA256.HashData(l_message)), TestGame.Hex(SHA256.hash(l_message)));
		}
		// The digest for "abc" is also checked against a fixed hex string.
		Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", TestGame.Hex(SHA256.hash(Encoding.ASCII.GetBytes("abc"))));
	}
}
