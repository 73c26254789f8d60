/*
 * Collects parameters for each game session and posts them to the server. MEStats<T> keeps one
 * singleton per T, built around an IGameStats subclass. startGame opens a session, subclasses fill
 * m_params through addParam, and sendStatsRequest closes the session and sends stats_game. The
 * reply runs the caller's callbacks in order and then refreshes the money balance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public enum STATS_STATE_t
{
	STATS_NONE,
	STATS_GAME_SESSION_START,
	STATS_GAME_SESSION_END,
	STATS_SENDING
}

public abstract class IGameStats
{
	protected STATS_STATE_t							m_state;
	protected Dictionary<string, string>					m_params;
	
	protected IGameStats()
	{
	}
	
	public bool startGameSession()
	{
		// A second start while a session is open returns false and keeps the current params;
		// otherwise the params are replaced before onStartSession, so subclasses can add to them
		// there.
		if (m_state != STATS_STATE_t.STATS_GAME_SESSION_START)
        {
			m_params = new Dictionary<string, string>();
			onStartSession();
			m_state = STATS_STATE_t.STATS_GAME_SESSION_START;
			return true;
		}
		return false;
	}
	
	public Dictionary<string, string> getParamsToSend()
	{
		return m_params;
	}
	
	public void endGameSession()
	{	
		m_state = STATS_STATE_t.STATS_GAME_SESSION_END;
		onEndSession();
	}
	
	public STATS_STATE_t getGameSession()
	{
		return m_state;
	}
	
	public abstract void addParam(string a_name, string a_value);
	protected abstract void onStartSession();
	protected abstract void onEndSession();
}

public class MEStats<T>
{
	protected IGameStats							m_gamestats;
	protected List< Action<MEHttpConnection> > 		m_actions_callback;
	
	private MEStats()
	{
	}
	
	/// singleton instance
	private static MEStats<T> m_instance = null;
	
	public static MEStats<T> Instance
	{
		get
		{
			if (m_instance == null)
			{
				// If T does not derive from IGameStats, Instance logs an error and returns null,
				// and every later access tries again.
				IGameStats		newGameStat = Activator.CreateInstance(typeof(T)) as IGameStats;
				if (newGameStat == null)
				{
					MEConsole.Log("Cannot create an Instance of MEStats width a Wrong IGameStats template", true);
					return null;
				}
				m_instance =  new MEStats<T>();
				m_instance.m_gamestats = newGameStat;
			}
			return m_instance;
		}
	}
	
	public void startGame()
	{
		m_gamestats.startGameSession();
	}
	
	public void setGameStatsConf(IGameStats a_gamestatsconf)
	{
		m_gamestats = a_gamestatsconf;
	}
	
	public IGameStats getGameStatsConf()
	{  
		return m_gamestats;
	}
	
	public bool	sendStatsRequest(List<Action<MEHttpConnection>> a_actions_callback = null)
	{
		// Only an open session is sent, so a second call before the next startGame returns false.
		if (m_gamestats == null || m_gamestats.getGameSession() != STATS_STATE_t.STATS_GAME_SESSION_START)
		{
			return false;
		}

		m_gamestats.endGameSession();
		// These callbacks replace any earlier list, and requestBack runs whatever list is stored
		// when the reply arrives.
		m_actions_callback = a_actions_callback;
		Dictionary<string, string>		datas = m_gamestats.getParamsToSend();

		MEServerDialog.Instance.computeCommand ("stats_game", requestBack, datas);

		return true;
	}
	
	public void requestBack(MEHttpConnection a_conn)
	{
		if (m_actions_callback != null)
		{
			foreach ( Action<MEHttpConnection> onDone in m_actions_callback )
			{
				onDone(a_conn);
			}
		}
		MEMoney.Instance.updateMoney ();
	}
}
