using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// An achievement: counts the occurrences of an action until requiredValue. Kept in the profile
/// through XmlSerializer, so every stored member is a public field.
/// </summary>
[Serializable]
public class MEAchievement
{
	public int				id;
	public string			name = string.Empty;
	public string			description = string.Empty;
	/// <summary>
	/// Kind of the achievement; indexes the manager's default pictures.
	/// </summary>
	public enum TYPE_t { BRONZE, SILVER, GOLD }
	public TYPE_t			type;
	public string			action = string.Empty;
	public List<string>		cancelingActions = new List<string>();
	/// <summary>
	/// -1 counts every occurrence; else only those of this category or region.
	/// </summary>
	public int				filter = -1;
	public int				requiredValue = 1;
	public int				value;
	public bool				completed;
	public bool				displayProgress;
	public bool				dontSave;
	public bool				serverSync;
	public DateTime			unlockDate;
	[XmlIgnore]
	public Texture			picture;

	public string progressAsString
	{
		get { return value + " / " + requiredValue; }
	}

	/// <summary>
	/// Counts one occurrence when the filter is -1 or matches a_filter (when given) or else a_value,
	/// which MELogs fills with the category or region. Returns whether the requirement is met.
	/// </summary>
	public bool UpdateValue(int a_value, int a_filter = -1)
	{
		int		l_key = (a_filter != -1) ? a_filter : a_value;

		if (filter == -1 || filter == l_key)
		{
			value++;
		}

		if (value >= requiredValue)
		{
			unlockDate = DateTime.Now;
			return true;
		}
		return false;
	}

	public void Reset()
	{
		value = 0;
	}

	public void SyncWithServer()
	{
		Dictionary<string, string>	l_params = new Dictionary<string, string>();
		l_params.Add("achievement_id", id.ToString());
		l_params.Add("completed", completed.ToString());
		l_params.Add("value", value.ToString());
		l_params.Add("date", unlockDate.ToString("s"));

		MEServerDialog.Instance.computeCommand("set_achievement", OnSyncAnswer, l_params);
	}

	protected void OnSyncAnswer(MEHttpConnection a_connexion)
	{
		serverSync = (a_connexion.connexionState == MEHTTP_STATE_t.DONE && a_connexion.m_result == "ok");
	}

	/// <summary>
	/// Completed achievements first, then by id.
	/// </summary>
	public static int SortCompare(MEAchievement a_first, MEAchievement a_second)
	{
		if (a_first.completed != a_second.completed)
		{
			return a_first.completed ? -1 : 1;
		}
		return a_first.id.CompareTo(a_second.id);
	}
}
