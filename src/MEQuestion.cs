/*
 * Holds one quiz question: its text, four answers with optional pictures, flags for which answers
 * are right, a difficulty bit mask and per-answer counts. The counts feed StatsTotalAnswers and
 * StatsRatio, which the two static comparers use to order questions for sorting.
 */
using UnityEngine;
using System;



[System.Serializable]
public class MEQuestion {

    public enum SORTMODE_t {
	    RANDOM,
        RATIO,
        REVERSEDRATIO,
        NEW, 
        POPULAR,
    };

    /// <summary>
    /// TIMEOVER equals 4, one past the last answer, so it also sizes the per-answer arrays below.
    /// </summary>
    public enum ANSWER_ID
    {
        _1 = 0,
        _2,
        _3,
        _4,
        TIMEOVER,
    }

    public string  title = string.Empty;
    public string[] answers = { string.Empty , string.Empty , string.Empty , string.Empty };
    public Texture[] answerPic = new Texture[(int)ANSWER_ID.TIMEOVER];
    public bool[] rightAnswers = new bool[(int)ANSWER_ID.TIMEOVER];
    /// <summary>
    /// Used only by StatsRatio; IsTheRightAnswer and RightAnswerText read rightAnswers instead.
    /// </summary>
    public ANSWER_ID rightAnswer;

    
    /// <summary>
    /// Powers of two, so levels combine into a mask; DIFFICULTY_ALL is 31.
    /// </summary>
    public enum DIFFICULTY_t {
        NOOB = 1,
        EASY = 2,
        MEDIUM = 4,
        HARD = 8,
        EXPERT = 16,
    };

    public const DIFFICULTY_t DIFFICULTY_ALL  = DIFFICULTY_t.NOOB | DIFFICULTY_t.EASY | DIFFICULTY_t.MEDIUM | DIFFICULTY_t.HARD | DIFFICULTY_t.EXPERT;
    public DIFFICULTY_t difficulty = DIFFICULTY_ALL;
    public int id = -1;
    /// <summary>
    /// One count per answer, summed by StatsTotalAnswers.
    /// </summary>
    public int[] stats = new int[4];

    /// <summary>
    /// Orders by ascending ratio for List.Sort; equal ratios compare as 0.
    /// </summary>
    public static int CompareByStatsRatio(MEQuestion x, MEQuestion y)
    {
        if (x.StatsRatio == y.StatsRatio)
        {
            return 0;
		}

		return (x.StatsRatio > y.StatsRatio)?1:-1;
    }

    /// <summary>
    /// Orders by ascending total answers.
    /// </summary>
    public static int CompareByStatsTotal(MEQuestion x, MEQuestion y)
    {
        if (x.StatsTotalAnswers == y.StatsTotalAnswers)
        {
            return 0;
		}

		return (x.StatsTotalAnswers > y.StatsTotalAnswers)?1:-1;
    }

	public bool IsDifficulty(DIFFICULTY_t a_difficulty) {
		// True when this question shares a difficulty bit with a_difficulty, so a question left at
		// every level matches any selection, and a mask of several levels matches any of them.
		return (difficulty & a_difficulty) != 0;
	}

    public int StatsTotalAnswers
    {
        get { return stats[0] + stats[1] + stats[2] + stats[3]; }
    }


    public float StatsRatio
    {
        get {
            int sum = StatsTotalAnswers;
            if (sum == 0)
                return 0f;
            
            // For counts {6,2,1,1} with rightAnswer _1 this gives 6/10 = 0.6; with no answers the
            // ratio is 0.
            return this.stats[(int)(rightAnswer)] / (float)(StatsTotalAnswers);
        }
    }

    public bool IsTheRightAnswer(ANSWER_ID a_id)
    {
        return rightAnswers[(int)a_id];
    }

    public string RightAnswerText
    {
        get {
            // Joins every right answer with " ou " on its own line; right answers 1 and 3 give the
            // first text, the separator, then the third.
            int count = 0;
            string text = string.Empty;
            for (int i = 0; i < 4; i++)
            {
                if (rightAnswers[i])
                {
                    if (count > 0)
                    {
                        text += Environment.NewLine + " ou " + Environment.NewLine;
                    }

                    text += answers[i];
                    count++;
                }
            }

            return text;
        }
    }

    public string category = string.Empty;
    public string region = string.Empty;
    public string help =  string.Empty;
    public string explanations = string.Empty;
    public string author =  string.Empty;
    /// <summary>
    /// Stored as text, with "-1" as the default.
    /// </summary>
    public string authorId = "-1";
}
