/*
 * Records named actions in a static in-memory list shared by every caller, each stamped with the
 * local time at which it was logged. Each log also feeds the achievements manager when that
 * manager is active, and it can hand the entry to SendToServer when asked. GetLogsCount reads the
 * same list to count either all entries or only those with one action.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MELogs
{
	protected static List<MELog> m_logs = new List<MELog>();
	protected static DateTime m_lastServerSync = DateTime.MinValue;

	[System.Serializable]
	protected class MELog
	{
		public DateTime date;
		public string action = string.Empty;
		public string value	= string.Empty;

		public MELog (string a_action, string a_value="")
		{
			action = a_action;
			value = a_value;
			date = DateTime.Now;
		}
	}

	public static void Log (string a_action, string a_value="", bool a_logToServer=false)
	{
		MELog		novaLog = new MELog(a_action, a_value);
		m_logs.Add (novaLog);

		//check achievements
		if (MEAchievementsManager.IsActive)
		{
			// A non-empty value must parse as an int, or int.Parse throws here; an empty value
			// reaches the achievements check as -1.
			MEAchievementsManager.CheckAchievements(a_action, a_value!=string.Empty ? int.Parse(a_value) : -1, -1);
		}

		if (a_logToServer)
		{
			SendToServer (novaLog);
		}
	}

	public static void Log (string a_action, int a_value, bool a_logToServer=false)
	{
		Log (a_action, a_value.ToString(), a_logToServer);
	}

	private static void SendToServer (MELog a_log)
	{
		Dictionary<string, string> datas = new Dictionary<string, string>();
		datas.Add("id", MEProfile.id);
		datas.Add("date", a_log.date.ToShortDateString());
		datas.Add("action", a_log.action);
		datas.Add("value", a_log.value);

		Debug.Log("SendToServer");
	}

	private void GetFromServer ()
	{
		Debug.Log("GetFromServer");
		m_lastServerSync = DateTime.Now;
	}

	public int GetLogsCount (string a_action=null)
	{
		int		count = 0;

		if (a_action == null)
		{
			count = m_logs.Count;
		}
		else
		{
			// Matching uses string equality, so the action must match exactly, case included.
			count = m_logs.FindAll(delegate (MELog log){ return (log.action == a_action);}).Count;
		}

		return count;
	}
}
