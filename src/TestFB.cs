/*
 * Test component that exercises MEFacebook. On Start it opens MEConsole and, if a session is
 * already valid, hides the login button and continues as if login had succeeded. A login from the
 * button or from LoginFB chains into fetching the user's info, then their NORMAL profile picture.
 * The picture's size is logged, and the picture is shown on profilGUITexture when one is assigned.
 */
using UnityEngine;
using System;

/// @cond hide_from_doxygen

public class TestFB : MonoBehaviour 
{

    public GUITexture profilGUITexture;

    private bool m_showLoginButton = true;
    
	void Start () 
    {
        MEConsole.Instance.ShowConsole=true;

        if (MEFacebook.Instance.isSessionValid)
        {
            // Only this Start path hides the button. A login through the button leaves it visible.
            m_showLoginButton=false;
            LoginFBSucceeded();
        }
	}

    void OnGUI () 
    {
        // main login button
         if (m_showLoginButton)
         {
             if (GUI.Button(new Rect(10, 10, 100, 50), "Login"))
             {
                 // Passes null as the failure handler, so only success is followed up.
                 MEFacebook.Instance.Login(new System.Action(LoginFBSucceeded), null);     
             }  
         }
    }


    public void LoginFB () 
    {
        MEFacebook.Instance.Login(new System.Action(LoginFBSucceeded), null);     
    }

    public void LogoutFB()
    {
       MEFacebook.Instance.Logout();
    }

    private void LoginFBSucceeded()
    {
        MEConsole.Log("LOGINFB SUCCEEDED");

        MEFacebook.Instance.GetMyInfos(new System.Action(MyInfosSucceeded));
    }

    private void MyInfosSucceeded()
    {
        // Runs from GetMyInfos' success callback, so myUser.id is read after that request reports
        // success.
        MEFacebook.Instance.GetProfilePicture(MEFacebook.Instance.myUser.id, MEFacebook.FacebookPicture_t.NORMAL, new System.Action<Texture2D>((Texture2D a_texture) =>
        {
            MEConsole.Log(" MY PICTURE LOADED === " + a_texture.width + ", " + a_texture.height);
            if (profilGUITexture != null)
            {
                profilGUITexture.texture = a_texture;
            }
        }));
    }

    private void PostSucceeded()
    {
        MEConsole.Log("POST ON WALL = OK");
    }

    private void FriendInfosSucceeded()
    {
        MEConsole.Log("FRIEND INFO LOADED");
    }

}
/// @endcond
