/*
 * Fills the inherited parameter set with the statistics of one game. onStartSession finds the
 * GameObject named MEQuizz, caches its MEQuizz component and records the region id. onEndSession
 * must come after it, because it reads that cached quizz. It gathers every reached question from
 * each sequence instance and flattens them, with the score and completion time, into numbered
 * keys.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameStats : IGameStats {

	private MEQuizz m_quizz_instance = null;


    static Dictionary<string, int> bo;

	public GameStats() {
		

	}

	public override void addParam(string a_name, string a_value) {
		m_params.Add(a_name, a_value);
    }

	private void _setRegion(FranceRegion a_region) {
        m_params.Add("region_id", ((int)a_region).ToString());
    }


	/// <summary>
	/// l_cpt runs across all sequences, so keys are numbered 0..n-1 over the whole game.
	/// stat_question_step_ still holds the index within its own sequence.
	/// </summary>
	private void _endOfGame(System.Collections.Generic.List<QuestionDataStats> a_list, int a_gain, string a_time) {


        int l_cpt = 0;
        m_params.Add("nb_questions", "" + a_list.Count);
        
        foreach(QuestionDataStats l_question_data in a_list)
        {
            m_params.Add("stat_question_id_" + l_cpt, l_question_data.m_question_id.ToString());
            m_params.Add("stat_question_isgood_" + l_cpt, l_question_data.m_good_answer == AnswerType.GOOD ? "1" : "0");
            m_params.Add("stat_question_is_time_out_" + l_cpt, l_question_data.m_good_answer == AnswerType.TIME_OUT ? "1" : "0");
            m_params.Add("stat_question_step_" + l_cpt, l_question_data.m_step.ToString());
            // The stage code comes from an exact match on the sequence title. The five titles
            // below map to 1 to 5 in order, and any other title gives 0. For example, a question
            // from "2/3 : Questions bleues" gets "2".
            switch(l_question_data.m_step_name)
            {
                case "1/3 : Questions blanches":
                    m_params.Add("stat_question_stage_" + l_cpt, "1");
                    break;
                case "2/3 : Questions bleues":
                    m_params.Add("stat_question_stage_" + l_cpt, "2");
                    break;
                case "3/3 : Questions rouges":
                    m_params.Add("stat_question_stage_" + l_cpt, "3");
                    break;
                case "Banco":
                    m_params.Add("stat_question_stage_" + l_cpt, "4");
                    break;
                case "Super Banco":
                    m_params.Add("stat_question_stage_" + l_cpt, "5");
                    break;
                default:
                    m_params.Add("stat_question_stage_" + l_cpt, "0");
                    break;
            }
            l_cpt++;
        }
        m_params.Add("stat_gain", "" + a_gain);
        m_params.Add("stat_time", a_time);
	}

	protected override void onStartSession() {

        GameObject l_quizzObject  = GameObject.Find("MEQuizz");

        if (l_quizzObject == null)
        {
            MEConsole.Log("GameStats: No Quizz SET", true);
        }

        m_quizz_instance = l_quizzObject.GetComponent<MEQuizz>();
        if (m_quizz_instance == null)
        {
            MEConsole.Log("GameStats: Internal Quizz Error", true);
        }


        _setRegion(m_quizz_instance.m_region);
		
	}

	//--- update
	protected override void onEndSession() {

		if (m_quizz_instance == null)
        {
            MEConsole.Log("GameStats: Internal Quizz Error", true);
        }

		List<QuestionDataStats> l_q_data_list = new List<QuestionDataStats>();
		
		foreach(  MEQuizzSequenceInstance l_seq in m_quizz_instance.m_sequencesInstances) {
			
			// The bound is inclusive: questions 0 through step are recorded, so a sequence at step
			// 2 adds three entries.
			for(int k=0; k <= l_seq.step; k++) {
			    QuestionDataStats l_q_data = default(QuestionDataStats);
                l_q_data.m_question_id = l_seq.questions[k].id;
                l_q_data.m_good_answer = l_seq.playerResults[k];
                l_q_data.m_step_name = l_seq.sequence.title;
                MEConsole.Log(l_q_data.m_step_name, true);
		        l_q_data.m_step = k;
                l_q_data_list.Add(l_q_data);
			}
			
		}

		// The score string is parsed with int.Parse. The int cast truncates the completion time,
		// so 83.9 becomes "83".
		_endOfGame(l_q_data_list, int.Parse(m_quizz_instance.GetScorePoint()), ((int)m_quizz_instance.QuizzCompletionTime()).ToString());
	}
}
