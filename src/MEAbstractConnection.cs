/*
 * Routes login, Facebook login, re-login and logout requests through static entry points to the
 * subclass instance that was enabled most recently, and updates MEProfile.GlobalState at each
 * step. Request methods set CONNECT or DISCONNECT and then forward to an abstract hook. The
 * protected LoggedIn, LoggedInFB and LoggedOut callbacks set LOGGEDIN or DISCONNECTED, run the
 * subclass hook, and then raise m_onConnection or m_onDiconnection.
 */
using UnityEngine;

public abstract class MEAbstractConnection : MonoBehaviour
{
    protected static MEAbstractConnection m_instance;

    public static System.Action m_onConnection;
    public static System.Action m_onDiconnection;

	protected MEAbstractConnection() {}

	private void OnEnable()
	{
		// Each enable replaces the shared instance, so the component enabled last receives every
		// later request.
		m_instance = this;
	}

    public static bool reLogin()
    {
        MEProfile.GlobalState = MEProfile.MEPROFILE_GLOBAL_STATUS_t.CONNECT;
		// With no enabled instance, the state still changes to CONNECT and the call reports true.
		return m_instance != null ? m_instance._reLogin() : true;
    }

    protected abstract bool _reLogin();

    public static bool Login()
    {
        MEProfile.GlobalState = MEProfile.MEPROFILE_GLOBAL_STATUS_t.CONNECT;
		return m_instance != null ? m_instance._Login() : true;
    }
    protected abstract bool _Login();

    protected static bool Login_fb()
    {
        MEProfile.GlobalState = MEProfile.MEPROFILE_GLOBAL_STATUS_t.CONNECT;
		return m_instance != null ? m_instance._LoginFB() : true;
    }
    protected abstract bool _LoginFB();

    protected static void LoggedInFB()
    {
        MEProfile.GlobalState = MEProfile.MEPROFILE_GLOBAL_STATUS_t.LOGGEDIN;

        if (m_instance != null) m_instance._LoggedInFB();

        // Listeners run after GlobalState and the subclass hook have been updated, so they already
        // see LOGGEDIN.
        if (m_onConnection != null) m_onConnection();
    }
    protected abstract void _LoggedInFB();

    protected static void LoggedIn()
    {
        MEProfile.GlobalState = MEProfile.MEPROFILE_GLOBAL_STATUS_t.LOGGEDIN;

        if (m_instance != null) m_instance._LoggedIn();

        if (m_onConnection != null) m_onConnection();
    }
    protected abstract void _LoggedIn();

    public static bool Logout(bool a_must_erase_data = true)
    {
        MEProfile.GlobalState = MEProfile.MEPROFILE_GLOBAL_STATUS_t.DISCONNECT;
		return m_instance != null ? m_instance._Logout(a_must_erase_data) : true;
    }
    protected abstract bool _Logout(bool a_must_erase_data = true);

    protected static void LoggedOut()
    {
        MEProfile.GlobalState = MEProfile.MEPROFILE_GLOBAL_STATUS_t.DISCONNECTED;

        if (m_instance != null) m_instance._LoggedOut();

        if (m_onDiconnection != null) m_onDiconnection();
    }
    protected abstract void _LoggedOut();
}
