/*
 * Runs a multi-round quiz game. Questions come either from a local list loaded from XML or from a
 * batch downloaded from a server, and each round played becomes one instance built from a round
 * definition. StartQuizz checks the credits and builds the first round. Answers go through
 * ValidateAnswer to the SetAnswer coroutine, and CloseSequence runs when a round completes; it
 * either ends the game through CloseQuizz or leaves TransitionTimeout or NextSequence to follow
 * the success or fail link of the round. When downloading is on, StartQuizz and NextSequence first
 * request questions and park in a WAITINGUGC state, and ReceiveUGC calls them again with the
 * result. Update drives the countdown each frame, and the getters feed the UI and the score.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class MEQuizz : MonoBehaviour 
{
	/// <summary>
	/// READY means m_ugcQuestions holds a batch for the next round to be built. ERRROR makes
	/// StartQuizz and NextSequence skip the download and use m_questions instead.
	/// </summary>
	public enum UGC_STATE { EMPTY = 0, DOWNLOADING, READY, ERRROR }
	public UGC_STATE m_ugcState;
	public enum QUIZZ_PLAYER_ACTIONS {
		NONE = 0, QUIZZ_START, QUIZZ_START_OWN_REGION, QUIZZ_WIN, QUIZZ_ANSWER, QUIZZ_ANSWER_CORRECT, QUIZZ_ANSWER_BAD, QUIZZ_WIN_PERFECT, QUIZZ_WIN_SECONDCHANCE, QUIZZ_FAIL, QUIZZ_SKIP_END }
	/// <summary>
	/// The two WAITINGUGC values record which call ReceiveUGC must resume: StartQuizz for the first
	/// round, NextSequence for a later one.
	/// </summary>
	public enum QUIZZ_STATE { EMPTY = 0, READY_FOR_START, READY_FORNEXTSEQ, PLAYING,WAITINGUGC_FOR_START,WAITINGUGC_FORNEXTSEQ,COMPLETED }
	public QUIZZ_STATE m_state;

	public string m_answerMessageRight = "C'est la bonne réponse !";
	public string m_answerMessageFalse = "Mauvaise réponse";

	/// <summary>
	/// m_sequences holds the round definitions, indexed by the successNextSequenceId and
	/// failNextSequenceId links. m_sequencesInstances holds one instance per round of the current
	/// game, in play order.
	/// </summary>
	public List<MEQuestion>  m_questions = new List<MEQuestion>();	
	public List<MEQuizzSequence> m_sequences = new List<MEQuizzSequence>();
	public List<MEQuizzSequenceInstance> m_sequencesInstances = new List<MEQuizzSequenceInstance>();
	public List<MEQuestion> m_ugcQuestions;
	/// <summary>
	/// Returns null when m_sequenceId is outside the list, for example after Reset empties it.
	/// CloseSequence, NextSequence, ValidateAnswer, Score and StopTime read it without a check, so
	/// a round must exist before they are called.
	/// </summary>
	public MEQuizzSequenceInstance CurrentQuizz
	{
		get
		{
			if (m_sequenceId >= 0 && m_sequenceId < m_sequencesInstances.Count) return m_sequencesInstances[m_sequenceId];
			return null;
		}
	}
	/// <summary>
	/// Index into m_sequences of the round each game starts with.
	/// </summary>
	public int m_startSequence;
	/// <summary>
	/// Index into m_sequencesInstances, not m_sequences: it counts the rounds played in this game,
	/// and the analytics labels are derived from it.
	/// </summary>
	public int m_sequenceId;
	/// <summary>
	/// Cache keyed by author id. A null value marks a load that has started but not finished.
	/// </summary>
	public Dictionary<string,Texture> m_authorTextures = new Dictionary<string, Texture>();
	public TextAsset m_textAsset;
	public FranceRegion m_region;
	/// <summary>
	/// CheckMoney compares the balance to this value. StartQuizz deducts it when it builds the
	/// first round from a downloaded batch.
	/// </summary>
	public int m_quizzStartCost;

	protected bool m_isComplete;
	public bool IsComplete{
		get{return m_isComplete;}
	}
	
	/// <summary>
	/// CloseQuizz calls this only for players who are not in guest mode.
	/// </summary>
	protected System.Action m_endQuizzCallback;

	public AudioClip m_bancoSound;
	public AudioClip m_superBancoSound;
	public AudioClip m_startQuizz;	
	public List<AudioClip> m_startAudioQuizz;
	public List<AudioClip> m_endAudioQuizz;
	public List<AudioClip> m_winAudioQuizz;
	public List<AudioClip> m_looseAudioQuizz;

	public List<AudioClip> m_defaultRightAnswerAudio;
	public List<AudioClip> m_defaultWrongAnswerAudio;

	public AudioClip m_timerTick;
	public AudioClip m_finalTick;
	/// <summary>
	/// Set when the final tick is queued at zero and cleared when it has finished or the round
	/// closes. While it is set, the regular tick does not play.
	/// </summary>
	private bool m_finalTickPlayed;
	/// <summary>
	/// Countdown value at the last regular tick; Update compares against it to space the ticks.
	/// </summary>
	protected float m_timerLastPlayed;

	/// <summary>
	/// When true, rounds are built from server questions. DownloadUGC and ReceiveUGC set it back to
	/// true after a failed load.
	/// </summary>
	public bool m_downloadUGC;
	public bool m_saveUGC;

	/// <summary>
	/// With m_delayedAnswer set, the answer resolves after m_delayAnswer seconds, or after half
	/// that time for a right answer.
	/// </summary>
	public bool m_delayedAnswer;
	public float m_delayAnswer;

	public void SetEndQuizzCB(System.Action a_action)
	{
		m_endQuizzCallback = a_action;
	}

	public void SetRegion(FranceRegion a_region)
	{
		m_region = a_region;
	}

	#region Quizz
	/// <summary>
	/// With DIFFICULTY_ALL the whole list is counted, including questions that have an author,
	/// which FindQuestions excludes by default.
	/// </summary>
	public int GetQuestionCount(MEQuestion.DIFFICULTY_t a_difficulty = MEQuestion.DIFFICULTY_ALL)
	{
		if(a_difficulty==MEQuestion.DIFFICULTY_ALL)
		{
			return m_questions.Count;
		}

		List<MEQuestion> questions = m_questions.FindAll( delegate(MEQuestion a_question)
		{
			return a_question.IsDifficulty(a_difficulty);
		});

		return questions.Count;
	}
	
	/// <summary>
	/// Asks for exactly one match and returns null when the search returns nothing. With a_allowUGC
	/// left false, questions with an author are never returned.
	/// </summary>
	public MEQuestion FindQuestion(MEQuestion.DIFFICULTY_t a_difficulty, MEQuestion.SORTMODE_t a_sortMode = MEQuestion.SORTMODE_t.RANDOM)
	{
		List<MEQuestion> l_questions = null;
		l_questions = FindQuestions(1,a_difficulty,a_sortMode);
		
		if (l_questions != null && l_questions.Count == 1)
			return l_questions[0];
		
		return null;
	}
	
	/// <summary>
	/// Searches the local list m_questions.
	/// </summary>
	public List<MEQuestion> FindQuestions(int a_number = 1, MEQuestion.DIFFICULTY_t a_difficulty = MEQuestion.DIFFICULTY_ALL, MEQuestion.SORTMODE_t a_sortMode = MEQuestion.SORTMODE_t.RANDOM, bool a_allowUGC = false)
	{
		return FindQuestions(m_questions, a_number,a_difficulty,a_sortMode,a_allowUGC);
	}

	/// <summary>
	/// Returns null when nothing matches, otherwise at most a_number questions. A question passes
	/// when it matches the difficulty and either has no author or a_allowUGC is true. With the
	/// default a_allowUGC of false, only questions with no author are returned.
	/// </summary>
	public static List<MEQuestion> FindQuestions(List<MEQuestion> a_questions, int a_number = 1, MEQuestion.DIFFICULTY_t a_difficulty = MEQuestion.DIFFICULTY_ALL, MEQuestion.SORTMODE_t a_sortMode = MEQuestion.SORTMODE_t.RANDOM, bool a_allowUGC = false)
	{
		List<MEQuestion> l_foundQuestions = a_questions.FindAll(

		delegate(MEQuestion a_question)
			{
				return a_question.IsDifficulty(a_difficulty) && (a_allowUGC || a_question.author==string.Empty);
			}

		);
				
		if (l_foundQuestions.Count == 0)
		{
			MEConsole.Log("No question found with parameters " + a_difficulty, false);
			return null;
		}

		// NEW and POPULAR both sort with CompareByStatsTotal, in opposite orders, and RATIO and
		// REVERSEDRATIO do the same with CompareByStatsRatio. The GetRange below then keeps the
		// first a_number questions.
		switch (a_sortMode)	
		{
			case MEQuestion.SORTMODE_t.NEW:
				l_foundQuestions.Sort(MEQuestion.CompareByStatsTotal);				
			break;
			
			case MEQuestion.SORTMODE_t.POPULAR:
				// plus posée a l'instant T
				// trier les question par nombre de réponses
				l_foundQuestions.Sort(MEQuestion.CompareByStatsTotal);
				l_foundQuestions.Reverse();
			break;
			
			case MEQuestion.SORTMODE_t.RANDOM:
				// trier les questions aléatoirement
				List<MEQuestion> result = new List<MEQuestion>();
				// Draws without replacement: each pick is removed from the candidates. The loop
				// therefore stops after a_number picks or when the pool is empty. For example, 5
				// matches and a_number 3 give 3 distinct questions.
				for (int i=0; i<a_number && l_foundQuestions.Count > 0; ++i)
				{
					int index = UnityEngine.Random.Range(0,l_foundQuestions.Count);
					if(!result.Contains(l_foundQuestions[index]))
					{
						result.Add(l_foundQuestions[index]);
					}

                    l_foundQuestions.RemoveAt(index);
				}

                l_foundQuestions = result;
				 
			break;

			case MEQuestion.SORTMODE_t.RATIO:
				l_foundQuestions.Sort(MEQuestion.CompareByStatsRatio);
			break;

			case MEQuestion.SORTMODE_t.REVERSEDRATIO:
				l_foundQuestions.Sort(MEQuestion.CompareByStatsRatio);
				l_foundQuestions.Reverse();
			break;
			
		}
		
		// Clamps the count so GetRange stays in bounds. For example, asking for 10 questions with
		// 4 matches logs the warning and returns 4.
		if (a_number > l_foundQuestions.Count)
		{
			MEConsole.Log("[MEQuizz] WARNING : not enough questions in the database to fill the request", true);
			a_number = l_foundQuestions.Count;
		}
		
		return l_foundQuestions.GetRange(0, a_number);
	}

	/// <summary>
	/// Returns false without spending anything. The popup and the transition lock happen only when
	/// a_displayPopup is true, and the lock also needs a_lockMenu.
	/// </summary>
	public bool CheckMoney(bool a_displayPopup = false, bool a_lockMenu = true)
	{
		if (MEMoney.getMoney() < m_quizzStartCost)
		{
			if (a_displayPopup)
			{
				MEMenu.Instance.ShowPopupTransition(MEMenu.GetPage("Achat credits"), "Pas assez de crédits disponibles !");
				MEConsole.Log("[MEQuizz] Not enough money", true);
				if (a_lockMenu)
					MEMenu.BlockPageTransitions();
			}
			return false;
		}
		
		return true;
	}
	
	#endregion

	/// <summary>
	/// Clears the state and the rounds. m_isComplete and m_ugcQuestions are not touched.
	/// </summary>
	public void Reset()
	{
		m_state = QUIZZ_STATE.EMPTY;
		m_ugcState = UGC_STATE.EMPTY;
		
		m_sequencesInstances.Clear();
	}

	/// <summary>
	/// CloseQuizz flips this each time it runs, so the interstitial ad shows on every other game
	/// end, starting with the first.
	/// </summary>
	bool displayChartBoost = true;

	#region Actions
	/// <summary>
	/// Can run twice for one game: once to start the download, and again from ReceiveUGC when the
	/// batch arrives or fails. CheckMoney runs on each call.
	/// </summary>
	public void StartQuizz()
	{
		if(!CheckMoney(true,true))
		{
			return;
		}

		// Resets the per-game data, so a second call after a download rebuilds the first round
		// from scratch.
		m_isComplete = false;
		m_sequenceId = 0;
		m_sequencesInstances.Clear();
		
		if (m_downloadUGC && m_ugcState != UGC_STATE.ERRROR)
		{
			if (m_ugcState == UGC_STATE.READY)
			{
				// The ready batch is used for the first round and the cost is taken. ClearUGC then
				// resets the download state so the next round requests a fresh batch.
				m_sequencesInstances.Add(new MEQuizzSequenceInstance(m_sequences[m_startSequence], m_ugcQuestions));
				m_state = QUIZZ_STATE.READY_FOR_START;
				MEMoney.Instance.spendMoney(m_quizzStartCost);
				ClearUGC();
			}
			else
			{
				// Requests as many questions as the first round needs, at its difficulty.
				// ReceiveUGC sees WAITINGUGC_FOR_START and calls StartQuizz again.
				DownloadUGC(m_sequences[m_startSequence].questionsNumber, m_sequences[m_startSequence].difficulty);
				m_state = QUIZZ_STATE.WAITINGUGC_FOR_START;
			}
		}
		else
		{
			m_sequencesInstances.Add( new MEQuizzSequenceInstance(m_sequences[m_startSequence],m_questions) );
			// An instance refused for too few questions has no sequence; the game does not start.
			m_state = CurrentQuizz.sequence != null ? QUIZZ_STATE.READY_FOR_START : QUIZZ_STATE.EMPTY;
		}

	    // Skipped while waiting for a download and when the round was refused, so logging, audio
	    // and Start run only once a round exists.
	    if (m_state == QUIZZ_STATE.READY_FOR_START)
		{
			MEConsole.Log("Start quizz ",true);			
			MELogs.Log(QUIZZ_PLAYER_ACTIONS.QUIZZ_START.ToString(), (int)m_region, false);

			// Enum.Parse throws when the profile region is not the name of a FranceRegion member.
			if (MEProfile.Region != string.Empty && (int)m_region == (int)Enum.Parse(typeof(FranceRegion), MEProfile.Region))
			{
				MELogs.Log(QUIZZ_PLAYER_ACTIONS.QUIZZ_START_OWN_REGION.ToString(), string.Empty, false);
			}
			// Notification popups stay off during play until CloseQuizz allows them again.
			MEMenu.DisallowPopUpType(MEPopupType.Notif);

			Background1000e background = FindObjectOfType(typeof(Background1000e)) as Background1000e;
			if(background != null)
			{
				background.SetRegion(m_region);
			}

			if (m_startAudioQuizz!=null && m_startAudioQuizz.Count > 0)
				MESound.PlayQueuedRandom(m_startAudioQuizz);
			
			CurrentQuizz.Start();
			SendXitiQuestion();
		}
				
		// Runs whether or not a round started, including on the call that only begins a download.
		MEStats<GameStats>.Instance.startGame();
		MEMoney.Instance.updateMoney();
	}
	/// <summary>
	/// Sends a presentation page hit for the coming step, then schedules DelayedTransition. The
	/// step index is 1 when the state is EMPTY, otherwise m_sequenceId + 2, or + 3 above 1. For
	/// example, id 0 gives 2, id 2 gives 5 labelled Banco, and id 3 gives 6 labelled SuperBanco.
	/// </summary>
	public void TransitionTimeout(float a_secondTimeout)
	{
		int index = m_state == QUIZZ_STATE.EMPTY ? 1 : m_sequenceId + (m_sequenceId > 1 ? 3 : 2);
		string eventText = "Etape_" + index;

		if(m_state != QUIZZ_STATE.EMPTY)
		{
			if(m_sequenceId == 2)
			{
				eventText = "Banco";
			}
			else if(m_sequenceId == 3)
			{
				eventText = "SuperBanco";
			}
		}

		Debug.Log("Jeu::" + index + "_-_" + eventText + "::0_-_Presentation::0_-_Presentation");
		Main1000e.XitiSendHitPage("Jeu::" + index + "_-_" + eventText + "::0_-_Presentation::0_-_Presentation");

		// Started by name so that the StopCoroutine("DelayedTransition") calls in CloseSequence
		// and NextSequence can cancel it; Unity stops coroutines by name only when they were
		// started that way.
		StartCoroutine("DelayedTransition", a_secondTimeout);
	}
	/// <summary>
	/// After the wait it starts a new game when there is no round or the game is over. It advances
	/// only when the current round is complete, and otherwise does nothing.
	/// </summary>
	private IEnumerator DelayedTransition(float a_secondTimeout)
	{			
		yield return new WaitForSeconds(a_secondTimeout);
		
		if (CurrentQuizz == null || IsComplete)
			StartQuizz();
		else if (CurrentQuizz.IsComplete)
			NextSequence();
	}

	/// <summary>
	/// Called from SetAnswer or Update once the current round is complete. It records the end time,
	/// plays sounds, sends the win or loss page hit and navigates. It ends the whole game only when
	/// the link for the outcome is -1.
	/// </summary>
	protected void CloseSequence()
	{	
		Debug.Log("|||||||||||||||||||CLOSING SEQUENCE||||||||||||||||||");

		StopCoroutine("DelayedTransition");
		
		m_finalTickPlayed = false;
		
		CurrentQuizz.endTime = Time.time;
		
		if (CurrentQuizz.IsSuccessfull)
		{
			// Win hits are sent only from the third round on. Id 2 gives "Jeu::4_-_Fin_Etapes", id
			// 3 gives 5 with Banco, and id 4 gives 6 with SuperBanco.
			if(m_sequenceId >= 2)
			{
				string eventText = "Fin_Etapes";

				if(m_sequenceId == 3)
				{
					eventText = "Banco";
				}
				else if(m_sequenceId == 4)
				{
					eventText = "SuperBanco";
				}

				Debug.Log("Jeu::" + (m_sequenceId + 2) + "_-_" + eventText + "::Gagne::Gagne");
				Main1000e.XitiSendHitPage("Jeu::" + (m_sequenceId + 2) + "_-_" + eventText + "::Gagne::Gagne");
			}

			if (CurrentQuizz.sequence.winSequenceSounds != null && CurrentQuizz.sequence.winSequenceSounds.Count > 0)
				MESound.PlayQueuedRandom(CurrentQuizz.sequence.winSequenceSounds);

			// Successor ids 3 and 4 queue the banco sounds, which announce the round that follows
			// this win.
			if(CurrentQuizz.sequence.successNextSequenceId == 3)
			{
				MESound.PlayQueued(m_bancoSound,false);
				MEConsole.Log("banco sound queued",true);
			}

			if(CurrentQuizz.sequence.successNextSequenceId == 4)
			{
				MESound.PlayQueued(m_superBancoSound,false);
				MEConsole.Log("super banco sound queued",true);
			}

			// A -1 link means there is no following round. CloseQuizz ends the game, and the
			// success page below is still shown afterwards.
			if (CurrentQuizz.sequence.successNextSequenceId == -1)
				CloseQuizz();
			
			if (CurrentQuizz.sequence.successPage != null)
				MEMenu.GotoPage(CurrentQuizz.sequence.successPage);

			
		} 
		else
		{		
			string eventText = "Fin_Etapes";
			
			if(m_sequenceId == 3)
			{
				eventText = "Banco";
			}
			else if(m_sequenceId == 4)
			{
				eventText = "SuperBanco";
			}
		
			// Loss hits use step 4 for every id below 3, and id + 2 from 3 on.
			Debug.Log("Jeu::" + (m_sequenceId >= 3 ? (m_sequenceId+2).ToString() : "4") + "_-_" + eventText + "::Perdu::Perdu");
			Main1000e.XitiSendHitPage("Jeu::" + (m_sequenceId >= 3 ? (m_sequenceId+2).ToString() : "4") + "_-_" + eventText + "::Perdu::Perdu");

			if (CurrentQuizz.sequence.looseSequenceSounds != null && CurrentQuizz.sequence.looseSequenceSounds.Count > 0)
				MESound.PlayQueuedRandom(CurrentQuizz.sequence.looseSequenceSounds);
			
			if(CurrentQuizz.sequence.failNextSequenceId == -1)
				CloseQuizz();
			
			if (CurrentQuizz.sequence.failPage != null)
				MEMenu.GotoPage(CurrentQuizz.sequence.failPage);
		}
		
		// The ads module receives the success link and the outcome, whichever branch ran.
		MEAds.setBancoValue(CurrentQuizz.sequence.successNextSequenceId, CurrentQuizz.IsSuccessfull);

		// Forces the next NextSequence to request a fresh batch when downloading is on.
		m_ugcState = UGC_STATE.EMPTY;
	}

	/// <summary>
	/// Follows the success or fail link of the completed round. With downloading on, it may only
	/// start a request and return; ReceiveUGC then calls it again. The round is not counted
	/// (m_sequenceId++) until its instance is added.
	/// </summary>
	public void NextSequence()
	{
		// Cancels a pending DelayedTransition, so the same round is not advanced twice.
		StopCoroutine("DelayedTransition");
		if (CurrentQuizz.IsSuccessfull) 
		{
			// A link of -1 or one outside m_sequences leaves the state unchanged, and no round is
			// added.
			if (CurrentQuizz.sequence.successNextSequenceId >= 0 && CurrentQuizz.sequence.successNextSequenceId < m_sequences.Count)
			{

				Debug.LogWarning("Next step = "+m_ugcState);
				Debug.LogWarning("Quizz state = "+m_state);
				if (m_downloadUGC && m_ugcState != UGC_STATE.ERRROR)
				{
					if (m_ugcState==UGC_STATE.READY)
					{
						m_sequencesInstances.Add(new MEQuizzSequenceInstance(m_sequences[CurrentQuizz.sequence.successNextSequenceId], m_ugcQuestions));
						// After the increment, CurrentQuizz refers to the instance just added.
						m_sequenceId++;
						m_state = QUIZZ_STATE.READY_FORNEXTSEQ;
					}
					else
					{
						DownloadUGC(m_sequences[CurrentQuizz.sequence.successNextSequenceId].questionsNumber, m_sequences[CurrentQuizz.sequence.successNextSequenceId].difficulty);
						m_state = QUIZZ_STATE.WAITINGUGC_FORNEXTSEQ;
					}
				}
				else
				{
					m_sequencesInstances.Add(new MEQuizzSequenceInstance(m_sequences[CurrentQuizz.sequence.successNextSequenceId],m_questions  ) );
					m_sequenceId++;
					m_state = CurrentQuizz.sequence != null ? QUIZZ_STATE.READY_FORNEXTSEQ : QUIZZ_STATE.EMPTY;
				}
				Debug.LogWarning("Quizz state after = "+m_state);
			}

			// CurrentQuizz already refers to the new round here. This step is skipped while the
			// download is still pending, and when the new round was refused.
			if (m_state == QUIZZ_STATE.READY_FORNEXTSEQ && CurrentQuizz.sequence.quizzPage != null)
			{
				MEMenu.GotoPage(CurrentQuizz.sequence.quizzPage);
				CurrentQuizz.m_status = MEQuizzSequenceInstance.SequenceStatus.WAITING;
				CurrentQuizz.Start();
				SendXitiQuestion();
			}
		}
		else
		{
			// Shows the fail page before any new round is built.
			if (CurrentQuizz.sequence.failPage != null)
				MEMenu.GotoPage(CurrentQuizz.sequence.failPage);
			// next sequence
			if (CurrentQuizz.sequence.failNextSequenceId >= 0 && CurrentQuizz.sequence.failNextSequenceId < m_sequences.Count)
			{				
				// Unlike the success branch, this one sets neither READY_FORNEXTSEQ nor calls
				// Start on the added round.
				if (m_downloadUGC && m_ugcState != UGC_STATE.ERRROR)
				{
					if (m_ugcState == UGC_STATE.READY)
					{
						m_sequencesInstances.Add( new MEQuizzSequenceInstance(m_sequences[CurrentQuizz.sequence.failNextSequenceId],m_ugcQuestions) );
						m_sequenceId++;
					}
					else
					{
						DownloadUGC(m_sequences[CurrentQuizz.sequence.failNextSequenceId].questionsNumber, m_sequences[CurrentQuizz.sequence.failNextSequenceId].difficulty);
						m_state = QUIZZ_STATE.WAITINGUGC_FORNEXTSEQ;
					}
				}
				else
				{
					m_sequencesInstances.Add( new MEQuizzSequenceInstance(m_sequences[CurrentQuizz.sequence.failNextSequenceId],m_questions) );
					m_sequenceId++;
				}
			}
			else
			{
				// No fail link: the game state returns to EMPTY.
				m_state = QUIZZ_STATE.EMPTY;
			}
		}
	}

	/// <summary>
	/// Ends the whole game. It logs the result, pays guest players and ends their stats session,
	/// and otherwise sends stats and calls the end callback.
	/// </summary>
	public void CloseQuizz(QUIZZ_PLAYER_ACTIONS a_forceState = QUIZZ_PLAYER_ACTIONS.NONE)
	{
		Debug.Log("|||||||||||||||||||CLOSING QUIZZ||||||||||||||||||");

		// The ad shows on alternating calls; see displayChartBoost.
		if(displayChartBoost)
		{
			MEAds.DisplayChartBoost(ChartBoost.ChartBoostType.Interstitial);
		}

		displayChartBoost = !displayChartBoost;

		MEMenu.AllowPopUpType(MEPopupType.Notif);

		// The outcome is judged by the last round only. It counts as perfect when every round
		// instance succeeded, and as second chance otherwise.
		if (CurrentQuizz != null && CurrentQuizz.IsSuccessfull)
		{
			MESound.PlayRandom(m_winAudioQuizz);
			Debug.LogWarning("Win "+m_region+" ("+(int)m_region+")");
			MELogs.Log(QUIZZ_PLAYER_ACTIONS.QUIZZ_WIN.ToString(), (int)m_region, false);
			// if all sequence were successful
			bool l_allWon = true;
			foreach (MEQuizzSequenceInstance l_seq in m_sequencesInstances)
				l_allWon &= l_seq.IsSuccessfull;
			if (l_allWon)
				MELogs.Log(QUIZZ_PLAYER_ACTIONS.QUIZZ_WIN_PERFECT.ToString(), string.Empty, false);
			else
				MELogs.Log(QUIZZ_PLAYER_ACTIONS.QUIZZ_WIN_SECONDCHANCE.ToString(), string.Empty, false);
			
			MEAvatar.Play(AVATAR_ANIMS_t.HAPPY);
		}
		else
		{			
			MESound.PlayRandom(m_looseAudioQuizz);
			// A forced QUIZZ_SKIP_END refreshes the money and logs itself. Any other forced value,
			// such as the QUIZZ_FAIL passed after a download error, logs nothing here.
			if (a_forceState != QUIZZ_PLAYER_ACTIONS.NONE)
			{
				if(a_forceState == QUIZZ_PLAYER_ACTIONS.QUIZZ_SKIP_END)
				{
					MEMoney.Instance.updateMoney();
					MELogs.Log(a_forceState.ToString(), string.Empty, false);
				}
			}
			else
				MELogs.Log(QUIZZ_PLAYER_ACTIONS.QUIZZ_FAIL.ToString(), string.Empty, false);
			MEAvatar.Play(AVATAR_ANIMS_t.SAD);

			
		}
		if (m_endAudioQuizz!=null && m_endAudioQuizz.Count > 0)
		{
			Debug.LogWarning("Play audio end quizz");
			MESound.PlayQueuedRandom(m_endAudioQuizz);
		}

		m_state = QUIZZ_STATE.EMPTY;		
		m_ugcState = UGC_STATE.EMPTY;
		m_isComplete = true;

		if(Main1000e.m_guestMode)
		{
			// GetScorePoint returns the total as a decimal string, so int.Parse turns it back into
			// the same number.
			MEMoney.Instance.AddMoney(int.Parse(GetScorePoint()), true);
			MEStats<GameStats>.Instance.getGameStatsConf().endGameSession();
		}
		else
		{
			MEStats<GameStats>.Instance.sendStatsRequest(null);

			if (m_endQuizzCallback!=null)
				m_endQuizzCallback();
		}
	}

	/// <summary>
	/// Gives audio and avatar feedback at once; the answer is recorded later by SetAnswer, after
	/// the delay or immediately.
	/// </summary>
	public void ValidateAnswer(MEQuestion.ANSWER_ID a_id)
	{
		if (CurrentQuizz.CurQuestion.IsTheRightAnswer(a_id))
		{
			if (m_defaultRightAnswerAudio!=null && m_defaultRightAnswerAudio.Count > 0)
				MESound.PlayQueuedRandom(m_defaultRightAnswerAudio);
			MEAvatar.Play(AVATAR_ANIMS_t.HAPPY);
		}
		else
		{
			if (m_defaultWrongAnswerAudio!=null && m_defaultWrongAnswerAudio.Count > 0)
				MESound.PlayQueuedRandom(m_defaultWrongAnswerAudio);
			MEAvatar.Play(AVATAR_ANIMS_t.SAD);
		}
		
		if (m_delayedAnswer)
		{
			// DELAYED_ANSWER together with delayedAnswer makes GetAnswerState color the chosen
			// answer and the right answer while the player waits.
			CurrentQuizz.m_status = MEQuizzSequenceInstance.SequenceStatus.DELAYED_ANSWER;
			CurrentQuizz.delayedAnswer=a_id;

			if(CurrentQuizz.CurQuestion.IsTheRightAnswer(a_id))
			{
				// For example, with m_delayAnswer at 2, a right answer resolves after 1 second and
				// a wrong one after 2.
				StartCoroutine(SetAnswer(a_id, m_delayAnswer / 2.0f));
			}
			else
			{
				StartCoroutine(SetAnswer(a_id, m_delayAnswer));
			}
		}
		else
		{
			StartCoroutine(SetAnswer(a_id));
		}
	}
	
	private IEnumerator SetAnswer(MEQuestion.ANSWER_ID a_id, float a_delay = 0)
	{		
		// Inputs are locked for the delay plus 0.1 s, so no second answer arrives before this one
		// is recorded. With no delay, the coroutine never yields and finishes inside
		// StartCoroutine.
		MEMenu.LockInputs(a_delay + 0.1f);
		if (a_delay > 0)
		    yield return new WaitForSeconds(a_delay);
		
		MELogs.Log(MEQuizz.QUIZZ_PLAYER_ACTIONS.QUIZZ_ANSWER.ToString(), CurrentQuizz.sequence.category, false); // Tag stats : category
		// ValidAnswer records the answer on the round. The result is logged under the category of
		// the round.
		if (CurrentQuizz.ValidAnswer(a_id))
			MELogs.Log(MEQuizz.QUIZZ_PLAYER_ACTIONS.QUIZZ_ANSWER_CORRECT.ToString(), CurrentQuizz.sequence.category, false); // Tag stats : category
		else
			MELogs.Log(MEQuizz.QUIZZ_PLAYER_ACTIONS.QUIZZ_ANSWER_BAD.ToString(), CurrentQuizz.sequence.category, false); // Tag stats : category
		
		// A completed round is closed; otherwise the page hit for the next question is sent.
		if (CurrentQuizz.IsComplete)
			CloseSequence();
		else
			SendXitiQuestion();
	}
	
	/// <summary>
	/// Acts only when the round has a fail link and the second chance costs nothing. It only
	/// navigates to the quiz page of the current round and builds no new round.
	/// </summary>
	public void StartSecondChance()
	{
		if (SequenceHasFailSequence() && CurrentQuizz.sequence.secondChanceCost == 0)
		{
			MEConsole.Log("[MEQuizz] Launch second chance sequence", false);
			MEMenu.GotoPage(CurrentQuizz.sequence.quizzPage);
		}
	}
	#endregion


	#region StringGetters
	/// <summary>
	/// During a delayed reveal, or while time is stopped, the right answer gets its good style. The
	/// picked wrong answer gets its wrong style only during a delayed reveal. Styles are looked up
	/// as written: _3 uses the Quiz_Answer_2 names and _2 uses Quiz_Answer_3.
	/// </summary>
	public GUIStyle GetAnswerState(MEQuestion.ANSWER_ID a_id)
	{
		if (CurrentQuizz != null && (CurrentQuizz.m_status == MEQuizzSequenceInstance.SequenceStatus.DELAYED_ANSWER || CurrentQuizz.stoppedTime))
		{
			switch (a_id)
			{
				case MEQuestion.ANSWER_ID._1:					
					if(CurrentQuizz.CurQuestion.IsTheRightAnswer(a_id))
						return MEMenu.GUISkin.GetStyle("Quizz Answer True");					
					else if (CurrentQuizz.delayedAnswer == a_id && CurrentQuizz.m_status == MEQuizzSequenceInstance.SequenceStatus.DELAYED_ANSWER)
						return MEMenu.GUISkin.GetStyle("Quizz Answer False");
					return MEMenu.GUISkin.GetStyle("Quizz Answer");
				
				case MEQuestion.ANSWER_ID._3:				
					if(CurrentQuizz.CurQuestion.IsTheRightAnswer(a_id))
						return MEMenu.GUISkin.GetStyle("Quiz_Answer_2_good");					
					else if (CurrentQuizz.delayedAnswer == a_id && CurrentQuizz.m_status == MEQuizzSequenceInstance.SequenceStatus.DELAYED_ANSWER)
						return MEMenu.GUISkin.GetStyle("Quiz_Answer_2_wrong");
					return MEMenu.GUISkin.GetStyle("Quiz_Answer_2");
					
				case MEQuestion.ANSWER_ID._2:					
					if(CurrentQuizz.CurQuestion.IsTheRightAnswer(a_id))
						return MEMenu.GUISkin.GetStyle("Quiz_Answer_3_good");					
					else if (CurrentQuizz.delayedAnswer == a_id && CurrentQuizz.m_status == MEQuizzSequenceInstance.SequenceStatus.DELAYED_ANSWER)
						return MEMenu.GUISkin.GetStyle("Quiz_Answer_3_wrong");
					return MEMenu.GUISkin.GetStyle("Quiz_Answer_3");
					
				case MEQuestion.ANSWER_ID._4:					
					if(CurrentQuizz.CurQuestion.IsTheRightAnswer(a_id))
						return MEMenu.GUISkin.GetStyle("Quiz_Answer_4_good");					
					else if (CurrentQuizz.delayedAnswer == a_id && CurrentQuizz.m_status == MEQuizzSequenceInstance.SequenceStatus.DELAYED_ANSWER)
						return MEMenu.GUISkin.GetStyle("Quiz_Answer_4_wrong");
					return MEMenu.GUISkin.GetStyle("Quiz_Answer_4");
			}
		}
		
		// Neutral styles, used outside the reveal states.
		switch (a_id)
		{
			case MEQuestion.ANSWER_ID._1:
				return MEMenu.GUISkin.GetStyle("Quizz Answer");

			case MEQuestion.ANSWER_ID._3:
				return MEMenu.GUISkin.GetStyle("Quiz_Answer_2");

			case MEQuestion.ANSWER_ID._2:
				return MEMenu.GUISkin.GetStyle("Quiz_Answer_3");

			case MEQuestion.ANSWER_ID._4:
				return MEMenu.GUISkin.GetStyle("Quiz_Answer_4");
		}
		return MEMenu.GUISkin.GetStyle("Quizz Answer");
	}

	public string GetQuestionTitle()
	{
		if (CurrentQuizz != null)
			return CurrentQuizz.CurQuestion.title;
		return string.Empty;
	}
	
	public string GetAnswer(MEQuestion.ANSWER_ID a_id)
	{
		// Indexes the answers by the integer value of the enum.
		if (CurrentQuizz != null)
			return CurrentQuizz.CurQuestion.answers[(int)a_id];
		return string.Empty;
	}
	
	public Texture	GetTexture(MEQuestion.ANSWER_ID a_id)
	{
		if (CurrentQuizz != null)
			return CurrentQuizz.GetAnswerPic(a_id);
		return null;
	}
	
	public bool	LastAnswerWasRight()
	{
		if (CurrentQuizz != null)
			return CurrentQuizz.LastAnswerWasRight();
		return false;
	}
	
	public string GetLastAnswer()
	{
		// Reads the previous question, so this gives the right answer text after an answer has
		// moved the round on.
		if (CurrentQuizz != null)
			return CurrentQuizz.LastQuestion.RightAnswerText;
		return string.Empty;
	}
	
	public string GetCurrentSequenceStatus()
	{
		if (CurrentQuizz != null)
			return CurrentQuizz.m_status.ToString();
		return "empty";
	}
	
	public string GetQuestionAuthor()
	{
		if (CurrentQuizz != null && CurrentQuizz.CurQuestion != null) {
			// Trims the stored author in place. A blank author yields an empty string, while
			// "Anonymous" is returned only when there is no round or question.
			CurrentQuizz.CurQuestion.author = CurrentQuizz.CurQuestion.author.Trim();
			return CurrentQuizz.CurQuestion.author != string.Empty ? "Question de " + CurrentQuizz.CurQuestion.author : string.Empty;
		}
		return "Anonymous";
	}
	
	/// <summary>
	/// Uses id "-1" when there is no question. The first request for an id stores a null
	/// placeholder and starts loadTexture, so this returns null until the load has finished. The
	/// placeholder stops repeated calls from starting duplicate loads.
	/// </summary>
	public Texture GetQuestionAuthorTexture()
	{	
		string id = "-1";
		if(CurrentQuizz != null && CurrentQuizz.CurQuestion != null)
		{
			id = CurrentQuizz.CurQuestion.authorId;
		}
		
		Texture texture = null; 
		
		if(m_authorTextures.ContainsKey(id))
		{
			texture = m_authorTextures[id]; 
		}
		else
		{
			m_authorTextures.Add(id, null);
			StartCoroutine(loadTexture(id));
		}
		
		return texture;
	}
	
	/// <summary>
	/// "-1" loads a fixed local icon. Numeric ids of 7 and up are fetched from the server avatar
	/// URL, ids 0 to 6 use the local avatar_N, and any other negative or non-numeric id uses
	/// avatar_0. For example, "3" loads avatar_3.
	/// </summary>
	public IEnumerator loadTexture(string id)
	{
		if(id == "-1")
		{
			Texture localTexture = Resources.Load("Textures/Avatar/icons/paul-martin", typeof(Texture)) as Texture;
			m_authorTextures[id] = localTexture;
		}
		else
		{
			int authorId = 0;
			if(int.TryParse(id, out authorId))
			{
				// Image de la db ou image en local
				if(authorId >= 7)
				{
					WWW www = new WWW(Main1000e.GetUrlAvatar(id));
					yield return www;
					m_authorTextures[id] = www.texture;
				}
				else if(authorId >= 0)
				{
					Texture localTexture = Resources.Load("Textures/Avatar/icons/avatar_" + authorId, typeof(Texture)) as Texture;
					m_authorTextures[id] = localTexture;
				}
				// Avatar par defaut (0)
				else
				{
					Texture localTexture = Resources.Load("Textures/Avatar/icons/avatar_0", typeof(Texture)) as Texture;
					m_authorTextures[id] = localTexture;
				}
			}
			else
			{
				Texture localTexture = Resources.Load("Textures/Avatar/icons/avatar_0", typeof(Texture)) as Texture;
				m_authorTextures[id] = localTexture;
			}
		}
	}
	
	public bool SequenceComplete()
	{
		if (CurrentQuizz != null)
			return CurrentQuizz.IsComplete;
		return false;
	}
	
	public bool SequenceSuccess()
	{
		if (CurrentQuizz != null)
			return CurrentQuizz.IsSuccessfull;
		return false;
	}
	
	public string SequenceCompletionTime()
	{
		if (CurrentQuizz != null)
			return CurrentQuizz.CompletionTime.ToString();
		return "n/a";
	}
	
	public string SequenceResultMessage()
	{
		if (CurrentQuizz != null)
			return CurrentQuizz.LastAnswerWasRight() ?   m_answerMessageRight :  m_answerMessageFalse;
		return "n/a";
	}
	
	public string SequenceTitle()
	{
		if (CurrentQuizz != null) 
			return CurrentQuizz.sequence.title;
		return string.Empty;
	}
	
	public GUIStyle SequenceStyle()
	{
		// All three known titles pick white, the same as the default, so the color is white in
		// every case.
		Color l_color = Color.white;
		
		if (CurrentQuizz != null)
		{
			switch(CurrentQuizz.sequence.title)
			{
			case "2/3 : Questions blanches":
				l_color = Color.white;
				break;
			case "1/3 : Questions bleues":
				l_color = Color.white;
				break;
			case "3/3 : Question rouge":
				l_color = Color.white;
				break;
			default:
				break;;
			}
		}
		
		GUIStyle l_style = MEMenu.GUISkin.GetStyle("Label Bold Centered");
		// Sets the color on the style object held by the skin, which every other user of that
		// style also sees.
		l_style.normal.textColor = l_color;
		return l_style;
	}
	
	/// <summary>
	/// Resolves the title the same way as NextSequenceTitle, then colors it white in every branch.
	/// </summary>
	public GUIStyle NextSequenceStyle()
	{
		
			
		Color l_color = Color.white;
		string l_title = string.Empty;

		if(m_state == QUIZZ_STATE.EMPTY)
			l_title =  m_sequences[m_startSequence].title;

		if (CurrentQuizz != null && CurrentQuizz.sequence != null)
		{
			if (CurrentQuizz.IsComplete)
			{
				if (CurrentQuizz.IsSuccessfull && CurrentQuizz.sequence.successNextSequenceId!=-1)
					l_title = m_sequences[CurrentQuizz.sequence.successNextSequenceId].title;
				else if (!CurrentQuizz.IsSuccessfull && CurrentQuizz.sequence.failNextSequenceId!=-1)
					l_title = m_sequences[CurrentQuizz.sequence.failNextSequenceId].title;
				else
					l_title = CurrentQuizz.sequence.title;
			}
			else
				l_title = CurrentQuizz.sequence.title;
		}
		else
		{
			l_title =  m_sequences[m_startSequence].title;
		}
		
		
		switch(l_title)
		{
		case "2/3 : Questions blanches":
			l_color = Color.white;
			break;
		case "1/3 : Questions bleues":
			l_color = Color.white;
			break;
		case "3/3 : Question rouge":
			l_color = Color.white;
			break;
		default:
			break;;
		}

		GUIStyle l_style = MEMenu.GUISkin.GetStyle("LabelLeft2");
		l_style.normal.textColor = l_color;
		return l_style;
	}
	
	/// <summary>
	/// Returns the start round title when the state is EMPTY, which is also the case after
	/// CloseQuizz. A completed round gives the title its outcome links to, or its own title when
	/// that link is -1. An unfinished round gives its own title.
	/// </summary>
	public string NextSequenceTitle()
	{
		if(m_state == QUIZZ_STATE.EMPTY)
			return m_sequences[m_startSequence].title;

		if (CurrentQuizz != null)
		{
			if (CurrentQuizz.IsComplete)
			{
				if (CurrentQuizz.IsSuccessfull && CurrentQuizz.sequence.successNextSequenceId!=-1)
					return m_sequences[CurrentQuizz.sequence.successNextSequenceId].title;
				else if (!CurrentQuizz.IsSuccessfull && CurrentQuizz.sequence.failNextSequenceId!=-1)
					return m_sequences[CurrentQuizz.sequence.failNextSequenceId].title;
				else
					return CurrentQuizz.sequence.title;
			}
			else
				return CurrentQuizz.sequence.title;
		}
		else
		{
			return m_sequences[m_startSequence].title;
		}
	}

	public bool SequenceHasFailSequence()
	{
		if (CurrentQuizz != null)
			return (CurrentQuizz.sequence.failNextSequenceId!=-1);
		return false;
	}
	#endregion
	
	#region Stats
	/// <summary>
	/// The step index is m_sequenceId + 1 up to 2, and + 2 above. For example, id 0 at step 0 sends
	/// "Jeu::1_-_Etape_1::1_-_Question_-_1::1_-_Question_-_1", and id 3 uses step 5 labelled Banco.
	/// </summary>
	public void SendXitiQuestion()
	{
		int eventId = (m_sequenceId) + (m_sequenceId > 2 ? 2 : 1);
		int questionNumber = CurrentQuizz.step + 1;
		string eventText = "Etape_" + eventId;
		
		if(m_sequenceId == 3)
		{
			eventText = "Banco";
		}
		else if(m_sequenceId == 4)
		{
			eventText = "SuperBanco";
		}
		
		Debug.Log("Jeu::" + eventId + "_-_" + eventText + "::" + questionNumber + "_-_Question_-_" + questionNumber + "::" + questionNumber + "_-_Question_-_" + questionNumber + "" );
		Main1000e.XitiSendHitPage("Jeu::" + eventId + "_-_" + eventText + "::" + questionNumber + "_-_Question_-_" + questionNumber + "::" + questionNumber + "_-_Question_-_" + questionNumber + "");
	}
	#endregion
	
	#region Summary
	/// <summary>
	/// Sums the completion time of every round in the current game.
	/// </summary>
	public float QuizzCompletionTime()
	{
		float l_time = 0;
		foreach (MEQuizzSequenceInstance l_seq in m_sequencesInstances)
		{
			l_time+=l_seq.CompletionTime;
		}
		return l_time;
	}
	
	/// <summary>
	/// Gives one block per round (title; correct count / question count / points; time), followed
	/// by the total time.
	/// </summary>
	public string QuizzRecap(bool a_detailed = false)
	{
		string ret = string.Empty;

		foreach (MEQuizzSequenceInstance l_seq in m_sequencesInstances)
		{
			ret += l_seq.sequence.title + Environment.NewLine
				+ l_seq.score + " / " + l_seq.sequence.questionsNumber + " / " + l_seq.scorePoint + Environment.NewLine
				+ l_seq.CompletionTime + Environment.NewLine;	
		}				
		ret += "Total time : " + QuizzCompletionTime();
		return ret;
	}
	
	public string Score()
	{
		// Correct answers in the current round only; a round must exist.
		return CurrentQuizz.score.ToString();
	}
	#endregion
	
	
	#region Question Database
	/// <summary>
	/// Reads every "question" element in the document. A missing required attribute or a malformed
	/// number throws, which stops the whole load.
	/// </summary>
	public static List<MEQuestion> LoadQuestionsList(XmlDocument a_doc)
	{
		List<MEQuestion> l_questions = new List<MEQuestion>();

		XmlNodeList l_questionsNode = a_doc.GetElementsByTagName("question");
		if (l_questionsNode.Count > 0)
		{
			MEQuestion curQuest = null;
			XmlNode curNode = null;
			for (int i = 0; i < l_questionsNode.Count; i++)
			{
				curNode = l_questionsNode.Item(i);
				curQuest = new MEQuestion();

				curQuest.id = int.Parse(curNode.Attributes["id"].Value);
				curQuest.title = curNode.Attributes["title"].Value;
				curQuest.category = curNode.Attributes["category"].Value;
				// The author name is set only when both name parts exist. Otherwise it is empty,
				// which is what FindQuestions treats as a question without an author.
				if (curNode.Attributes["firstname"] != null && curNode.Attributes["lastname"] != null)
				    curQuest.author = curNode.Attributes["firstname"].Value + " " + curNode.Attributes["lastname"].Value;
				else
					curQuest.author = string.Empty;
				if(curNode.Attributes["author"] != null && curNode.Attributes["author"].Value != string.Empty)
				{
					curQuest.authorId = curNode.Attributes["author"].Value;
				}
				else
				{
					// "-1" is the id loadTexture maps to the fixed local icon.
					curQuest.authorId = "-1";
				}
				curQuest.difficulty = (MEQuestion.DIFFICULTY_t)Enum.Parse(typeof(MEQuestion.DIFFICULTY_t), curNode.Attributes["difficulty"].Value);

				// The first four child nodes must be the answers, each with text, correct and
				// count attributes.
				for (int j = 0; j < 4; j++)
				{
					curQuest.answers[j] = curNode.ChildNodes.Item(j).Attributes["text"].Value;
					curQuest.rightAnswers[j] = bool.Parse(curNode.ChildNodes.Item(j).Attributes["correct"].Value);
					curQuest.stats[j] = int.Parse(curNode.ChildNodes.Item(j).Attributes["count"].Value);
				}
				// The optional fifth child carries the tip and the explanations. XmlNodeList.Item
				// returns null past the end, so a question with four children skips this.
				if (curNode.ChildNodes.Count > 3 && curNode.ChildNodes.Item(4) != null)
				{
					curQuest.help = curNode.ChildNodes.Item(4).Attributes["tip"].Value;	
					curQuest.explanations = curNode.ChildNodes.Item(4).Attributes["explanations"].Value;
				}
				l_questions.Add(curQuest);
			}
		}
		return l_questions;
	}

	/// <summary>
	/// Returns false for a null asset, a null document or an empty list, and then keeps the current
	/// questions. Only a non-empty parse replaces them and records the asset.
	/// </summary>
	public bool SetNewDatabase(TextAsset a_database)
	{
		if (a_database == null)
		{
			Debug.Log("Please use a valid database to update the quizz");
			return false;
		}
		
		XmlDocument l_doc = MEData.LoadXML(a_database);
		if (l_doc != null)
		{
			List<MEQuestion> l_newQuestions = LoadQuestionsList(l_doc);
			if (l_newQuestions.Count > 0)
			{
				m_questions.Clear();
				m_questions = l_newQuestions;
				m_textAsset = a_database;
				return true;
			}
			else
				Debug.Log("Empty database. Cannot set");
			
		}
		return false;
	}
	#endregion
	
	#region UGC Use
	/// <summary>
	/// When offline it shows an error popup whose action goes to the "Main" page, then ends the
	/// game through CloseQuizz. When online it asks the server for the count, difficulty and
	/// region, and the reply arrives in ReceiveUGC.
	/// </summary>
	public void DownloadUGC(int a_number = 1, MEQuestion.DIFFICULTY_t a_difficulty = MEQuestion.DIFFICULTY_ALL)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			MEConsole.Log("[MEQuizz] No internet connection. Cannot download UGC",true);
			m_ugcState = UGC_STATE.EMPTY;
			
			MEAction l_reboot = new MEAction();
			l_reboot.component = MEMenu.Instance;
			l_reboot.method = MEMenu.Instance.GetType().GetMethod("GotoPageNamed", new Type[] { typeof(string) } );
			l_reboot.AddParamValue(typeof(string), "Main");
			
			Texture l_errorIcon = Resources.Load("Textures/logo",typeof(Texture)) as Texture;
			MEMenu.AddPopup("Erreur", "Impossible de charger la liste des questions. Vos crédits seront restaurés. Veuillez relancer une partie.", MEPopupType.Alert, l_reboot, l_errorIcon, null);
			CloseQuizz(QUIZZ_PLAYER_ACTIONS.QUIZZ_FAIL);
			m_downloadUGC = true;
			
			return;
		}
		
		Dictionary<string,string> l_arg = new Dictionary<string, string>();
		l_arg.Add("nb_questions",a_number.ToString());
		l_arg.Add("difficulty",((int)a_difficulty).ToString());
		l_arg.Add("region_id",((int)m_region).ToString());
		MEServerDialog.Instance.computeCommand("get_rand_questions",ReceiveUGC,l_arg,null,null);
	}
	
	/// <summary>
	/// Resumes whichever call parked on a WAITINGUGC state. A server error sets ERRROR, so the
	/// resumed StartQuizz or NextSequence uses the local questions instead.
	/// </summary>
	public void ReceiveUGC(MEHttpConnection a_request)
	{
		MEConsole.Log ("ReceiveUGC " + a_request.m_url + System.Environment.NewLine + a_request.m_result, true);
		
		if (a_request.m_result == "wrong_params")
		{
			MEConsole.Log("[MEQuizz] ReceiveUGC : Wrong params",true);
			m_ugcState = UGC_STATE.ERRROR;
		}

		if (a_request.m_result == "not_enough_questions_available")
		{
			MEConsole.Log("Not enough questions found on server !", true);
			m_ugcState = UGC_STATE.ERRROR;
		}

		else
		{
			Debug.Log(a_request.m_result);
		}

		
		if (m_ugcState == UGC_STATE.ERRROR)
		{
			if(m_state == QUIZZ_STATE.WAITINGUGC_FOR_START)
				StartQuizz();
			else if(m_state == QUIZZ_STATE.WAITINGUGC_FORNEXTSEQ)
				NextSequence();


			return;
		}
		
		// An empty or unreadable batch shows an error popup, ends the game and returns without
		// resuming anything.
		XmlDocument l_doc = MEData.LoadXML(a_request.m_result,false);
		m_ugcQuestions = LoadQuestionsList(l_doc);
		
		if (m_ugcQuestions!=null && m_ugcQuestions.Count > 0)
		{
			MEConsole.Log("[MEQuizz] Add " + m_ugcQuestions.Count + " UGC questions to database", true);
		}
		else
		{
            MEConsole.Log("[MEQuizz] Error during UGC Question load", true);
            m_ugcState = UGC_STATE.EMPTY;
            MEAction l_reboot = new MEAction();
            l_reboot.component = MEMenu.Instance;
			l_reboot.method = MEMenu.Instance.GetType().GetMethod("GotoPageNamed", new Type[] { typeof(string)} );
            l_reboot.AddParamValue(typeof(string), "Main");

            Texture l_errorIcon = Resources.Load("Textures/logo",typeof(Texture)) as Texture;
			MEMenu.AddPopup("Erreur", "Impossible de charger la liste des questions. Vos crédits seront restaurés. Veuillez relancer une partie.", MEPopupType.Transition, l_reboot, l_errorIcon, null);
			CloseQuizz(QUIZZ_PLAYER_ACTIONS.QUIZZ_FAIL);
			m_downloadUGC = true;
			return;
		}

		// When neither waiting state is set, the batch is stored but m_ugcState is left as it was.
		if(m_state == QUIZZ_STATE.WAITINGUGC_FOR_START)
		{
			m_ugcState = UGC_STATE.READY;
			StartQuizz();
		}
		else if(m_state == QUIZZ_STATE.WAITINGUGC_FORNEXTSEQ)
		{
			m_ugcState = UGC_STATE.READY;
			NextSequence();
		}
	}
	
	/// <summary>
	/// Empties the batch list in place. It expects m_ugcQuestions to have been set by ReceiveUGC.
	/// </summary>
	public void ClearUGC()
	{
		m_ugcQuestions.Clear();
		m_ugcState = UGC_STATE.EMPTY;
	}

	public void StopTime()
	{
		// Toggles the pause. A paused clock also makes GetAnswerState reveal the right answer.
		CurrentQuizz.stoppedTime = !CurrentQuizz.stoppedTime;
	}
	#endregion
	
	#region Unity
	public void Update()
	{	
		if (CurrentQuizz != null)
		{	
			// The countdown runs only while the round has one and waits for an answer.
			if (CurrentQuizz.HasCountdown && CurrentQuizz.m_status == MEQuizzSequenceInstance.SequenceStatus.WAITING)
			{
				if(!CurrentQuizz.stoppedTime)
					CurrentQuizz.countDownValue -= Time.deltaTime;
				 
				// At zero, the final tick is queued once and the clock freezes. Once the sound
				// system is idle, TimeOver runs and the round closes if it is complete.
				if (CurrentQuizz.countDownValue <= 0)
				{
					if (!m_finalTickPlayed)
					{
						MESound.PlayQueued(m_finalTick,false);
						CurrentQuizz.stoppedTime = true;
						m_finalTickPlayed = true;
					}

					if (!MESound.isPlaying() && m_finalTickPlayed)
					{
						CurrentQuizz.stoppedTime = false;
						m_finalTickPlayed = false;
						CurrentQuizz.TimeOver();

						if (CurrentQuizz.IsComplete)
							CloseSequence();
					}
				}
				else if(m_timerTick != null && !m_finalTickPlayed)
				{
					// Ticks when the countdown has gone above the last tick value, as on a reset
					// for a new question, or has dropped more than 2 s below it. For example,
					// after a tick at 30 the next one comes just under 28.
					if (m_timerLastPlayed < CurrentQuizz.countDownValue || CurrentQuizz.countDownValue < m_timerLastPlayed - 2)
					{
						m_timerLastPlayed = CurrentQuizz.countDownValue;
						// Plays only when the clip is ready and the shared source is idle, so the
						// tick never cuts into other audio.
						if (m_timerTick.isReadyToPlay && !MESound.Source.isPlaying)
							MESound.Play(m_timerTick);
					}
				}
				
			}
		}
	}
	
	public string GetCountDown()
	{
		if (CurrentQuizz != null)
			return ((int)(CurrentQuizz.countDownValue / 60)).ToString() + ":" + ((int)(CurrentQuizz.countDownValue % 60)).ToString();
		return string.Empty;
	}
	
	/// <summary>
	/// Adds the points in play order. A round with overwriteScore replaces the running total with
	/// its points on COMPLETED_WIN, or with finalScoreOnlose otherwise. For example, rounds of 100
	/// and 200 followed by a lost overwrite round with 50 give 50.
	/// </summary>
	public string GetScorePoint()
	{
		int l_res = 0;
		foreach (MEQuizzSequenceInstance l_seq in m_sequencesInstances)
		{
			if(!l_seq.sequence.overwriteScore)
			{
				l_res += l_seq.scorePoint;
			}
			else
			{
				if(l_seq.m_status == MEQuizzSequenceInstance.SequenceStatus.COMPLETED_WIN)
				{
					l_res = l_seq.scorePoint;
				}
				else
				{
					l_res = l_seq.sequence.finalScoreOnlose;
				}
			}
		}
		
		return l_res.ToString();
	}
	
	public string GetFutureScore()
	{
		int l_res = 0;
		foreach (MEQuizzSequenceInstance l_seq in m_sequencesInstances)
		{
			if(!l_seq.sequence.overwriteScore)
			{
				l_res += l_seq.scorePoint;
			}
			else
			{
				if(l_seq.m_status == MEQuizzSequenceInstance.SequenceStatus.COMPLETED_WIN)
				{
					l_res = l_seq.scorePoint;
				}
				else
				{
					l_res = l_seq.sequence.finalScoreOnlose;
				}
			}
		}
		
				
		// Same total as GetScorePoint, plus the current balance.
		l_res += MEMoney.getMoney();
		
		return l_res.ToString();
	}
	#endregion
	
}
