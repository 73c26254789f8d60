// Stand-in for the Facebook sign-in plug-in (MEFacebook): a local session with the machine's user, no network.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MEFacebookFriend
{
	public string id;
	public string name;

	public MEFacebookFriend(string a_id, string a_name)
	{
		id = a_id;
		name = a_name;
	}
}

public class MEFacebook : MonoBehaviour
{
	/// <summary>Picture kinds; the value is the side in pixels of the picture answered.</summary>
	public enum FacebookPicture_t { SMALL = 50, NORMAL = 100, LARGE = 200 }

	private static MEFacebook m_instance = null;
	public static MEFacebook Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new GameObject("MEFacebook").AddComponent<MEFacebook>();
			}
			return m_instance;
		}
	}

	public bool isSessionValid = false;
	public MEFacebookFriend myUser = null;
	/// <summary>The friends using the app: those a test or the host adds, none by default.</summary>
	public List<MEFacebookFriend> friendListWithApp = new List<MEFacebookFriend>();

	private MEFacebookFriend m_sessionUser = null;

	public void Login(Action a_onSuccess, Action a_onError)
	{
		m_sessionUser = new MEFacebookFriend(Environment.UserName, Environment.UserName);
		isSessionValid = true;
		Debug.Log("[MEFacebook] Login as " + m_sessionUser.id);
		if (a_onSuccess != null)
		{
			a_onSuccess();
		}
	}

	public void GetMyInfos(Action a_onSuccess)
	{
		Debug.Log("[MEFacebook] GetMyInfos");
		if (!isSessionValid)
		{
			Debug.Log("[MEFacebook] GetMyInfos without a session");
			return;
		}
		myUser = m_sessionUser;
		if (a_onSuccess != null)
		{
			a_onSuccess();
		}
	}

	public void GetProfilePicture(string a_id, FacebookPicture_t a_size, Action<Texture2D> a_callback)
	{
		Debug.Log("[MEFacebook] GetProfilePicture " + a_id + " " + a_size);
		a_callback(new Texture2D((int)a_size, (int)a_size));
	}

	public void Logout()
	{
		Debug.Log("[MEFacebook] Logout");
		isSessionValid = false;
		m_sessionUser = null;
		myUser = null;
	}
}
