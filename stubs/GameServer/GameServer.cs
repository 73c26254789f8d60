// Stand-in of the game's HTTP server: answers the commands MEServerDialog posts, from in-memory state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

/// <summary>
/// Answers the game's form-posted commands from in-memory state over HttpListener: Start opens the
/// listener and a background thread, and Stop closes the listener, which ends that thread's
/// GetContext loop, then joins it. A GET of /avatar/&lt;id&gt;.png returns that player's stored
/// picture or 404. Any other request has its body parsed as URL-encoded or multipart fields, and
/// Answer then runs under a lock on the server, switching on the "command" field. Replies are plain
/// text, joined with RecordSeparator and FieldSeparator, and a missing or unparsable field answers
/// "wrong_params". Recovery codes are only printed to the console and kept in LastRecoveryCode.
/// </summary>
public class GameServer : IDisposable
{
	public class Player
	{
		public int Id;
		public string FbId = "", FbInfos = "", FirstName = "", LastName = "", Email = "", Password = "";
		public int Region, Money, Games, MaxScore, TotalCredits;
		public long MaxTime, TotalTime;
		public string RecoveryCode;
		public Dictionary<string, string> Infos = new Dictionary<string, string>();
		/// <summary>The avatar_* fields of the last stats_avatar, null before it.</summary>
		public Dictionary<string, string> Avatar;
		public byte[] Picture;
		/// <summary>Records "id,completed,value,date" by achievement id.</summary>
		public SortedDictionary<int, string> Achievements = new SortedDictionary<int, string>();
	}

	const char RecordSeparator = '\x02';
	const char FieldSeparator = '\x01';
	/// <summary>The stats_avatar fields of the avatar parts, in the order of the game's part numbers.</summary>
	static readonly string[] AvatarParts = { "avatar_hat_id", "avatar_hair_id", "avatar_head_accessory_id", "avatar_eyes_id", "avatar_nose_id",
		"avatar_beard_id", "avatar_mouth_id", "avatar_head_id", "avatar_body_id", "avatar_legs_id", "avatar_necklace_id", "avatar_robe_id" };
	static readonly Dictionary<string, int> Difficulties = new Dictionary<string, int> { { "NOOB", 1 }, { "EASY", 2 }, { "MEDIUM", 4 }, { "HARD", 8 }, { "EXPERT", 16 } };

	public readonly string Url;
	public int NewPlayerMoney = 100;
	public readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
	public readonly List<Dictionary<string, string>> ProposedQuestions = new List<Dictionary<string, string>>();
	/// <summary>get_amount_payment: in-app product id and the credits it buys.</summary>
	public readonly List<KeyValuePair<string, int>> Catalogue = new List<KeyValuePair<string, int>> {
		new KeyValuePair<string, int>("credits_100", 100), new KeyValuePair<string, int>("credits_500", 500), new KeyValuePair<string, int>("credits_1200", 1200) };
	public readonly List<XmlElement> Questions = new List<XmlElement>();
	public string LastRecoveryCode;

	readonly HttpListener m_listener = new HttpListener();
	readonly Random m_random = new Random();
	Thread m_thread;
	int m_nextId = 1;

	/// <summary>a_questionsPath null: questions.xml next to the executable, else Resources/Questions/questions.xml there.</summary>
	public GameServer(string a_prefix, string a_questionsPath)
	{
		Url = a_prefix;
		m_listener.Prefixes.Add(a_prefix);
		if (a_questionsPath == null)
		{
			a_questionsPath = Path.Combine(AppContext.BaseDirectory, "questions.xml");
			if (!File.Exists(a_questionsPath))
				a_questionsPath = Path.Combine(AppContext.BaseDirectory, "Resources", "Questions", "questions.xml");
		}
		if (File.Exists(a_questionsPath))
		{
			XmlDocument l_doc = new XmlDocument();
			l_doc.Load(a_questionsPath);
			Questions.AddRange(l_doc.GetElementsByTagName("question").Cast<XmlElement>());
		}
		else
			Console.WriteLine("[GameServer] no questions file at " + a_questionsPath);
	}

	/// <summary>A URL on a loopback port that is free now.</summary>
	public static string FreeLoopbackUrl()
	{
		TcpListener l_probe = new TcpListener(IPAddress.Loopback, 0);
		l_probe.Start();
		int l_port = ((IPEndPoint)l_probe.LocalEndpoint).Port;
		l_probe.Stop();
		return "http://127.0.0.1:" + l_port + "/";
	}

	public void Start()
	{
		m_listener.Start();
		m_thread = new Thread(Serve) { IsBackground = true };
		m_thread.Start();
	}

	public void Stop()
	{
		m_listener.Close();
		m_thread.Join();
	}

	public void Dispose()
	{
		Stop();
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext l_context;
			try
			{
				l_context = m_listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				Handle(l_context);
			}
			catch (Exception l_error)
			{
				// Also reached when the client has gone and the response is already closed: Abort
				// does nothing then, where setting a status would throw on this thread.
				Console.WriteLine("[GameServer] " + l_error);
				l_context.Response.Abort();
			}
		}
	}

	void Handle(HttpListenerContext a_context)
	{
		HttpListenerRequest l_request = a_context.Request;
		HttpListenerResponse l_response = a_context.Response;
		string l_path = l_request.Url.AbsolutePath;
		byte[] l_reply;
		if (l_request.HttpMethod == "GET" && l_path.StartsWith("/avatar/") && l_path.EndsWith(".png"))
		{
			Player l_player;
			lock (this)
			{
				int l_id;
				l_reply = int.TryParse(l_path.Substring(8, l_path.Length - 12), out l_id) && Players.TryGetValue(l_id, out l_player) ? l_player.Picture : null;
			}
			if (l_reply == null)
			{
				l_response.StatusCode = 404;
				l_response.Close();
				return;
			}
			l_response.ContentType = "image/png";
		}
		else
		{
			MemoryStream l_body = new MemoryStream();
			l_request.InputStream.CopyTo(l_body);
			Dictionary<string, string> l_fields = new Dictionary<string, string>();
			Dictionary<string, byte[]> l_files = new Dictionary<string, byte[]>();
			string l_type = l_request.ContentType ?? string.Empty;
			if (l_type.StartsWith("multipart/form-data"))
				ParseMultipart(l_body.ToArray(), Regex.Match(l_type, "boundary=\"?([^\";]+)").Groups[1].Value, l_fields, l_files);
			else
				foreach (string l_pair in Encoding.UTF8.GetString(l_body.ToArray()).Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int l_equal = l_pair.IndexOf('=');
					l_fields[WebUtility.UrlDecode(l_equal < 0 ? l_pair : l_pair.Substring(0, l_equal))] = l_equal < 0 ? string.Empty : WebUtility.UrlDecode(l_pair.Substring(l_equal + 1));
				}
			string l_text;
			lock (this)
			{
				l_text = Answer(l_fields, l_files);
			}
			l_reply = Encoding.UTF8.GetBytes(l_text);
			l_response.ContentType = "text/plain; charset=utf-8";
		}
		l_response.ContentLength64 = l_reply.Length;
		l_response.OutputStream.Write(l_reply, 0, l_reply.Length);
		l_response.Close();
	}

	/// <summary>multipart/form-data: parts with a filename go to the files, the others are UTF-8 fields.</summary>
	static void ParseMultipart(byte[] a_body, string a_boundary, Dictionary<string, string> a_fields, Dictionary<string, byte[]> a_files)
	{
		byte[] l_delimiter = Encoding.ASCII.GetBytes("--" + a_boundary);
		byte[] l_blank = Encoding.ASCII.GetBytes("\r\n\r\n");
		int l_pos = a_body.AsSpan().IndexOf(l_delimiter);
		while (l_pos >= 0)
		{
			int l_start = l_pos + l_delimiter.Length + 2;
			int l_next = l_start > a_body.Length ? -1 : a_body.AsSpan(l_start).IndexOf(l_delimiter);
			if (l_next < 0)
				return;
			l_next += l_start;
			int l_headersEnd = l_start + a_body.AsSpan(l_start, l_next - l_start).IndexOf(l_blank);
			string l_headers = Encoding.UTF8.GetString(a_body, l_start, l_headersEnd - l_start);
			string l_name = Regex.Match(l_headers, ";\\s*name=\"?([^\";\\r\\n]*)").Groups[1].Value;
			byte[] l_data = a_body.AsSpan(l_headersEnd + 4, l_next - 2 - (l_headersEnd + 4)).ToArray();
			if (Regex.IsMatch(l_headers, ";\\s*filename="))
				a_files[l_name] = l_data;
			else
				a_fields[l_name] = Encoding.UTF8.GetString(l_data);
			l_pos = l_next;
		}
	}

	static string Need(Dictionary<string, string> a_fields, string a_name)
	{
		string l_value;
		if (!a_fields.TryGetValue(a_name, out l_value) || l_value == string.Empty)
			throw new FormatException("missing " + a_name);
		return l_value;
	}

	static int NeedInt(Dictionary<string, string> a_fields, string a_name)
	{
		return int.Parse(Need(a_fields, a_name));
	}

	static Player NeedPlayer(Player a_player)
	{
		if (a_player == null)
			throw new FormatException("unknown player");
		return a_player;
	}

	Player NewPlayer()
	{
		Player l_player = new Player { Id = m_nextId++, Money = NewPlayerMoney };
		Players.Add(l_player.Id, l_player);
		return l_player;
	}

	Player ByEmail(string a_email)
	{
		return Players.Values.FirstOrDefault(a_player => string.Equals(a_player.Email, a_email, StringComparison.OrdinalIgnoreCase));
	}

	static string Record(Player a_player)
	{
		if (a_player == null)
			return string.Join(FieldSeparator, "0", "", "", "", "0", "0", "0", "0");
		return string.Join(FieldSeparator, a_player.Id, a_player.FbId, a_player.FirstName, a_player.LastName,
			a_player.MaxScore, a_player.MaxTime, a_player.TotalCredits, a_player.TotalTime);
	}

	/// <summary>Best first: total credits, then the shorter total time, then the older account.</summary>
	static IEnumerable<Player> Ranked(IEnumerable<Player> a_players)
	{
		return a_players.OrderByDescending(a_player => a_player.TotalCredits).ThenBy(a_player => a_player.TotalTime).ThenBy(a_player => a_player.Id);
	}

	/// <summary>The player's own record (an empty slot when unknown), then the ranked ones.</summary>
	static string Board(Player a_player, IEnumerable<Player> a_players, int a_limit)
	{
		return string.Join(RecordSeparator, new[] { Record(a_player) }.Concat(Ranked(a_players).Take(a_limit).Select(Record)));
	}

	static int Difficulty(XmlElement a_question)
	{
		int l_mask = 0;
		foreach (string l_name in a_question.GetAttribute("difficulty").Split(','))
			l_mask |= Difficulties.GetValueOrDefault(l_name.Trim());
		return l_mask;
	}

	string Answer(Dictionary<string, string> a_fields, Dictionary<string, byte[]> a_files)
	{
		string l_idText;
		int l_id;
		Player l_player = a_fields.TryGetValue("id", out l_idText) && int.TryParse(l_idText, out l_id) ? Players.GetValueOrDefault(l_id) : null;
		string l_command;
		a_fields.TryGetValue("command", out l_command);
		try
		{
			switch (l_command)
			{
				case "add_user":
				{
					string l_lastName = Need(a_fields, "nom"), l_firstName = Need(a_fields, "prenom"), l_email = Need(a_fields, "email"), l_pwd = Need(a_fields, "pwd");
					int l_region = NeedInt(a_fields, "region");
					if (ByEmail(l_email) != null)
						return "email_exists";
					Player l_new = NewPlayer();
					l_new.LastName = l_lastName;
					l_new.FirstName = l_firstName;
					l_new.Email = l_email;
					l_new.Password = l_pwd;
					l_new.Region = l_region;
					return l_new.Id.ToString();
				}
				case "login":
				{
					string l_pwd = Need(a_fields, "pwd");
					Player l_found = ByEmail(Need(a_fields, "email"));
					return l_found != null && l_found.Password == l_pwd ? l_found.Id.ToString() : "wrong_login";
				}
				case "login_fb":
				{
					string l_fbId = Need(a_fields, "fb_id");
					Player l_found = Players.Values.FirstOrDefault(a_other => a_other.FbId == l_fbId);
					if (l_found == null)
					{
						l_found = NewPlayer();
						l_found.FbId = l_fbId;
					}
					return l_found.Id.ToString();
				}
				case "update_fb_infos":
				{
					string l_fbId = Need(a_fields, "fb_id");
					NeedPlayer(Players.Values.FirstOrDefault(a_other => a_other.FbId == l_fbId)).FbInfos = a_fields.GetValueOrDefault("fb_infos", string.Empty);
					return "ok";
				}
				case "recover_password":
				{
					string l_email = Need(a_fields, "email");
					Player l_found = ByEmail(l_email);
					if (l_found == null)
						return "unknown_email";
					l_found.RecoveryCode = LastRecoveryCode = m_random.Next(100000, 1000000).ToString();
					Console.WriteLine("[GameServer] recovery code for " + l_email + ": " + l_found.RecoveryCode);
					return "ok";
				}
				case "reset_password":
				{
					string l_pwd = Need(a_fields, "pwd"), l_code = Need(a_fields, "code");
					Player l_found = ByEmail(Need(a_fields, "email"));
					if (l_found == null)
						return "unknown_email";
					if (l_found.RecoveryCode != l_code)
						return "wrong_code";
					l_found.Password = l_pwd;
					l_found.RecoveryCode = null;
					return "ok";
				}
				case "set_info":
					NeedPlayer(l_player);
					foreach (KeyValuePair<string, string> l_field in a_fields)
						if (l_field.Key != "command" && l_field.Key != "id")
							l_player.Infos[l_field.Key] = l_field.Value;
					l_player.LastName = l_player.Infos.GetValueOrDefault("nom", l_player.LastName);
					l_player.FirstName = l_player.Infos.GetValueOrDefault("prenom", l_player.FirstName);
					l_player.Email = l_player.Infos.GetValueOrDefault("email", l_player.Email);
					l_player.Region = l_player.Infos.ContainsKey("region") ? int.Parse(l_player.Infos["region"]) : l_player.Region;
					return "ok";
				case "reset_infos":
				{
					string l_lastName = Need(a_fields, "nom"), l_firstName = Need(a_fields, "prenom"), l_pwd = Need(a_fields, "pwd"), l_oldPwd = Need(a_fields, "old_pwd");
					if (NeedPlayer(l_player).Password != l_oldPwd)
						return "wrong_password";
					l_player.LastName = l_lastName;
					l_player.FirstName = l_firstName;
					l_player.Password = l_pwd;
					return "ok";
				}
				case "propose_question":
				{
					Dictionary<string, string> l_question = new Dictionary<string, string>();
					foreach (string l_name in new[] { "question", "reponse1", "reponse2", "reponse3", "reponse4", "region_id", "cat_id" })
						l_question[l_name] = Need(a_fields, l_name);
					l_question["author"] = l_player == null ? string.Empty : l_player.Id.ToString();
					ProposedQuestions.Add(l_question);
					return "ok";
				}
				case "get_profil":
					return string.Join(FieldSeparator, NeedPlayer(l_player).Games, l_player.TotalCredits, l_player.TotalTime);
				case "get_money":
					return NeedPlayer(l_player).Money.ToString();
				case "add_money":
				case "cancel_spend_money":
				{
					int l_value = NeedInt(a_fields, "value");
					NeedPlayer(l_player).Money += l_value;
					return l_player.Money.ToString();
				}
				case "spend_money":
				{
					int l_spend = NeedInt(a_fields, "spend");
					if (l_spend <= NeedPlayer(l_player).Money)
						l_player.Money -= l_spend;
					return l_player.Money.ToString();
				}
				case "stats_game":
				{
					NeedInt(a_fields, "region_id");
					NeedInt(a_fields, "nb_questions");
					int l_gain = NeedInt(a_fields, "stat_gain"), l_time = NeedInt(a_fields, "stat_time");
					NeedPlayer(l_player).Money += l_gain;
					l_player.TotalCredits += l_gain;
					l_player.Games++;
					l_player.TotalTime += l_time;
					l_player.MaxScore = Math.Max(l_player.MaxScore, l_gain);
					l_player.MaxTime = Math.Max(l_player.MaxTime, l_time);
					return "ok";
				}
				case "get_rand_questions":
				{
					int l_count = NeedInt(a_fields, "nb_questions"), l_mask = NeedInt(a_fields, "difficulty");
					NeedInt(a_fields, "region_id");
					List<XmlElement> l_pool = Questions.Where(a_question => (Difficulty(a_question) & l_mask) != 0).ToList();
					if (l_pool.Count < l_count)
						return "not_enough_questions_available";
					StringBuilder l_xml = new StringBuilder("<questions>");
					for (int i = 0; i < l_count; i++)
					{
						int l_pick = m_random.Next(l_pool.Count);
						l_xml.Append(l_pool[l_pick].OuterXml);
						l_pool.RemoveAt(l_pick);
					}
					return l_xml.Append("</questions>").ToString();
				}
				case "get_achievements":
					return string.Join(";", NeedPlayer(l_player).Achievements.Values);
				case "set_achievement":
				{
					int l_achievement = NeedInt(a_fields, "achievement_id");
					NeedPlayer(l_player).Achievements[l_achievement] = string.Join(",", l_achievement, Need(a_fields, "completed"), Need(a_fields, "value"), Need(a_fields, "date"));
					return "ok";
				}
				case "stats_avatar":
				{
					Dictionary<string, string> l_avatar = new Dictionary<string, string>();
					foreach (string l_name in new[] { "avatar_gender", "avatar_color_skin", "avatar_color_beard", "avatar_color_eyes", "avatar_color_hair" })
						l_avatar[l_name] = NeedInt(a_fields, l_name).ToString();
					foreach (string l_part in AvatarParts)
						l_avatar[l_part] = a_fields.GetValueOrDefault(l_part, string.Empty);
					NeedPlayer(l_player).Avatar = l_avatar;
					return "ok";
				}
				case "get_avatars_prefs":
				{
					Dictionary<string, string> l_avatar = NeedPlayer(l_player).Avatar;
					if (l_avatar == null)
						return string.Empty;
					List<string> l_prefs = new List<string> { l_avatar["avatar_gender"], l_avatar["avatar_color_skin"], l_avatar["avatar_color_beard"], l_avatar["avatar_color_eyes"], l_avatar["avatar_color_hair"] };
					for (int i = 0; i < AvatarParts.Length; i++)
						if (l_avatar[AvatarParts[i]] != string.Empty)
							l_prefs.Add(i.ToString() + FieldSeparator + l_avatar[AvatarParts[i]]);
					return string.Join(RecordSeparator, l_prefs);
				}
				case "update_avatar_picture":
				{
					byte[] l_png;
					if (!a_files.TryGetValue("avatar_png", out l_png))
						throw new FormatException("missing avatar_png");
					NeedPlayer(l_player).Picture = l_png;
					return "ok";
				}
				case "leaderboard_region":
				{
					int l_region = NeedInt(a_fields, "region"), l_limit = NeedInt(a_fields, "limit");
					List<string> l_records = new List<string> { l_region.ToString() };
					l_records.AddRange(Ranked(Players.Values.Where(a_other => a_other.Region == l_region)).Take(l_limit).Select(Record));
					while (l_records.Count <= l_limit)
						l_records.Add(Record(null));
					return string.Join(RecordSeparator, l_records);
				}
				case "leaderboard_friends":
				{
					string l_friendsText;
					if (!a_fields.TryGetValue("friends", out l_friendsText))
						throw new FormatException("missing friends");
					HashSet<string> l_friends = new HashSet<string>(l_friendsText.Split(',', StringSplitOptions.RemoveEmptyEntries));
					return Board(l_player, Players.Values.Where(a_other => a_other == l_player || l_friends.Contains(a_other.FbId)), NeedInt(a_fields, "limit"));
				}
				case "leaderboard_global":
					return Board(l_player, Players.Values, NeedInt(a_fields, "limit"));
				case "get_amount_payment":
					return string.Join(RecordSeparator, Catalogue.Select(a_product => a_product.Key + FieldSeparator + a_product.Value));
				default:
					return "wrong_params";
			}
		}
		catch (Exception l_error) when (l_error is FormatException || l_error is OverflowException)
		{
			return "wrong_params";
		}
	}
}
