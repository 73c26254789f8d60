/*
 * Exercises the game's core helpers on the simulated engine, and every test starts with
 * TestGame.Reset. Timers, tweens and completion times are driven by EngineLoop, which advances
 * time frame by frame. The tests cover MEData storage (prefs, XML, XML serialization, text and
 * binary files), the leveling tables, timer and tween timing, question statistics and lookup, and
 * loading questions from XML. They also cover the scoring of a quiz sequence and the action log
 * counters. Three static builders at the end make questions whose right answer is _2, pools of
 * easy questions, and sequences worth 10 per right answer and 100 per won sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs whose code is all in the first commit: data helpers, leveling, timer, tween, questions,
/// question lookup and loading, a sequence's answers, and the action logs.
/// </summary>
public class CoreLogicTests
{
	[Fact]
	public void MEData_PlayerPrefsWrappersKeepValuesAndClean()
	{
		TestGame.Reset();
		MEData.SaveStringValue("name", "Anne");
		MEData.SaveIntValue("money", 12);
		MEData.SaveFloatValue("volume", 0.5f, true);
		Assert.Equal("Anne", PlayerPrefs.GetString("name"));

		// CleanSave with a key removes only that key, so "name" survives.
		MEData.CleanSave("money");
		Assert.False(PlayerPrefs.HasKey("money"));
		Assert.True(PlayerPrefs.HasKey("name"));
		// With no argument CleanSave removes every key, including the float saved with the extra
		// flag.
		MEData.CleanSave();
		Assert.False(PlayerPrefs.HasKey("name"));
		Assert.False(PlayerPrefs.HasKey("volume"));
	}

	[Fact]
	public void MEData_LoadXmlFromStringSkipsBomOnlyWhenAsked()
	{
		TestGame.Reset();
		Assert.Equal("a", MEData.LoadXML("<root><a/></root>").DocumentElement.FirstChild.Name);
		// The second argument drops the first character before parsing, here the byte order mark,
		// so the root is read.
		Assert.Equal("root", MEData.LoadXML("\uFEFF<root/>", true).DocumentElement.Name);
		// Skipping the first character of a text without a mark breaks it: the error is logged and
		// the document stays empty.
		Assert.Null(MEData.LoadXML("<root/>", true).DocumentElement);
		// An unclosed root makes parsing fail, yet LoadXML still returns a document, only with no
		// root element.
		Assert.Null(MEData.LoadXML("<root>").DocumentElement);
	}

	[Fact]
	public void MEData_LoadXmlFromTextAsset()
	{
		TestGame.Reset();
		// The path is a resource path without extension.
		Assert.NotNull(MEData.LoadXMLFromPath("Questions/questions").DocumentElement);
		// A missing resource gives null, not an empty document as LoadXML gives on bad text.
		Assert.Null(MEData.LoadXMLFromPath("Questions/none"));
	}

	[Fact]
	public void MEData_SerializeDeserializeRoundTrip()
	{
		TestGame.Reset();
		MEAchievement l_achievement = new MEAchievement { id = 4, name = "Sans faute", value = 2, completed = true };
		l_achievement.cancelingActions.Add("QUIZZ_ANSWER_BAD");
		// Serialize turns the list into XML text that Deserialize reads back; the nested
		// cancelingActions list must survive the round trip.
		string l_xml = MEData.Serialize(new List<MEAchievement> { l_achievement });

		List<MEAchievement> l_back = MEData.Deserialize<List<MEAchievement>>(l_xml);
		Assert.Single(l_back);
		Assert.Equal(4, l_back[0].id);
		Assert.Equal("Sans faute", l_back[0].name);
		Assert.Equal(2, l_back[0].value);
		Assert.True(l_back[0].completed);
		Assert.Equal(new[] { "QUIZZ_ANSWER_BAD" }, l_back[0].cancelingActions);
		// An empty string gives null rather than an exception.
		Assert.Null(MEData.Deserialize<List<MEAchievement>>(string.Empty));
	}

	[Fact]
	public void MEData_WriteAndReadFile()
	{
		TestGame.Reset();
		// WriteToFile reports success with true and, with no folder given, writes under
		// Application.persistentDataPath.
		Assert.True(MEData.WriteToFile("notes.txt", "ligne"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "notes.txt")));
		// The text comes back with a trailing line end, so the writer ends each text with one.
		Assert.Equal("ligne" + Environment.NewLine, MEData.ReadFromFile("notes.txt"));

		string l_dir = Path.Combine(Application.persistentDataPath, "other");
		Directory.CreateDirectory(l_dir);
		// The third argument selects another folder. The check on the next lines shows the default
		// folder's file is left alone.
		MEData.WriteToFile("notes.txt", "autre", l_dir);
		Assert.Equal("autre" + Environment.NewLine, MEData.ReadFromFile("notes.txt", l_dir));
		Assert.Equal("ligne" + Environment.NewLine, MEData.ReadFromFile("notes.txt"));
	}

	[Fact]
	public void MEData_BinaryFileThroughVersionBinder()
	{
		TestGame.Reset();
		List<MEProfile.CUSTOM_DATA> l_fields = new List<MEProfile.CUSTOM_DATA> { new MEProfile.CUSTOM_DATA("ville", "Rennes"), new MEProfile.CUSTOM_DATA("club", "Stade") };
		// The list is written in binary and read back through VersionDeserializationBinder.
		Assert.True(MEData.SaveSerializedFile("fields.bin", l_fields));

		List<MEProfile.CUSTOM_DATA> l_back = MEData.ReadSerializedFile<List<MEProfile.CUSTOM_DATA>>("fields.bin");
		Assert.Equal(2, l_back.Count);
		Assert.Equal("ville", l_back[0].name);
		Assert.Equal("Stade", l_back[1].value);

		// Data written by another version of the game binds to this version's types.
		Type l_type = new VersionDeserializationBinder().BindToType("Game, Version=9.9.9.9, Culture=neutral, PublicKeyToken=null", "MEProfile+CUSTOM_DATA");
		Assert.Equal(typeof(MEProfile.CUSTOM_DATA), l_type);
	}

	[Fact]
	public void MELeveling_RelativeTable()
	{
		TestGame.Reset();
		MELeveling l_leveling = new GameObject("Leveling").AddComponent<MELeveling>();
		l_leveling.relatif = true;
		// Relative mode treats each entry as the XP added by that level, so the cumulative
		// thresholds are 100, 300 and 600.
		l_leveling.levelXpList = new List<int> { 100, 200, 300 };

		// Level 1 runs from the first threshold to the second: 100 to 300.
		Assert.Equal(new Vector2(100, 300), l_leveling.GetXpRangeFromLevel(1));
		// Level 0 is clamped up to level 1's range.
		Assert.Equal(new Vector2(100, 300), l_leveling.GetXpRangeFromLevel(0));
		Assert.Equal(new Vector2(300, 600), l_leveling.GetXpRangeFromLevel(2));
		// The last level has no upper bound.
		Assert.Equal(float.PositiveInfinity, l_leveling.GetXpMaxFromLevel(3));
		// Levels past the table start at the total, 600, and never end.
		Assert.Equal(600f, l_leveling.GetXpRangeFromLevel(7).x);
		Assert.Equal(float.PositiveInfinity, l_leveling.GetXpRangeFromLevel(7).y);

		// Below the first threshold, including negative XP, the level is 0. 599 is still level 2,
		// and 600 reaches level 3.
		Assert.Equal(0, l_leveling.GetLevelFromXp(-5));
		Assert.Equal(0, l_leveling.GetLevelFromXp(99));
		Assert.Equal(1, l_leveling.GetLevelFromXp(100));
		Assert.Equal(2, l_leveling.GetLevelFromXp(599));
		Assert.Equal(3, l_leveling.GetLevelFromXp(600));
		// GetMaxXp is the cumulative total, 100 + 200 + 300.
		Assert.Equal(600, l_leveling.GetMaxXp());
	}

	[Fact]
	public void MELeveling_AbsoluteTable()
	{
		TestGame.Reset();
		MELeveling l_leveling = new GameObject("Leveling").AddComponent<MELeveling>();
		// Absolute mode takes the entries as thresholds: level n spans entry n-1 to entry n,
		// giving 0–100, 100–300, then 300 onwards.
		l_leveling.relatif = false;
		l_leveling.levelXpList = new List<int> { 0, 100, 300 };

		Assert.Equal(new Vector2(0, 100), l_leveling.GetXpRangeFromLevel(1));
		Assert.Equal(new Vector2(100, 300), l_leveling.GetXpRangeFromLevel(2));
		Assert.Equal(300f, l_leveling.GetXpRangeFromLevel(3).x);
		Assert.Equal(float.PositiveInfinity, l_leveling.GetXpMaxFromLevel(3));
		// Levels past the table clamp to the last one.
		Assert.Equal(300f, l_leveling.GetXpRangeFromLevel(9).x);
		Assert.Equal(float.PositiveInfinity, l_leveling.GetXpMaxFromLevel(9));
		Assert.Equal(300, l_leveling.GetXpMaxFromLevel(2));

		// Unlike the relative table, XP at the first entry is already level 1.
		Assert.Equal(1, l_leveling.GetLevelFromXp(0));
		Assert.Equal(2, l_leveling.GetLevelFromXp(100));
		Assert.Equal(2, l_leveling.GetLevelFromXp(299));
		// The top level starts where its range does.
		Assert.Equal(3, l_leveling.GetLevelFromXp(300));
		Assert.Equal(3, l_leveling.GetLevelFromXp(5000));
		// GetMaxXp is the last entry itself.
		Assert.Equal(300, l_leveling.GetMaxXp());
	}

	[Fact]
	public void METimer_TicksThenCompletes()
	{
		TestGame.Reset();
		METimer l_timer = new GameObject("Timer").AddComponent<METimer>();
		// The interval is 100 ms, asking for three ticks.
		l_timer.m_ms_time = 100;
		l_timer.m_nb_ticks = 3;
		List<float> l_ticks = new List<float>();
		List<float> l_completes = new List<float>();
		l_timer.handlerTick = a_timer => l_ticks.Add(Time.time);
		l_timer.handlerComplete = a_timer => l_completes.Add(Time.time);
		l_timer.resetTimer();
		l_timer.startTimer();

		// 0.375 s is twelve 31.25 ms frames; by then three ticks have fired and complete has not.
		EngineLoop.RunFor(0.375f);
		Assert.Equal(3, l_ticks.Count);
		Assert.Empty(l_completes);

		EngineLoop.RunFor(1f);
		// Ticks keep to the 100 ms grid (frames last 31.25 ms): the fourth fires with complete,
		// then the timer stops.
		Assert.Equal(new[] { 0.125f, 0.21875f, 0.3125f, 0.40625f }, l_ticks);
		Assert.Equal(new[] { 0.40625f }, l_completes);
		// After complete the timer is no longer running.
		Assert.False(l_timer.m_running);
	}

	[Fact]
	public void METween_NumericValues()
	{
		TestGame.Reset();
		// Time is advanced first so the tween starts at 1 s: EndTime = 1 + 2 = 3.
		EngineLoop.RunFor(1f);
		METween l_tween = new METween(2f, 10f, 20f);
		Assert.Equal(3f, l_tween.EndTime);
		Assert.Equal(10f, l_tween.Value);

		EngineLoop.RunFor(1f);
		// Halfway through the 2 s span the value is halfway from 10 to 20.
		Assert.Equal(15f, l_tween.Value);
		Assert.False(l_tween.IsFinished);

		EngineLoop.RunFor(1f);
		Assert.Equal(20f, l_tween.Value);
		// At exactly EndTime the value is final but the tween is not finished; one more frame past
		// it is needed.
		Assert.False(l_tween.IsFinished);
		EngineLoop.Frame();
		Assert.True(l_tween.IsFinished);
		Assert.Equal(20f, l_tween.Value);
	}

	[Fact]
	public void METween_CurveWithDelayAndReverse()
	{
		TestGame.Reset();
		AnimationCurve l_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 8f));
		// EndTime is the 0.5 s delay plus the curve's 1 s length: 1.5.
		METween l_tween = new METween(l_curve, false, 0.5f);
		METween l_reversed = new METween(l_curve, true);
		Assert.Equal(1.5f, l_tween.EndTime);

		EngineLoop.RunFor(0.25f);
		// Still inside its delay, the delayed tween holds the curve's start value. The reversed
		// tween reads the curve at 1 - 0.25, giving 6.
		Assert.Equal(0f, l_tween.Value);
		Assert.Equal(6f, l_reversed.Value);

		EngineLoop.RunFor(0.5f);
		// At 0.75 s the delayed tween is 0.25 s into the curve (2), and the reversed tween reads
		// curve(0.25), also 2.
		Assert.Equal(2f, l_tween.Value);
		Assert.Equal(2f, l_reversed.Value);

		EngineLoop.RunFor(1f);
		// Past the end both clamp: the forward tween at the last key, the reversed one at the
		// first.
		Assert.Equal(8f, l_tween.Value);
		Assert.Equal(0f, l_reversed.Value);
		Assert.True(l_tween.IsFinished);

		// A 2 s curve plays over its own 2 s, forwards and backwards.
		AnimationCurve l_long = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(2f, 8f));
		METween l_slow = new METween(l_long), l_slowReversed = new METween(l_long, true);
		EngineLoop.RunFor(0.5f);
		// The length comes from the last key: forward reads curve(0.5) = 2 and reversed reads
		// curve(1.5) = 6.
		Assert.Equal((2f, 6f), (l_slow.Value, l_slowReversed.Value));

		// A curve with a single key is refused: nothing to animate, finished at once.
		METween l_bad = new METween(new AnimationCurve(new Keyframe(0f, 5f)));
		Assert.True(l_bad.IsFinished);
		// The refused tween reports 0, not the single key's 5.
		Assert.Equal(0f, l_bad.Value);
	}

	[Fact]
	public void METween_RestartCountsFromNowWithoutDelay()
	{
		TestGame.Reset();
		// A 2 s delay plus a 1 s curve; running 4 s goes past the end.
		METween l_tween = new METween(new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 4f)), false, 2f);
		EngineLoop.RunFor(4f);
		Assert.True(l_tween.IsFinished);

		l_tween.Restart();
		// Restart sets StartTime to the current time, 4, and drops the delay, so the value is back
		// at the start at once.
		Assert.Equal(4f, l_tween.StartTime);
		Assert.False(l_tween.IsFinished);
		Assert.Equal(0f, l_tween.Value);
		EngineLoop.RunFor(0.5f);
		Assert.Equal(2f, l_tween.Value);
		// The extra frame is needed because finishing requires time strictly past the end.
		EngineLoop.RunFor(0.5f + EngineLoop.DeltaTime);
		Assert.True(l_tween.IsFinished);
	}

	[Fact]
	public void MEQuestion_StatsRatioRightAnswerTextAndDifficulty()
	{
		TestGame.Reset();
		// The stats total 10 answers: 6, 2, 1, 1.
		MEQuestion l_question = Question(string.Empty, MEQuestion.DIFFICULTY_t.EASY, 6, 2, 1, 1);
		// With all stats at zero the ratio is 0 rather than a division by zero.
		Assert.Equal(0f, Question(string.Empty, MEQuestion.DIFFICULTY_t.EASY, 0, 0, 0, 0).StatsRatio);
		l_question.rightAnswer = MEQuestion.ANSWER_ID._1;
		// The ratio is the right answer's count over the total: 6 / 10.
		Assert.Equal(0.6f, l_question.StatsRatio);
		l_question.rightAnswer = MEQuestion.ANSWER_ID._2;
		Assert.Equal(0.2f, l_question.StatsRatio);

		l_question.rightAnswers[3] = true;
		string l_nl = Environment.NewLine;
		// Every flagged right answer is listed by letter, here B from the builder and D, joined by
		// line ends around " ou ".
		Assert.Equal("B" + l_nl + " ou " + l_nl + "D", l_question.RightAnswerText);
		// IsTheRightAnswer goes by the rightAnswers flags, so _4 now counts while _1 does not.
		Assert.True(l_question.IsTheRightAnswer(MEQuestion.ANSWER_ID._4));
		Assert.False(l_question.IsTheRightAnswer(MEQuestion.ANSWER_ID._1));

		Assert.True(l_question.IsDifficulty(MEQuestion.DIFFICULTY_t.EASY));
		// IsDifficulty is true when the question's difficulty is among the flags passed.
		Assert.True(l_question.IsDifficulty(MEQuestion.DIFFICULTY_t.EASY | MEQuestion.DIFFICULTY_t.HARD));
		Assert.False(l_question.IsDifficulty(MEQuestion.DIFFICULTY_t.HARD));
		// A question left at its default difficulty matches both DIFFICULTY_ALL and EASY.
		MEQuestion l_any = new MEQuestion();
		Assert.True(l_any.IsDifficulty(MEQuestion.DIFFICULTY_ALL));
		Assert.True(l_any.IsDifficulty(MEQuestion.DIFFICULTY_t.EASY));
	}

	[Fact]
	public void MEQuizz_FindQuestionsFiltersByAuthorAndDifficulty()
	{
		TestGame.Reset();
		MEQuestion l_easyUgc = Question("Anne", MEQuestion.DIFFICULTY_t.EASY, 1, 1, 0, 0);
		MEQuestion l_hardUgc = Question("Paul", MEQuestion.DIFFICULTY_t.HARD, 2, 1, 0, 0);
		MEQuestion l_hardLocal = Question(string.Empty, MEQuestion.DIFFICULTY_t.HARD, 3, 1, 0, 0);
		List<MEQuestion> l_pool = new List<MEQuestion> { l_easyUgc, l_hardUgc, l_hardLocal };

		// With the last argument true only questions with an author are kept. Asking for 5 returns
		// the single match.
		Assert.Equal(new[] { l_easyUgc }, MEQuizz.FindQuestions(l_pool, 5, MEQuestion.DIFFICULTY_t.EASY, MEQuestion.SORTMODE_t.NEW, true));
		// With false only questions with an empty author are kept; no easy one exists, and the
		// result is null rather than empty.
		Assert.Null(MEQuizz.FindQuestions(l_pool, 5, MEQuestion.DIFFICULTY_t.EASY, MEQuestion.SORTMODE_t.NEW, false));
		Assert.Equal(new[] { l_hardLocal }, MEQuizz.FindQuestions(l_pool, 5, MEQuestion.DIFFICULTY_t.HARD, MEQuestion.SORTMODE_t.NEW, false));
		// When nothing matches the difficulty the result is null.
		Assert.Null(MEQuizz.FindQuestions(new List<MEQuestion> { l_easyUgc }, 1, MEQuestion.DIFFICULTY_t.HARD, MEQuestion.SORTMODE_t.NEW, true));
	}

	[Fact]
	public void MEQuizz_FindQuestionsSortModesAndShortPool()
	{
		TestGame.Reset();
		// Totals 4, 10, 7; ratios of answer _1: 0.5, 0.2, 1.
		MEQuestion l_a = Question(string.Empty, MEQuestion.DIFFICULTY_t.EASY, 2, 2, 0, 0);
		MEQuestion l_b = Question(string.Empty, MEQuestion.DIFFICULTY_t.EASY, 2, 8, 0, 0);
		MEQuestion l_c = Question(string.Empty, MEQuestion.DIFFICULTY_t.EASY, 7, 0, 0, 0);
		List<MEQuestion> l_pool = new List<MEQuestion> { l_a, l_b, l_c };

		Assert.Equal(new[] { l_a, l_c }, MEQuizz.FindQuestions(l_pool, 2, MEQuestion.DIFFICULTY_ALL, MEQuestion.SORTMODE_t.NEW));
		// POPULAR takes the largest totals first: b (10), then c (7).
		Assert.Equal(new[] { l_b, l_c }, MEQuizz.FindQuestions(l_pool, 2, MEQuestion.DIFFICULTY_ALL, MEQuestion.SORTMODE_t.POPULAR));
		// RATIO orders by ascending ratio of answer _1: b (0.2), then a (0.5).
		Assert.Equal(new[] { l_b, l_a }, MEQuizz.FindQuestions(l_pool, 2, MEQuestion.DIFFICULTY_ALL, MEQuestion.SORTMODE_t.RATIO));
		// REVERSEDRATIO orders by descending ratio: c, a, b. Asking for 5 from 3 returns all
		// three.
		Assert.Equal(new[] { l_c, l_a, l_b }, MEQuizz.FindQuestions(l_pool, 5, MEQuestion.DIFFICULTY_ALL, MEQuestion.SORTMODE_t.REVERSEDRATIO));

		for (int l_i = 0; l_i < 20; l_i++)
		{
			// RANDOM returns the asked number of distinct questions drawn from the pool.
			List<MEQuestion> l_two = MEQuizz.FindQuestions(l_pool, 2, MEQuestion.DIFFICULTY_ALL, MEQuestion.SORTMODE_t.RANDOM);
			Assert.Equal(2, l_two.Count);
			Assert.NotSame(l_two[0], l_two[1]);
			Assert.Subset(new HashSet<MEQuestion>(l_pool), new HashSet<MEQuestion>(l_two));
		}
		List<MEQuestion> l_all = MEQuizz.FindQuestions(l_pool, 5, MEQuestion.DIFFICULTY_ALL, MEQuestion.SORTMODE_t.RANDOM);
		Assert.Equal(new HashSet<MEQuestion>(l_pool), new HashSet<MEQuestion>(l_all));
		Assert.Equal(3, l_all.Count);
		// The pool passed in keeps its three entries after the draw.
		Assert.Equal(3, l_pool.Count);
	}

	[Fact]
	public void MEQuizz_LoadQuestionsList()
	{
		TestGame.Reset();
		XmlDocument l_doc = MEData.LoadXML(
			"<questions><question id=\"5\" title=\"Capitale ?\" category=\"2\" difficulty=\"HARD\" firstname=\"Anne\" lastname=\"Roy\" author=\"42\">"
			+ "<answer text=\"Paris\" correct=\"true\" count=\"3\"/><answer text=\"Lyon\" correct=\"false\" count=\"1\"/>"
			+ "<answer text=\"Nice\" correct=\"true\" count=\"0\"/><answer text=\"Metz\" correct=\"false\" count=\"2\"/>"
			+ "<help tip=\"Seine\" explanations=\"Depuis 508\"/></question>"
			+ "<question id=\"6\" title=\"Fleuve ?\" category=\"1\" difficulty=\"EASY\" author=\"\">"
			+ "<answer text=\"a\" correct=\"false\" count=\"0\"/><answer text=\"b\" correct=\"true\" count=\"0\"/>"
			+ "<answer text=\"c\" correct=\"false\" count=\"0\"/><answer text=\"d\" correct=\"false\" count=\"0\"/></question></questions>");
		List<MEQuestion> l_list = MEQuizz.LoadQuestionsList(l_doc);

		Assert.Equal(2, l_list.Count);
		MEQuestion l_q = l_list[0];
		Assert.Equal(5, l_q.id);
		Assert.Equal("Capitale ?", l_q.title);
		Assert.Equal("2", l_q.category);
		// The author name joins firstname and lastname with a space; authorId comes from the
		// author attribute.
		Assert.Equal("Anne Roy", l_q.author);
		Assert.Equal("42", l_q.authorId);
		Assert.Equal(MEQuestion.DIFFICULTY_t.HARD, l_q.difficulty);
		Assert.Equal(new[] { "Paris", "Lyon", "Nice", "Metz" }, l_q.answers);
		Assert.Equal(new[] { true, false, true, false }, l_q.rightAnswers);
		// Each answer's count attribute becomes its stat, in answer order.
		Assert.Equal(new[] { 3, 1, 0, 2 }, l_q.stats);
		Assert.Equal("Seine", l_q.help);
		Assert.Equal("Depuis 508", l_q.explanations);

		Assert.Equal(string.Empty, l_list[1].author);
		// An empty author attribute gives an empty name and the id "-1". A question with no help
		// element gets an empty help text.
		Assert.Equal("-1", l_list[1].authorId);
		Assert.Equal(string.Empty, l_list[1].help);
		// An empty questions root gives an empty list, not null.
		Assert.Empty(MEQuizz.LoadQuestionsList(MEData.LoadXML("<questions/>")));
	}

	[Fact]
	public void MEQuizzSequenceInstance_RightWrongAndTimeOver()
	{
		TestGame.Reset();
		// The sequence asks for 3 questions with 2 right needed, and the pool holds exactly 3.
		MEQuizzSequenceInstance l_instance = new MEQuizzSequenceInstance(Sequence(3, 2), Pool(3));
		l_instance.Start();
		Assert.Equal(MEQuizzSequenceInstance.SequenceStatus.WAITING, l_instance.m_status);

		l_instance.countDownValue = 4f;
		Assert.True(l_instance.ValidAnswer(MEQuestion.ANSWER_ID._2));
		// ValidAnswer returns whether the answer was right and resets the countdown to the
		// sequence's 30.
		Assert.Equal(30f, l_instance.countDownValue);
		Assert.True(l_instance.LastAnswerWasRight());
		Assert.False(l_instance.ValidAnswer(MEQuestion.ANSWER_ID._1));
		Assert.False(l_instance.LastAnswerWasRight());
		// After two answers step is 2, the index of the third question.
		Assert.Equal(2, l_instance.step);
		Assert.False(l_instance.IsComplete);

		EngineLoop.RunFor(1f);
		// TimeOver records TIMEOVER and ends the sequence without advancing step.
		l_instance.TimeOver();
		Assert.True(l_instance.IsComplete);
		Assert.Equal(2, l_instance.step);
		Assert.Equal(new[] { MEQuestion.ANSWER_ID._2, MEQuestion.ANSWER_ID._1, MEQuestion.ANSWER_ID.TIMEOVER }, l_instance.playerAnswers);
		Assert.Equal(new[] { AnswerType.GOOD, AnswerType.WRONG, AnswerType.TIME_OUT }, l_instance.playerResults);
		// CompletionTime is measured from Start, 1 s earlier here.
		Assert.Equal(1f, l_instance.CompletionTime);
	}

	[Fact]
	public void MEQuizzSequenceInstance_WinAndLoseThresholds()
	{
		TestGame.Reset();
		MEQuizzSequenceInstance l_win = new MEQuizzSequenceInstance(Sequence(3, 2), Pool(4));
		l_win.Start();
		l_win.ValidAnswer(MEQuestion.ANSWER_ID._2);
		l_win.ValidAnswer(MEQuestion.ANSWER_ID._3);
		l_win.ValidAnswer(MEQuestion.ANSWER_ID._2);
		// Two right out of three meets requestedSuccess 2, so the sequence is won.
		Assert.Equal(MEQuizzSequenceInstance.SequenceStatus.COMPLETED_WIN, l_win.m_status);
		Assert.True(l_win.IsSuccessfull);
		Assert.Equal(2, l_win.score);
		// The points are 2 right answers × 10 plus 100 for the won sequence: 120.
		Assert.Equal(2 * 10 + 100, l_win.scorePoint);

		MEQuizzSequenceInstance l_lose = new MEQuizzSequenceInstance(Sequence(2, 2), Pool(2));
		l_lose.Start();
		l_lose.ValidAnswer(MEQuestion.ANSWER_ID._2);
		l_lose.ValidAnswer(MEQuestion.ANSWER_ID._4);
		Assert.Equal(MEQuizzSequenceInstance.SequenceStatus.COMPLETED_LOOSE, l_lose.m_status);
		Assert.False(l_lose.IsSuccessfull);
		// One right answer of two needed loses, earning only its 10 points with no sequence bonus.
		Assert.Equal(10, l_lose.scorePoint);

		// Fewer questions than the sequence asks for: no instance to play.
		MEQuizzSequenceInstance l_short = new MEQuizzSequenceInstance(Sequence(3, 1), Pool(2));
		Assert.Null(l_short.sequence);
		Assert.Null(l_short.questions);
		// Enough questions, but fewer at the sequence's difficulty: none either.
		MEQuizzSequence l_hard = Sequence(2, 1);
		// The mixed pool holds 3 questions, enough for 2, but only one of them is hard.
		l_hard.difficulty = MEQuestion.DIFFICULTY_t.HARD;
		List<MEQuestion> l_mixed = Pool(2);
		l_mixed.Add(Question(string.Empty, MEQuestion.DIFFICULTY_t.HARD, 0, 0, 0, 0));
		Assert.Null(new MEQuizzSequenceInstance(l_hard, l_mixed).sequence);
	}

	[Fact]
	public void MELogs_CountsActionsAndReachesAchievements()
	{
		TestGame.Reset();
		// The manager is added to the engine object and filled from the achievements resource, so
		// logging can update achievements.
		MEAchievementsManager l_achievements = MEngine.Instance.gameObject.AddComponent<MEAchievementsManager>();
		TextAsset l_data = Resources.Load("achievements", typeof(TextAsset)) as TextAsset;
		l_achievements.m_achievements = MEData.Deserialize<List<MEAchievement>>(l_data.text);
		MELogs l_logs = new MELogs();
		// The counts are read before logging, so the checks are relative to whatever was already
		// logged.
		int l_all = l_logs.GetLogsCount();
		int l_own = l_logs.GetLogsCount("QUIZZ_START_OWN_REGION");

		MELogs.Log("QUIZZ_START_OWN_REGION");
		MELogs.Log("QUIZZ_ANSWER", 2);
		// Logging with an extra string counts the same as logging the action alone.
		MELogs.Log("QUIZZ_START_OWN_REGION", string.Empty);

		Assert.Equal(l_all + 3, l_logs.GetLogsCount());
		Assert.Equal(l_own + 2, l_logs.GetLogsCount("QUIZZ_START_OWN_REGION"));
		// The achievement tied to this action reaches 2 after the two logs of that action.
		Assert.Equal(2, l_achievements.m_achievements.Find(a_a => a_a.action == "QUIZZ_START_OWN_REGION").value);
	}

	/// <summary>
	/// The stats are per answer, A to D. Index 1 is flagged right, so answer _2 (B) is correct.
	/// </summary>
	static MEQuestion Question(string a_author, MEQuestion.DIFFICULTY_t a_difficulty, params int[] a_stats)
	{
		MEQuestion l_question = new MEQuestion { author = a_author, difficulty = a_difficulty, stats = a_stats };
		l_question.answers = new[] { "A", "B", "C", "D" };
		l_question.rightAnswers[1] = true;
		return l_question;
	}

	/// <summary>
	/// Questions whose right answer is _2.
	/// </summary>
	static List<MEQuestion> Pool(int a_count)
	{
		List<MEQuestion> l_pool = new List<MEQuestion>();
		for (int l_i = 0; l_i < a_count; l_i++)
		{
			l_pool.Add(Question(string.Empty, MEQuestion.DIFFICULTY_t.EASY, 0, 0, 0, 0));
		}
		return l_pool;
	}

	/// <summary>
	/// Each right answer is worth 10, a won sequence 100, and the countdown is 30.
	/// </summary>
	static MEQuizzSequence Sequence(int a_questions, int a_requested)
	{
		return new MEQuizzSequence { title = "Test", questionsNumber = a_questions, requestedSuccess = a_requested, scoreByRightAnswer = 10, scoreBySequence = 100, countdown = 30 };
	}
}
