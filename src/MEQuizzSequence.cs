/*
 * Defines a quiz sequence's settings and runs one play of it. MEQuizzSequence holds the configured
 * counts, scoring, pages and sounds; MEQuizzSequenceInstance picks questions in its constructor,
 * then Start must be called to reset counters and show the quiz page. Each ValidAnswer or TimeOver
 * stores the result at the current step and calls Next, which moves to the next question,
 * optionally through the results page, or ends the sequence as a win or loss.
 */
using UnityEngine;
using System.Collections.Generic;


#region CLASS_MEQuizzSequence
[System.Serializable]
public class MEQuizzSequence
{
    public string title = string.Empty;
    public string help = string.Empty;
    
    public int    countdown;     // <= 0 if no time limit
    public int questionsNumber = 1;
    /// <summary>
    /// Minimum number of right answers for a win; Next compares it with score once the last
    /// question is answered, so 2 of 3 right with this at 2 wins.
    /// </summary>
    public int requestedSuccess = 1;
    
    public int scoreByRightAnswer;
    public int scoreBySequence;
    public int finalScoreOnlose;
    public bool overwriteScore;
    
    public int category;
    public MEQuestion.DIFFICULTY_t difficulty = MEQuestion.DIFFICULTY_ALL;
    public MEQuestion.SORTMODE_t sortMode;
    public int secondChanceCost;
    
    public MEPage quizzPage;
    public MEPage resultsPage;
    
    public MEPage successPage;
    public int successNextSequenceId = -1;
    
    public MEPage failPage;
    public int failNextSequenceId = -1;
        
    public List<AudioClip> startSequenceSounds;
    public List<AudioClip> winSequenceSounds;
    public List<AudioClip> looseSequenceSounds;
    
    public bool allowUGC = true;
}
#endregion

// C'est l'instantiation d'une séquence, contenant les inputs du joueur
#region CLASS_MEQuizzSequenceInstance
[System.Serializable]
public class MEQuizzSequenceInstance
{
    #region SequenceState
    public enum SequenceStatus
    {
        LOADING,
        WAITING,
        SHOWRESULTS,
        DELAYED_ANSWER,
        NEXT,
        COMPLETED_WIN,
        COMPLETED_LOOSE,
    }
    #endregion

    // Runtime information
    public SequenceStatus m_status = SequenceStatus.LOADING;
    
    public MEQuizzSequence sequence;

	public float    startTime;
    public float    endTime;
    public bool HasCountdown;
	public float    countDownValue;
    public bool stoppedTime;
    
    /// <summary>
    /// score counts right answers, while scorePoint sums scoreByRightAnswer per right answer plus
    /// scoreBySequence on a win.
    /// </summary>
    public int      score;
    public int      scorePoint;
    
    public List<MEQuestion> questions;
    public int step;
    
    public MEQuestion.ANSWER_ID delayedAnswer;
    
    public MEQuestion.ANSWER_ID[] playerAnswers;
    public AnswerType[] playerResults;
    
    #region Constructor
    public MEQuizzSequenceInstance(MEQuizzSequence a_sequence, List<MEQuestion> a_questions)
    {
        // Fewer candidate questions than questionsNumber, before or after FindQuestions, aborts to
        // the "Main" page and leaves every field unset, so sequence, questions and the answer arrays
        // stay null on this instance.
        if (a_questions == null || a_questions.Count < a_sequence.questionsNumber)
        {
            Debug.Log ("[MEQuizzSequence] Cannot create an instance with empty questions list");
            MEMenu.GotoPage("Main");
            return;
        }
        sequence = a_sequence;
        // FindQuestions must return exactly questionsNumber entries; any other count aborts the
        // same way as too few candidates.
        questions = MEQuizz.FindQuestions(a_questions, sequence.questionsNumber, sequence.difficulty, sequence.sortMode, sequence.allowUGC);
        if (questions == null || questions.Count != sequence.questionsNumber)
        {
            MEConsole.Log("FindQuestions from database didn't returned enough entries, this sequence cannot be completed correctly.", true);
            MEMenu.GotoPage("Main");
            sequence = null;
            questions = null;
            return;
        }
        
        playerAnswers = new MEQuestion.ANSWER_ID[sequence.questionsNumber];
        playerResults = new AnswerType[sequence.questionsNumber];
        
        // With countdown at zero or below, HasCountdown stays false and countDownValue stays 0.
        if (sequence.countdown > 0)
        {
            countDownValue = sequence.countdown;
            HasCountdown = true;
        }
    }
    #endregion
    
    #region Question
    /// <summary>
    /// Must follow a constructor that did not abort, since it reads sequence, which stays null
    /// otherwise.
    /// </summary>
    public void Start()
    {
        startTime = Time.time;
        endTime = 0;
        step = 0;
        score = 0;
        scorePoint = 0;
        
        // The arrays are rebuilt here, so calling Start again on the same instance begins with
        // blank answers and zero scores.
        playerAnswers = new MEQuestion.ANSWER_ID[sequence.questionsNumber];
        playerResults = new AnswerType[sequence.questionsNumber];

        if (sequence.quizzPage != null)
        {
            MEMenu.GotoPage(sequence.quizzPage);
        }

        m_status = SequenceStatus.WAITING;

        if (sequence.startSequenceSounds != null && sequence.startSequenceSounds.Count > 0)
        {
            MESound.PlayQueuedRandom(sequence.startSequenceSounds);
        }
    }
    
    public bool ValidAnswer(MEQuestion.ANSWER_ID a_id)
    {
        // The answer is stored at the current step before Next moves step on, so this order must
        // be kept.
        playerAnswers[step] = a_id;
        
        bool answer = CurQuestion.IsTheRightAnswer(a_id);
        if (answer)
		{
            playerResults[step] = AnswerType.GOOD;
            score++;
            scorePoint += sequence.scoreByRightAnswer;
		}
        else
            playerResults[step] = AnswerType.WRONG;

        Next();
        return answer;
    }

    /// <summary>
    /// Records the step as timed out without touching score or scorePoint, then advances like an
    /// answer.
    /// </summary>
    public void TimeOver()
    {
        playerAnswers[step] = MEQuestion.ANSWER_ID.TIMEOVER;
        playerResults[step] = AnswerType.TIME_OUT;
        Next();
    }

    public void ResetTimer()
    {
        countDownValue = sequence.countdown;
    }
    #endregion
    
    #region Move
    public void Next()
    {
        // The timer resets on every move, including the return from the results page.
        ResetTimer();

        // The second Next after an answer lands here and only returns to the quiz page; step was
        // already advanced when the results page opened. Without a quizzPage the status stays
        // SHOWRESULTS.
        if (m_status == SequenceStatus.SHOWRESULTS)
        {
            if (sequence.quizzPage != null)
            {
                MEMenu.GotoPage(sequence.quizzPage);
                m_status = SequenceStatus.WAITING;
            }
        }
        else
        {
            // With questionsNumber 3, answers at steps 0 and 1 move step to 1 and 2; the answer at
            // step 2 ends the sequence and step stays 2.
            if (step < sequence.questionsNumber - 1)
            {
                step++;
                if (sequence.resultsPage != null)
                {
                    MEMenu.GotoPage(sequence.resultsPage);
                    m_status = SequenceStatus.SHOWRESULTS;
                }
                else
                {
                    m_status = SequenceStatus.WAITING;
                }
            }
            else
            {
                endTime = Time.time;
                // Reaching requestedSuccess wins and adds the scoreBySequence bonus once;
                // otherwise the loss keeps only the per-answer points.
                if (score >= sequence.requestedSuccess)
                {
                    m_status = SequenceStatus.COMPLETED_WIN;
                    scorePoint += sequence.scoreBySequence;
                }
                else
                    m_status = SequenceStatus.COMPLETED_LOOSE;

                MEConsole.Log("[MEQuizz] Sequence "+sequence.title+" reached : "+score+" / "+sequence.questionsNumber, true);
            }
        }
    }
    
    public bool IsComplete
    {
        get
        {
            return (m_status == SequenceStatus.COMPLETED_LOOSE || m_status == SequenceStatus.COMPLETED_WIN);
        }
    }
    
    public bool IsSuccessfull
    {
        get
        {
            return (m_status == SequenceStatus.COMPLETED_WIN);
        }
    }

    /// <summary>
    /// Once complete, step is the last answered index; before that the answered question is at step
    /// - 1, and with nothing answered yet the result is false.
    /// </summary>
    public bool LastAnswerWasRight()
    {
        if (playerAnswers != null)
        {
            if (IsComplete)
            {
                return questions[step].IsTheRightAnswer(playerAnswers[step]);
            }
            else if (step > 0 && playerAnswers != null)
            {
                return questions[step - 1].IsTheRightAnswer(playerAnswers[step - 1]);
            }
        }
        return false;
    }

    /// <summary>
    /// Seconds of Time.time between Start and the final answer; 0 while the sequence is still
    /// running.
    /// </summary>
    public float CompletionTime
    {
        get
        {
            if (IsComplete)
                return endTime - startTime;
            return 0;
        }
    }
    #endregion
    
    #region GETTER
    public string GetQuestionTitle()
    {
        return questions[step].title;
    }
    
    public string GetAnswer(MEQuestion.ANSWER_ID a_id)
    {        
        // The answer text is picked from the current question by the enum's integer value.
        return questions[step].answers[(int)a_id];
    }
    
    public Texture GetAnswerPic(MEQuestion.ANSWER_ID a_id)
    {
        // The picture comes from the question just answered, the one LastQuestion gives.
        if (LastQuestion != null)
        {
            return LastQuestion.answerPic[(int)a_id];
        }
        return null;
    }
    
    public MEQuestion LastQuestion
    {
        get
        {
            // Once complete, step still points at the last question, step 0 for a single one.
            if ((step > 0 || IsComplete) && step < questions.Count)
            {
                if (IsComplete)
                    return questions[step];
                else
                    return questions[step-1];
            }
            return null;
        }
    }
    
    public MEQuestion CurQuestion
    {
        get
        {
            // An out-of-range step gives null rather than throwing.
            if (step >= 0 && step < questions.Count)
            {
                return questions[step];
            }
            return null;
        }
    }
    #endregion
}
#endregion
