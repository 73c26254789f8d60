/*
 * Keeps notification registration state in static fields, so every instance shares it, and Status
 * and Error expose it. ForceRegister, an instance method, resets that shared state to NEW and
 * clears the token, then logs through MEConsole. The other methods shown either return these
 * fields or return fixed values: empty strings, false or null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class MENotifications : MonoBehaviour 
{
	public string m_hashKey = "HASH_KEY_PLACEHOLDER";
	public string m_serverAdress = "http://notifications.example/register.php";
	
	// Save/Load system names
	private const string SaveStatusName = "MENotifications_Status";
	private const string SaveTokenName = "MENotifications_Token";
	
	/// <summary>
	/// Static, so ForceRegister on any instance changes what every caller reads through Status.
	/// </summary>
	private static MENotificationStatus m_status;
	private static MENotificationsError m_error;		
	private static string m_token = string.Empty;
	public static MENotificationStatus Status { get { return m_status; } }
	public static MENotificationsError Error { get { return m_error; } }
	
	
	void Start() 
	{
	}

	public void ForceRegister()
	{
		m_status = MENotificationStatus.NEW;
		m_token = string.Empty;
		MEConsole.Log("[MENotifications] Force register");
	}
	
	void Update() 
	{
		
	}
	
	private void SendToken()
	{

	}
	
	public IEnumerator CheckTokenSent()
	{
        return(null);
	} 
	
	public static bool RecordLocaleNotification(string a_message)
	{
		return false;
	}
	
	public string GetCurrentStatusAsString()
	{
		
		return m_status.ToString();
	}
	
	
	public bool IsSendingToken()
	{
		// Returns true in both the REGISTERED and the SENDINGTOKEN states, not only while a send
		// is in progress.
		return (m_status == MENotificationStatus.REGISTERED || m_status == MENotificationStatus.SENDINGTOKEN);
	}
	
	
	public string GetToken()
	{
		return m_token;
	}
	
	public string GetError()
	{
		return(string.Empty);
	}
	
	public string GetLocaleNotificationsCount()
	{
		return(string.Empty);
	}
	
	public static string GetLocaleNotificationsList()
	{
		return(string.Empty);
	}
	
	
	public void RegisterForRemoteNotifications()
	{
	}
	
	
	public void ScheduleLocaleNotification(string a_message, string a_action = "")
	{
	}

	public static string GetRemoteNotificationsList()
	{
		return(string.Empty);
	}
	
	public static string GetStringStatus()
	{
		return(string.Empty);
	}
	
}
