/// <summary>
/// An internal per-question record holding its id, answer outcome, step number and step name.
/// </summary>
struct QuestionDataStats {
	public int m_question_id;
	public AnswerType m_good_answer;
	public int m_step;
	public string m_step_name;
}
