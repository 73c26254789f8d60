/*
 * Builds the game's runtime objects in code and handles account login against the game server.
 * Awake points MEServerDialog at m_serverUrl and takes guest mode from whether the profile has an
 * id. It then creates the camera, quiz, achievements, map, leaderboard, avatar, money and ad
 * objects, and Start re-logs in only a non-guest. Login is asynchronous: _Login and _LoginFB start
 * HttpRequests or MEFacebook calls and return true at once. The callbacks either store the
 * server's player id in MEProfile and call LoggedIn, or show an alert and call LoggedOut.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The class the engine starts. It creates and configures the objects the scene held, and it is the
/// game's own connection: the hooks of MEAbstractConnection, through HttpRequests and MEFacebook.
/// </summary>
public class Main1000e : MEAbstractConnection
{
	/// <summary>
	/// Guest players keep their money on the device and start each session with no region; set while no
	/// account is logged in.
	/// </summary>
	public static bool m_guestMode = true;

	/// <summary>
	/// Setting: address of the game's server.
	/// </summary>
	public string m_serverUrl = "http://localhost:8080/";
	public int m_quizzStartCost = 10;

	void Awake()
	{
		MEngine l_engine = MEngine.Instance;
		MEServerDialog.Instance.m_serverUrl = m_serverUrl;
		MELocale.Init(LANGUAGES.AUTO);
		// An empty profile id means guest, which also makes Start skip re-login.
		m_guestMode = MEProfile.id == string.Empty;
		if (MEProfile.Status == MEProfile.MEPROFILE_STATUS_t.CREATING)
		{
			MEProfile.Save();
		}

		GameObject l_camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener));
		l_camera.tag = "MainCamera";
		MESound.Instance.Init();

		GameObject l_quizzObject = new GameObject("MEQuizz");
		MEQuizz l_quizz = l_quizzObject.AddComponent<MEQuizz>();
		l_quizz.m_quizzStartCost = m_quizzStartCost;
		// Arguments are title, questions, right answers needed, points per right answer, sequence
		// prize, score on loss, difficulty and next id on success. The ids 1 to 4 follow the order
		// of these Adds, and NewSequence gives every failure -1.
		l_quizz.m_sequences.Add(NewSequence("1/3 : Questions blanches", 3, 2, 10, 0, 0, MEQuestion.DIFFICULTY_t.EASY, 1));
		l_quizz.m_sequences.Add(NewSequence("2/3 : Questions bleues", 2, 1, 20, 0, 0, MEQuestion.DIFFICULTY_t.MEDIUM, 2));
		l_quizz.m_sequences.Add(NewSequence("3/3 : Questions rouges", 1, 1, 40, 0, 0, MEQuestion.DIFFICULTY_t.HARD, 3));
		// Banco scores 0 per answer, 500 as its prize and 100 on loss; its nonzero prize makes
		// overwriteScore true, while the first three sequences keep it false.
		l_quizz.m_sequences.Add(NewSequence("Banco", 1, 1, 0, 500, 100, MEQuestion.DIFFICULTY_t.HARD, 4));
		l_quizz.m_sequences.Add(NewSequence("Super Banco", 1, 1, 0, 1000, 500, MEQuestion.DIFFICULTY_t.EXPERT, -1));
		l_quizz.SetNewDatabase(Resources.Load("Questions/questions", typeof(TextAsset)) as TextAsset);
		l_quizz.m_defaultRightAnswerAudio = new List<AudioClip> { Sound("right") };
		l_quizz.m_defaultWrongAnswerAudio = new List<AudioClip> { Sound("wrong") };
		l_quizz.m_winAudioQuizz = new List<AudioClip> { Sound("win") };
		l_quizz.m_looseAudioQuizz = new List<AudioClip> { Sound("lose") };
		l_quizz.m_bancoSound = Sound("banco");
		l_quizz.m_superBancoSound = Sound("superbanco");
		l_quizz.m_timerTick = Sound("tick");
		l_quizz.m_finalTick = Sound("finaltick");
		l_quizz.m_delayedAnswer = true;
		l_quizz.m_delayAnswer = 2f;

		MEAchievementsManager l_achievements = l_engine.gameObject.AddComponent<MEAchievementsManager>();
		TextAsset l_achievementsData = Resources.Load("achievements", typeof(TextAsset)) as TextAsset;
		l_achievements.m_achievements = MEData.Deserialize<List<MEAchievement>>(l_achievementsData.text);
		Texture l_unlocked = Resources.Load("Textures/Achievements/Unlocked", typeof(Texture)) as Texture;
		Texture l_locked = Resources.Load("Textures/Achievements/Locked", typeof(Texture)) as Texture;
		l_achievements.m_defaultPictures = new Texture[] { l_unlocked, l_unlocked, l_unlocked };
		l_achievements.m_defaultLockedPictures = new Texture[] { l_locked, l_locked, l_locked };
		l_achievements.m_skin = ScriptableObject.CreateInstance<GUISkin>();

		new GameObject("FranceRegionMap").AddComponent<FranceRegionMap>();
		new GameObject("Leaderboard").AddComponent<Leaderboard>();

		MEAvatarCreation l_avatarCreation = new GameObject("MEAvatarCreation").AddComponent<MEAvatarCreation>();
		l_avatarCreation.m_AvatarPrefab = Resources.Load("MEAvatar");
		// Subscribed in Awake, so it is in place before Start's re-login runs.
		m_onConnection += MEAvatarCreation.onConnection;

		MEMoney.Instance.updateMoney();
		new GameObject("InAppMoneyWinLoader").AddComponent<InAppMoneyWinLoader>();

		// MEAds reads its settings in Awake, so they are set while its object is inactive.
		GameObject l_ads = new GameObject("MEAds");
		l_ads.SetActive(false);
		MEAds l_meAds = l_ads.AddComponent<MEAds>();
		l_meAds.m_pcProfile = new MEAdsConfig();
		l_meAds.m_pcProfile.m_enableTapjoy = true;
		l_meAds.m_pcProfile.m_enableChartBoost = true;
		l_meAds.m_pcProfile.m_enableFlurry = true;
		l_meAds.m_pcProfile.m_enableAdWhirl = true;
		// One settings object serves all three device kinds, so changing one profile changes them
		// all.
		l_meAds.m_androidProfile = l_meAds.m_iOsProfile = l_meAds.m_pcProfile;
		l_ads.SetActive(true);
	}

	void Start()
	{
		if (!m_guestMode)
		{
			reLogin();
		}
	}

	/// <summary>
	/// Countdown 30 and failNextSequenceId -1 are the same for every sequence; the other fields
	/// come from the arguments.
	/// </summary>
	static MEQuizzSequence NewSequence(string a_title, int a_questions, int a_requested, int a_scoreByAnswer, int a_scoreBySequence, int a_scoreOnLose, MEQuestion.DIFFICULTY_t a_difficulty, int a_next)
	{
		MEQuizzSequence l_sequence = new MEQuizzSequence();
		l_sequence.title = a_title;
		l_sequence.questionsNumber = a_questions;
		l_sequence.requestedSuccess = a_requested;
		l_sequence.scoreByRightAnswer = a_scoreByAnswer;
		l_sequence.scoreBySequence = a_scoreBySequence;
		// Banco and Super Banco replace the score: their prize when won, a_scoreOnLose when lost.
		l_sequence.overwriteScore = a_scoreBySequence > 0;
		l_sequence.finalScoreOnlose = a_scoreOnLose;
		l_sequence.countdown = 30;
		l_sequence.difficulty = a_difficulty;
		l_sequence.successNextSequenceId = a_next;
		l_sequence.failNextSequenceId = -1;
		return l_sequence;
	}

	static AudioClip Sound(string a_name)
	{
		return Resources.Load("Sounds/" + a_name, typeof(AudioClip)) as AudioClip;
	}

	public static void XitiSendHitPage(string a_page)
	{
		MEConsole.Log("[Xiti] " + a_page, true);
	}

	public static string GetUrlAvatar(string a_id)
	{
		// Example: a server URL ending in / and id 42 give .../avatar/42.png; without the trailing
		// slash the parts run together.
		return MEServerDialog.Instance.m_serverUrl + "avatar/" + a_id + ".png";
	}

	public static bool LoginFB()
	{
		return Login_fb();
	}

	/// <summary>
	/// A stored Facebook id picks the Facebook route; otherwise the mail and password from
	/// MEProfile are used.
	/// </summary>
	protected override bool _reLogin()
	{
		if (MEProfile.FacebookID != string.Empty)
		{
			return _LoginFB();
		}
		return _Login();
	}

	protected override bool _Login()
	{
		HttpRequests.Login(MEProfile.mail, MEProfile.password, OnLoginAnswer, OnLoginError);
		// True means only that the request was sent; the result arrives later in OnLoginAnswer or
		// OnLoginError.
		return true;
	}

	void OnLoginAnswer(string a_result)
	{
		// These texts are the server's failure answers; any other text is taken as the player id,
		// e.g. "7" becomes MEProfile.id.
		if (a_result == "wrong_login" || a_result == "wrong_params" || a_result == string.Empty)
		{
			OnLoginError(a_result);
			return;
		}
		MEProfile.id = a_result;
		LoggedIn();
	}

	void OnLoginError(string a_error)
	{
		// Every failure, whatever its text, gives the same localized alert.
		MEMenu.AddPopup(string.Empty, METext.GetText("_LoginError"), MEPopupType.Alert);
		LoggedOut();
	}

	protected override bool _LoginFB()
	{
		// The game server is asked only after both the Facebook session and the user's infos
		// arrive; a failed Facebook login reaches OnLoginError with an empty text.
		MEFacebook.Instance.Login(() => MEFacebook.Instance.GetMyInfos(OnFacebookInfos), () => OnLoginError(string.Empty));
		return true;
	}

	void OnFacebookInfos()
	{
		MEProfile.FacebookID = MEFacebook.Instance.myUser.id;
		HttpRequests.LoginFB(MEProfile.FacebookID, (string a_result) =>
		{
			// Only wrong_params and an empty answer fail here; wrong_login is not checked on this
			// route.
			if (a_result == "wrong_params" || a_result == string.Empty)
			{
				OnLoginError(a_result);
				return;
			}
			MEProfile.id = a_result;
			LoggedInFB();
		}, OnLoginError);
	}

	protected override void _LoggedInFB()
	{
		_LoggedIn();
	}

	protected override void _LoggedIn()
	{
		m_guestMode = false;
		MEProfile.Save();
		MEMoney.Instance.updateMoney();
	}

	protected override bool _Logout(bool a_must_erase_data = true)
	{
		if (MEFacebook.Instance.isSessionValid)
		{
			MEFacebook.Instance.Logout();
		}
		// With a_must_erase_data false the stored profile stays, but its id is still cleared.
		if (a_must_erase_data)
		{
			MEProfile.EraseProfile();
		}
		MEProfile.id = string.Empty;
		LoggedOut();
		return true;
	}

	protected override void _LoggedOut()
	{
		m_guestMode = true;
		MEProfile.Save();
	}
}
