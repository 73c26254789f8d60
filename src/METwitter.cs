/*
 * Wraps Twitter as a singleton that is found on a scene object named "METwitter", with the
 * component added there if that object lacks it. Awake registers the first instance and calls
 * InitTwitter. Through the static m_init, InitTwitter runs its body only once per process: it logs
 * the consumer key and leaves m_initialized false. isSessionValid always returns false, so the
 * request methods never reach the branch where they build their parameter dictionaries, and the
 * share methods only log their calls through MEConsole.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class METwitter : MonoBehaviour
{
    private static METwitter m_instance = null;
    public static METwitter Instance {
        // If no object named "METwitter" exists, this logs an error and returns null. The next
        // access searches again.
        get {
        if(m_instance == null)
        {
            GameObject l_go = GameObject.Find("METwitter");
            if (l_go!=null)
            {
                m_instance = l_go.GetComponent<METwitter>();
                if (m_instance == null)
                {
                    m_instance = l_go.AddComponent<METwitter>();
                }
            }
            else
            {
                Debug.LogError("MEngine ::: Twiter not found on scene");
            }
        }
            return m_instance;
        }
    }

    /// <summary>
    /// Public and static. Once it is set, InitTwitter on any later instance returns without doing
    /// anything.
    /// </summary>
    public static bool m_init = false;
    protected static bool m_initialized = false;

    // Friends list info
    public static List<int> m_friendsList = null;

    public System.Action<object> onReturnOfRequest = null;
    public System.Action<string> onErrorOnRequest = null;

    public string consumerKey = string.Empty;
    public string consumerSecret = string.Empty;

    /// <summary>
    /// Used as the screen_name parameter in followApp.
    /// </summary>
    public string pageid = "ChickenFightTest"; // page to follow

    // -----------------------------------------------------------------------------
    void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }        
        
        MEConsole.Log("TWITTER FOUND");

        InitTwitter();
    }

    // -----------------------------------------------------------------------------
    void OnDisable()
    {
    }

    // -----------------------------------------------------------------------------
    public bool isSystemTweetAvailable()
    {
        return true;
    }

    // -----------------------------------------------------------------------------
    private bool isInitValid
    {
        get
        {
            return m_initialized;
        }
    }

    // -----------------------------------------------------------------------------
    public bool isSessionValid
    {
        get
        {
            return (false);
        }
    }

    // -----------------------------------------------------------------------------
    public void InitTwitter()
    {
        if (m_init == false)
        {
            m_init = true;
            m_initialized = false;

            MEConsole.Log("INIT TWITTER APP ID= "+consumerKey, true);

            return;
        }
    }

    // -----------------------------------------------------------------------------
    public void Login()
    {
        // The else branch covers both an existing session and an init that is not yet valid, so
        // "ALREADY LOGGED" is logged in either case.
        if (isInitValid == true && ! isSessionValid )
        {
            MEConsole.Log("LOGIN TWITTER");
        } else
        {
            MEConsole.Log("TWITTER ALREADY LOGGED");
        }
    }

    /// <summary>
    /// The success handler is called only from the branch where a session is already valid.
    /// </summary>
    public void Login(Action a_handlerSucceeded, Action<string> a_handlerFailed = null)
    {
        if(isInitValid == true && ! isSessionValid)
        { 
            MEConsole.Log("LOGIN TWITTER");
        }else if(isSessionValid == true)
        {
            MEConsole.Log("TWITTER ALREADY LOGGED");
            a_handlerSucceeded();
        }
    }

    // -----------------------------------------------------------------------------
    public void Logout()
    {
    }

    // -----------------------------------------------------------------------------
    void OnApplicationQuit()
    {
        // Logs out when the application quits.
        Logout();
    }

    // -----------------------------------------------------------------------------
    public string getUserName()
    {
        // Both branches return an empty string, whether or not a session is valid.
        if (isSessionValid)
        {
            return (string.Empty);
        }
        return (string.Empty);
    }

    // -----------------------------------------------------------------------------
    public void shareText(string a_status)
    {
        MEConsole.Log("Call shareText " + a_status);
    }

    public void shareTextWithImage(string a_status, string a_path_image)
    {
        MEConsole.Log("Call shareTextWithImage " + a_status);
    }

    // -----------------------------------------------------------------------------
    public void requestFriends()
    {
        MEConsole.Log("Call requestFriends " + getUserName());
        if (isSessionValid == true)
        {
            MEConsole.Log("session OK " + getUserName());
            Dictionary<string, string> l_params = new Dictionary<string, string>();
        }
    }

    // -----------------------------------------------------------------------------
    public void requestFriendData(string user_id)
    {
        if (isSessionValid==true)
        {
            Dictionary<string, string> l_params = new Dictionary<string, string>();
            // Parameters for a single user lookup: include_entities and the user_id that the
            // caller passed in.
            l_params.Add("include_entities", "true");
            l_params.Add("user_id", user_id);
        }
    }

    // -----------------------------------------------------------------------------
    public void requestMyFullData()
    {
        MEConsole.Log("Call requestMyFullData "+getUserName());
        if (isSessionValid==true)
        {
            MEConsole.Log("session OK "+getUserName());
            Dictionary<string, string> l_params = new Dictionary<string, string>();
            l_params.Add("include_entities", "true");
        }
    }

    // -----------------------------------------------------------------------------
    public void followApp()
    {
        if (isSessionValid==true)
        {
            Dictionary<string, string> l_params = new Dictionary<string, string>();
            // Parameters for following the account named by pageid.
            l_params.Add("screen_name", pageid);
            l_params.Add("follow", "true");
        }
    }
}
