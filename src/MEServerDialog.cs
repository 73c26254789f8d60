using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Sends the game's commands to the server as posted forms and hands each reply to its callback.
/// </summary>
public class MEServerDialog : MonoBehaviour
{
	public string						m_serverUrl			= "http://localhost:8080/";
	/// <summary>
	/// Digest sent in place of the secret items (passwords).
	/// </summary>
	public HASH_METHOD_t				m_hashMethod		= HASH_METHOD_t.SHA256;

	protected static MEServerDialog		m_instance			= null;

	public static MEServerDialog Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = MEngine.Instance.GetComponent<MEServerDialog>();
			}
			if (m_instance == null)
			{
				m_instance = MEngine.Instance.gameObject.AddComponent<MEServerDialog>();
			}
			return m_instance;
		}
	}

	void OnEnable()
	{
		if (m_instance == null)
		{
			m_instance = this;
		}
	}

	/// <summary>
	/// Posts the command with the player's id, the parameters and the files. An empty required item
	/// sends nothing and answers ERROR at once; the items flagged true are sent as their digest.
	/// </summary>
	public void computeCommand(string a_command, Action<MEHttpConnection> a_callback = null, Dictionary<string, string> a_params = null, Dictionary<string, bool> a_required = null, Dictionary<string, byte[]> a_files = null)
	{
		MEHttpConnection	l_connection	= new MEHttpConnection(m_serverUrl);
		WWWForm				l_form			= new WWWForm();

		l_form.AddField("command", a_command);
		if (MEProfile.id != string.Empty)
		{
			l_form.AddField("id", MEProfile.id);
		}

		if (a_required != null)
		{
			foreach (string l_name in a_required.Keys)
			{
				if (a_params == null || !a_params.ContainsKey(l_name) || string.IsNullOrEmpty(a_params[l_name]))
				{
					l_connection.connexionState = MEHTTP_STATE_t.ERROR;
					l_connection.connexionError = "Required field empty: " + l_name;
					MEConsole.Log("[MEServerDialog] " + a_command + " : " + l_connection.connexionError, true);
					if (a_callback != null)
					{
						a_callback(l_connection);
					}
					return;
				}
			}
		}

		if (a_params != null)
		{
			foreach (KeyValuePair<string, string> l_param in a_params)
			{
				bool l_secret = a_required != null && a_required.ContainsKey(l_param.Key) && a_required[l_param.Key];
				l_form.AddField(l_param.Key, l_secret ? _Hash(l_param.Value) : l_param.Value);
			}
		}

		if (a_files != null)
		{
			foreach (KeyValuePair<string, byte[]> l_file in a_files)
			{
				l_form.AddBinaryData(l_file.Key, l_file.Value);
			}
		}

		l_connection.connexionState = MEHTTP_STATE_t.LOADING;
		StartCoroutine(_Send(l_connection, l_form, a_callback));
	}

	private IEnumerator _Send(MEHttpConnection a_connection, WWWForm a_form, Action<MEHttpConnection> a_callback)
	{
		WWW l_www = new WWW(a_connection.m_url, a_form);
		yield return l_www;

		if (string.IsNullOrEmpty(l_www.error))
		{
			a_connection.m_result = l_www.text;
			a_connection.connexionState = MEHTTP_STATE_t.DONE;
		}
		else
		{
			a_connection.connexionError = l_www.error;
			a_connection.connexionState = MEHTTP_STATE_t.ERROR;
			MEConsole.Log("[MEServerDialog] " + a_connection.m_url + " : " + l_www.error, true);
		}

		if (a_callback != null)
		{
			a_callback(a_connection);
		}
	}

	/// <summary>
	/// Lowercase hex digest of the UTF-8 text by m_hashMethod.
	/// </summary>
	private string _Hash(string a_value)
	{
		byte[] l_bytes = Encoding.UTF8.GetBytes(a_value);
		byte[] l_digest;
		switch (m_hashMethod)
		{
		case HASH_METHOD_t.MD5:		l_digest = System.Security.Cryptography.MD5.HashData(l_bytes); break;
		case HASH_METHOD_t.SHA512:	l_digest = System.Security.Cryptography.SHA512.HashData(l_bytes); break;
		default:					l_digest = SHA256.hash(l_bytes); break;
		}
		return Convert.ToHexStringLower(l_digest);
	}
}
