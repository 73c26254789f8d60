/// <summary>
/// One server request as its callback sees it: the address, the state, and the reply's body or the
/// error.
/// </summary>
public class MEHttpConnection
{
	public string				m_url;
	public string				m_result			= string.Empty;
	public MEHTTP_STATE_t		connexionState		= MEHTTP_STATE_t.NONE;
	public string				connexionError		= string.Empty;

	public MEHttpConnection(string a_url)
	{
		m_url = a_url;
	}
}
