/*
 * Holds one player profile as a map from fixed PROFILE_DATA_t keys to strings, plus a list of
 * named custom fields, and mirrors both to PlayerPrefs. On first enable, the singleton reloads a
 * saved profile if the REGISTERED key exists and otherwise builds an empty one. The static
 * accessors change only the in-memory map, and nothing reaches PlayerPrefs until Save runs. Keys
 * are "PROFILE_" plus the enum name. Custom fields use "PROFILE_CUSTOM_" plus their name, and
 * their names are listed comma-separated under PROFILE_CUSTOMDATALIST.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class MEProfile : MonoBehaviour
{
	public enum MEPROFILE_STATUS_t
	{
		UNKNOW,
		LOADING,
		EMPTY,
		CREATING,
		LOADED,
		ERROR,
	};

	public enum MEPROFILE_GLOBAL_STATUS_t
	{
		DISCONNECTED,
		CONNECT,
		DISCONNECT,
		LOADING,
		LOGGEDIN,
		ERROR,
	}
	
	public enum PROFILE_DATA_t
	{
		REGISTERED,
		ID,
		LASTNAME,
		FIRSTNAME,
		MAIL,
		PASSWORD,
		PSEUDO,
		DATEBIRTH,
		FB_ID,
		FB_TOKEN,
		FIRSTCONNECT,
		LASTCONNECT,
		AVATAR,
		NOTIFSSTATUS,
		NOTIFSTOKEN,
		OPTIONS_SOUND_EFFECTS_VOLUME,
		OPTIONS_SOUND_MUSIC_VOLUME,
		ACHIEVEMENTS,
		MONEY,
		REGION,
	};

	[System.Serializable]
	public class CUSTOM_DATA
	{
		public string			name;
		public string			value;

		public CUSTOM_DATA(string a_name, string a_value)
		{
			name = a_name;
			value = a_value;
		}
	};

	/// <summary>
	/// _Create and _Reload fill every PROFILE_DATA_t key. The plain accessors below rely on this,
	/// because they index the map without checking for the key.
	/// </summary>
	public Dictionary<PROFILE_DATA_t, string>				m_data 		= new Dictionary<PROFILE_DATA_t, string>();
	public List<CUSTOM_DATA>								m_customFields	= new List<CUSTOM_DATA>();

	/// <summary>
	/// Shared static state: _Reload moves it from LOADING to LOADED, while _Create leaves it at
	/// CREATING.
	/// </summary>
	protected static MEPROFILE_STATUS_t						m_status;
	protected static MEPROFILE_GLOBAL_STATUS_t				m_global_state;

	////////
	// ACCESSORS
	protected static MEProfile			m_instance						= null;

	public static MEProfile Instance
	{
		get	
		{
			if (m_instance == null)
			{
				m_instance = MEngine.Instance.GetComponent<MEProfile>();
			}
			
			if (m_instance == null)
			{
				m_instance = MEngine.Instance.gameObject.AddComponent<MEProfile>();
			}

			return m_instance;
		}
	}

	public static MEPROFILE_STATUS_t Status
	{
		get
		{
			return m_status;
		}
	}

	public static MEPROFILE_GLOBAL_STATUS_t GlobalState
	{
		get
		{
			return m_global_state;
		}
		set
		{
			m_global_state = value;
		}
	}

	void OnEnable()
	{
		// Only the first enabled instance loads data; later instances leave the shared profile
		// alone.
		if (m_instance == null)
		{
			m_instance = this;

			// check if a profile data is saved, then reload it, else create one
			if (PlayerPrefs.HasKey("PROFILE_" + MEProfile.PROFILE_DATA_t.REGISTERED.ToString()))
			{
				// Every _Save writes REGISTERED as "OK", so the key is present once at least one
				// save has happened.
				_Reload();
			}
			else
			{
				_Create();
			}
		}
	}

	public static void Reload()
	{
		Instance._Reload();
	}
	protected void _Reload()
	{
		m_status = MEPROFILE_STATUS_t.LOADING;
		string		data;

		//reload common data
		foreach(PROFILE_DATA_t info in Enum.GetValues(typeof(PROFILE_DATA_t)))
		{
			// A key that was never saved comes back as an empty string, so such a field reloads as
			// empty.
			data = PlayerPrefs.GetString("PROFILE_" + info.ToString());
			if (data == null)
			{
				Debug.LogWarning( info + " cannot be reloaded");
				data = string.Empty; 
			}
			m_data[info] = data;
		}
		
		//reload custom data
		if (PlayerPrefs.HasKey("PROFILE_CUSTOMDATALIST"))
		{
			string			list = PlayerPrefs.GetString("PROFILE_CUSTOMDATALIST");
			// Names are restored in their saved order through SetCustom, which merges duplicates;
			// a name containing a comma would split into two entries.
			string[]		cstms = list.Split (',');
			foreach(string cstm in cstms)
			{
				SetCustom(cstm, PlayerPrefs.GetString("PROFILE_CUSTOM_" + cstm));
			}
		}

		// update connexion
		m_data[PROFILE_DATA_t.LASTCONNECT] = System.DateTime.Today.ToShortDateString();
		// Unlike the other reloaded fields, LASTCONNECT is written to PlayerPrefs at once, so the
		// visit date is recorded without waiting for Save.
		PlayerPrefs.SetString("PROFILE_" + PROFILE_DATA_t.LASTCONNECT.ToString(), System.DateTime.Today.ToShortDateString());


		MEConsole.Log("[MEProfile] Loaded");
		m_status = MEPROFILE_STATUS_t.LOADED;
	}

	public static void Create()
	{
		Instance._Create();
	}
	protected void _Create()
	{
		// create a new profile
		m_status = MEPROFILE_STATUS_t.CREATING;

		foreach(PROFILE_DATA_t info in Enum.GetValues(typeof(PROFILE_DATA_t)))
		{
			// Resets every key to empty so that later direct indexing finds each one; only the
			// dates, the volumes and MONEY get non-empty defaults.
			m_data[info] = string.Empty;
		}

		m_data[PROFILE_DATA_t.LASTCONNECT] 					= System.DateTime.Today.ToShortDateString();
		m_data[PROFILE_DATA_t.FIRSTCONNECT]					= System.DateTime.Today.ToShortDateString();
		m_data[PROFILE_DATA_t.OPTIONS_SOUND_EFFECTS_VOLUME]	= MESound.VolumeEffect.ToString();
		m_data[PROFILE_DATA_t.OPTIONS_SOUND_MUSIC_VOLUME]	= MESound.VolumeMusic.ToString();
		// "0" gives the Money getter's int.Parse a number to read on a fresh profile.
		m_data[PROFILE_DATA_t.MONEY]						= "0";
	}

	public static void Save()
	{
		Instance._Save();
	}
	protected void _Save()
	{
		foreach(KeyValuePair<PROFILE_DATA_t, string> data in m_data)
		{
			PlayerPrefs.SetString("PROFILE_" + data.Key.ToString(), data.Value);
		}

		// With no custom fields, any PROFILE_CUSTOMDATALIST already in PlayerPrefs is left as it
		// is.
		if (m_customFields.Count > 0)
		{
			string			list = null;
			foreach(CUSTOM_DATA data in m_customFields)
			{
				// Builds "a,b,c": the first name starts the list, and each later name is added
				// after a comma.
				if (list == null)
				{
					list = data.name;
				}
				else
					list += "," + data.name;
				PlayerPrefs.SetString("PROFILE_CUSTOM_" + data.name, data.value);
			}

			PlayerPrefs.SetString("PROFILE_CUSTOMDATALIST", list);
		}
		PlayerPrefs.SetString("PROFILE_" + PROFILE_DATA_t.REGISTERED.ToString(), "OK");
		MEConsole.Log("[MEProfile] Save", true);
	}

	public static void EraseProfile (bool a_notifications = false)
	{
		foreach(PROFILE_DATA_t info in Enum.GetValues(typeof(PROFILE_DATA_t)))
		{
			PlayerPrefs.DeleteKey("PROFILE_" + info.ToString());
		}

		// Custom keys are deleted before m_customFields is cleared below, because their names come
		// from that list.
		foreach(CUSTOM_DATA custom in Instance.m_customFields)
		{
			PlayerPrefs.DeleteKey("PROFILE_CUSTOM_" + custom.name);
		}
		PlayerPrefs.DeleteKey("PROFILE_CUSTOMDATALIST");

		//remove all profile data
		Instance.m_data.Clear();
		// Create then refills every enum key with its default in memory only, so no profile keys
		// are in PlayerPrefs until the next Save.
		Instance.m_customFields.Clear();

		// create a new profile
		Create();

		MEConsole.Log("[MEProfile] Profile erased", true);
	}

	public static void UpdateProfile ()
	{
		Instance._UpdateProfile();
	}
	protected void _UpdateProfile ()
	{
		// Form keys are matched against enum names such as "MAIL"; unmatched keys are ignored, and
		// Save runs only when form data exists.
		if (MEMenu.formData != null)
		{
			//update each field 
			foreach(PROFILE_DATA_t data in Enum.GetValues(typeof(PROFILE_DATA_t)))
			{
				if (MEMenu.formData.ContainsKey(data.ToString()))
				{
					m_data[data] = MEMenu.formData[data.ToString()];
				}
			}

			Save ();
		}
	}

	public static string GetValue (PROFILE_DATA_t a_value)
	{
		return Instance._GetValue(a_value);
	}
	protected string _GetValue (PROFILE_DATA_t a_value)
	{
		// Unlike the typed accessors, this returns an empty string for a missing key instead of
		// letting the dictionary indexer throw.
		if (m_data.ContainsKey(a_value))
		{
			return m_data[a_value];
		}
		return string.Empty;
	}

	////////
	// ACCESSORS
	////////
	public static string id
	{
		get { return Instance.m_data[PROFILE_DATA_t.ID]; }
		set { Instance.m_data[PROFILE_DATA_t.ID] = value; }
	}

	public static string mail
	{
		get { return Instance.m_data[PROFILE_DATA_t.MAIL]; }
		set { Instance.m_data[PROFILE_DATA_t.MAIL] = value; }
	}

	public static string password
	{
		get { return Instance.m_data[PROFILE_DATA_t.PASSWORD]; }
		set { Instance.m_data[PROFILE_DATA_t.PASSWORD] = value; }
	}

	public static string lastName
	{
		get { return Instance.m_data[PROFILE_DATA_t.LASTNAME]; }
		set { Instance.m_data[PROFILE_DATA_t.LASTNAME] = value; }
	}

	public static string firstName
	{
		get { return Instance.m_data[PROFILE_DATA_t.FIRSTNAME]; }
		set { Instance.m_data[PROFILE_DATA_t.FIRSTNAME] = value; }
	}

	public static string pseudo
	{
		get { return Instance.m_data[PROFILE_DATA_t.PSEUDO]; }
		set { Instance.m_data[PROFILE_DATA_t.PSEUDO] = value; }
	}

	public static string dateBirth
	{
		get { return Instance.m_data[PROFILE_DATA_t.DATEBIRTH]; }
		set { Instance.m_data[PROFILE_DATA_t.DATEBIRTH] = value; }
	}

	public static string FacebookID
	{
		get { return Instance.m_data[PROFILE_DATA_t.FB_ID]; }
		set { Instance.m_data[PROFILE_DATA_t.FB_ID] = value; }
	}

	public static string FacebookToken
	{
		get { return Instance.m_data[PROFILE_DATA_t.FB_TOKEN]; }
		set { Instance.m_data[PROFILE_DATA_t.FB_TOKEN] = value; }
	}

	public static string CreationDate
	{
		get { return Instance.m_data[PROFILE_DATA_t.FIRSTCONNECT]; }
	}

	public static string LastConnexion
	{
		get { return Instance.m_data[PROFILE_DATA_t.LASTCONNECT]; }
	}

	public static string Avatar
	{
		get { return Instance.m_data[PROFILE_DATA_t.AVATAR]; }
		set { Instance.m_data[PROFILE_DATA_t.AVATAR] = value; }
	}

	public static MENotificationStatus NotifsStatus
	{
		get
		{
			// An empty value means no status was stored and gives NEW; a non-empty value that
			// names no enum member makes Enum.Parse throw.
			if (GetValue(PROFILE_DATA_t.NOTIFSSTATUS) != string.Empty)
			{
				return (MENotificationStatus)Enum.Parse (typeof(MENotificationStatus), GetValue(PROFILE_DATA_t.NOTIFSSTATUS));
			}
			return MENotificationStatus.NEW;
		}
		set
		{
			Instance.m_data[PROFILE_DATA_t.NOTIFSSTATUS] = value.ToString();
		}
	}

	public static string NotifsToken
	{
		get { return Instance.m_data[PROFILE_DATA_t.NOTIFSTOKEN]; }
		set { Instance.m_data[PROFILE_DATA_t.NOTIFSTOKEN] = value; }
	}

	public static float Options_Effects_Volume
	{
		get 
		{
			// Falls back to 1 when the key is missing or its text does not parse, and logs the
			// text that failed to parse.
			if (Instance.m_data.ContainsKey(PROFILE_DATA_t.OPTIONS_SOUND_EFFECTS_VOLUME))
			{
				float		ret;
				if (float.TryParse(Instance.m_data[PROFILE_DATA_t.OPTIONS_SOUND_EFFECTS_VOLUME], out ret))
				{
					return ret;
				}
				Debug.Log (Instance.m_data[PROFILE_DATA_t.OPTIONS_SOUND_EFFECTS_VOLUME]);
			}
			return 1f;
		}
		set { Instance.m_data[PROFILE_DATA_t.OPTIONS_SOUND_EFFECTS_VOLUME] = value.ToString(); }
	}

	public static float Options_Music_Volume
	{
		get 
		{
			float		ret;
			// Uses the same fallback of 1, but indexes without a ContainsKey check.
			if (float.TryParse(Instance.m_data[PROFILE_DATA_t.OPTIONS_SOUND_MUSIC_VOLUME], out ret))
			{
				return ret;
			}
			return 1f;
		}
		set { Instance.m_data[PROFILE_DATA_t.OPTIONS_SOUND_MUSIC_VOLUME] = value.ToString(); }
	}

	public static List<MEAchievement> Achievements
	{
		// Stored as XML text; an empty stored value returns the default, null, from
		// MEData.Deserialize.
		get { return MEData.Deserialize<List<MEAchievement>>(Instance.m_data[PROFILE_DATA_t.ACHIEVEMENTS]); }
		set { Instance.m_data[PROFILE_DATA_t.ACHIEVEMENTS] = MEData.Serialize<List<MEAchievement>>(value); }
	}

	public static int Money
	{
		// int.Parse throws on an empty or non-numeric stored value; the "0" from _Create covers a
		// new profile.
		get { return int.Parse(Instance.m_data[PROFILE_DATA_t.MONEY]); }
		set { Instance.m_data[PROFILE_DATA_t.MONEY] = value.ToString(); }
	}

	public static string Region
	{
		get { return Instance.m_data[PROFILE_DATA_t.REGION]; }
		set { Instance.m_data[PROFILE_DATA_t.REGION] = value; }
	}

	public static string GetCustom (string a_name)
	{
		if (Instance.m_customFields.Count != 0)
		{
			CUSTOM_DATA		custom = Instance.m_customFields.Find(delegate (CUSTOM_DATA a_custom){return a_name == a_custom.name;});
			if (custom != null)
			{
				return custom.value;
			}
		}
		return string.Empty;
	}

	public static void SetCustom (string a_name, string a_value)
	{
		// Empty names are ignored, and an existing name has its value overwritten, so each name
		// appears only once in m_customFields.
		if (a_name == string.Empty)
			return;

		CUSTOM_DATA		custom = Instance.m_customFields.Find(delegate (CUSTOM_DATA a_custom){return a_name == a_custom.name;});
		if (custom != null)
		{
			custom.value = a_value;
		}
		else
		{
			Instance.m_customFields.Add(new CUSTOM_DATA(a_name, a_value));
		}
	}

	public static bool AreNotificationsRegistered
	{
		// This checks PlayerPrefs, not memory; since _Save writes every key, it is true after any
		// save even when the token is empty.
		get { return PlayerPrefs.HasKey("PROFILE_" + MEProfile.PROFILE_DATA_t.NOTIFSTOKEN.ToString()); }
	}

	public static void Log ()
	{
		MEConsole.Log ("Profile common data =");
		foreach(MEProfile.PROFILE_DATA_t		common in Enum.GetValues(typeof(MEProfile.PROFILE_DATA_t)))
		{
			// The password and the two tokens print as asterisks, while custom field values print
			// as they are.
			bool	isSecret = (common == PROFILE_DATA_t.PASSWORD || common == PROFILE_DATA_t.FB_TOKEN || common == PROFILE_DATA_t.NOTIFSTOKEN);
			MEConsole.Log("     -" + common.ToString() + " ::: " + (isSecret ? "****" : GetValue(common)));
		}
		MEConsole.Log ("Profile custom data =");
		foreach(MEProfile.CUSTOM_DATA		custom in Instance.m_customFields)
		{
			MEConsole.Log("     *" + custom.name + " ::: " + custom.value);
		}
	}
}
