/*
 * Wraps each server command in a static method. The method packs its arguments into a
 * name-to-value dictionary, sometimes adds a dictionary of per-field flags, and passes both with a
 * command name to MEServerDialog.Instance.computeCommand. Each passes a callback that inspects the
 * MEHttpConnection it receives: state DONE sends m_result to the success handler, and any other
 * state goes to the error handler. Either handler may be null and is then skipped. No method
 * returns a result, so callers learn the outcome only through these handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Static helpers sending the game's http commands to the server.
/// </summary>
public class HttpRequests : MonoBehaviour
{
	

	
    /// <summary>
    /// Action called when a Subscribe.
    /// </summary>
    /// <param name="a_lastname">
    /// A <see cref="System.String"/> : last name.
    /// </param>
    /// <param name="a_firstname">
    /// A <see cref="System.String"/> : first name.
    /// </param>
    /// <param name="a_region">
    /// A <see cref="System.Int32"/> : region.
    /// </param>
    /// <param name="a_email">
    /// A <see cref="System.String"/> : email.
    /// </param>
    /// <param name="a_pwd">
    /// A <see cref="System.String"/> : password
    /// </param>
    public static void Suscribe(string a_lastname, string a_firstname, int a_region, string a_email, string a_pwd, Action<string> a_handler, Action<string> a_handlerError)
	{
        // The keys nom, prenom, region, email and pwd are the field names sent for the command.
        // The region is sent as its decimal string, so 5 becomes "5".
        Dictionary<string, string> l_parameters = new Dictionary<string, string>();
        l_parameters.Add("nom", a_lastname);
        l_parameters.Add("prenom", a_firstname);
        l_parameters.Add("region", a_region.ToString());
        l_parameters.Add("email", a_email);
        l_parameters.Add("pwd", a_pwd);
 
        // Every sent field has a matching flag here, and only pwd is true. When adding a field,
        // keep the keys of the two dictionaries aligned.
        Dictionary<string, bool> l_requiredItems = new Dictionary<string, bool>();
        l_requiredItems.Add("nom", false);
        l_requiredItems.Add("prenom", false);
        l_requiredItems.Add("region", false);
        l_requiredItems.Add("email", false);
        l_requiredItems.Add("pwd", true);  

        // The command name is add_user. The lambda below is the only place the outcome is reported
        // to the caller.
        MEServerDialog.Instance.computeCommand ("add_user",
		                                        (MEHttpConnection a_request) =>
	                                            {
                                                    // Only DONE counts as success. Every other state
                                                    // goes to the error path, whatever the result text
                                                    // holds.
                                                    if(a_request.connexionState == MEHTTP_STATE_t.DONE)
                                                    {
                                                        // The success handler receives the raw result text;
                                                        // parsing it is left to the caller.
                                                        if(a_handler != null)
                                                            a_handler(a_request.m_result);
                                                    }
                                                    else
                                                    {
                                                        // The error handler gets a fixed message here
                                                        // instead of a_request.m_result, so result text from
                                                        // a failed request is not passed on.
                                                        if(a_handlerError != null)
                                                            a_handlerError("Erreur de connexion");
                                                    }
	                                            },
		                                        l_parameters,
		                                        l_requiredItems);
		
	}
	
	//-----------------------
	
	public static void RecoverPassword(string a_email, Action<string> a_handler, Action<string> a_handlerError)
	{
        // Only the email is sent, and its flag is false.
        Dictionary<string, string> l_parameters = new Dictionary<string, string>();
        l_parameters.Add("email", a_email);
    	
        Dictionary<string, bool> l_requiredItems = new Dictionary<string, bool>();
        l_requiredItems.Add("email", false);

        // The command is recover_password, with the same callback shape as the other commands.
        MEServerDialog.Instance.computeCommand ("recover_password",
		                                        (MEHttpConnection a_request) =>
	                                            {
                                                    if(a_request.connexionState == MEHTTP_STATE_t.DONE)
                                                    {
                                                        if(a_handler != null)
                                                            a_handler(a_request.m_result);
                                                    }
                                                    else
                                                    {
                                                        // As in Suscribe, a failure reports the fixed
                                                        // message and not the request's result text.
                                                        if(a_handlerError != null)
                                                            a_handlerError("Erreur de connexion");
                                                    }
	                                            },
		                                        l_parameters,
		                                        l_requiredItems);
		
	}
	
	//-----------------------
	
	public static void ResetPassword(string a_email, string a_pwd, string a_activationCode, Action<string> a_handler, Action<string> a_handlerError)
	{
	    Debug.Log("LOGIN === "+a_email);
        // Sends the email, the new password, and a_activationCode under the key code. Only pwd is
        // flagged true.
        Dictionary<string, string> l_parameters = new Dictionary<string, string>();
        l_parameters.Add("email", a_email);
        l_parameters.Add("pwd", a_pwd);
        l_parameters.Add("code", a_activationCode);
        
        Dictionary<string, bool> l_requiredItems = new Dictionary<string, bool>();
        l_requiredItems.Add("email", false);
        l_requiredItems.Add("pwd", true);  
        l_requiredItems.Add("code", false);  

        // The command is reset_password.
        MEServerDialog.Instance.computeCommand ("reset_password",
		                                        (MEHttpConnection a_request) =>
	                                            {
                                                    if(a_request.connexionState == MEHTTP_STATE_t.DONE)
                                                    {
                                                        if(a_handler != null)
                                                            a_handler(a_request.m_result);
                                                    }
                                                    else
                                                    {
                                                        // From this command on, the error handler receives
                                                        // a_request.m_result as is, not a fixed message.
                                                        if(a_handlerError != null)
                                                            a_handlerError(a_request.m_result);
                                                    }
	                                            },
		                                        l_parameters,
		                                        l_requiredItems);
		
	}
	
	//-----------------------


    /// <summary>
    /// Action called when a Login.
    /// </summary>
    /// <param name="a_email">
    /// A <see cref="System.String"/> : email.
    /// </param>
    /// <param name="a_pwd">
    /// A <see cref="System.String"/> : password
    /// </param>
    public static void Login(string a_email, string a_pwd, Action<string> a_handler, Action<string> a_handlerError)
	{
	    Debug.Log("LOGIN === "+a_email);
        // Sends only the email and the password.
        Dictionary<string, string> l_parameters = new Dictionary<string, string>();
        l_parameters.Add("email", a_email);
        l_parameters.Add("pwd", a_pwd);
        
        // As in the other commands that send a password, pwd is the only field flagged true.
        Dictionary<string, bool> l_requiredItems = new Dictionary<string, bool>();
        l_requiredItems.Add("email", false);
        l_requiredItems.Add("pwd", true);  

        // The command is login; the success handler gets the raw result text.
        MEServerDialog.Instance.computeCommand ("login",
		                                        (MEHttpConnection a_request) =>
	                                            {
                                                    if(a_request.connexionState == MEHTTP_STATE_t.DONE)
                                                    {
                                                        if(a_handler != null)
                                                            a_handler(a_request.m_result);
                                                    }
                                                    else
                                                    {
                                                        if(a_handlerError != null)
                                                            a_handlerError(a_request.m_result);
                                                    }
	                                            },
		                                        l_parameters,
		                                        l_requiredItems);
		
	}
	
	//-----------------------
    /// <summary>
    /// Action called when the login with a Facebook id.
    /// </summary>
    /// <param name="a_fbId">
    /// A <see cref="System.String"/> : Facebook id.
    /// </param>
    public static void LoginFB(string a_fbId, Action<string> a_handler, Action<string> a_handlerError)
	{
		
        // Only the Facebook id is sent. computeCommand is called with three arguments and no flag
        // dictionary.
        Dictionary<string, string> l_parameters = new Dictionary<string, string>();
        l_parameters.Add("fb_id", a_fbId);

        MEServerDialog.Instance.computeCommand ("login_fb",
		                                        (MEHttpConnection a_request) =>
	                                            {
                                                    if(a_request.connexionState == MEHTTP_STATE_t.DONE)
                                                    {
                                                        if(a_handler != null)
                                                            a_handler(a_request.m_result);
                                                    }
                                                    else
                                                    {
                                                        if(a_handlerError != null)
                                                            a_handlerError(a_request.m_result);
                                                    }
	                                            },
		                                        l_parameters
		                                        );
		
	}

	//-----------------------
	
	public static void FBUpdateInfos(string a_fbId, string a_fbInfos, Action<string> a_handler, Action<string> a_handlerError)
	{
        // fb_infos is sent exactly as the caller passes it; nothing here builds or checks it.
        Dictionary<string, string> l_parameters = new Dictionary<string, string>();
        l_parameters.Add("fb_id", a_fbId);
        l_parameters.Add("fb_infos", a_fbInfos);
        // The command is update_fb_infos; like login_fb, it passes no flags.
        MEServerDialog.Instance.computeCommand ("update_fb_infos",
		                                        (MEHttpConnection a_request) =>
	                                            {
                                                    if(a_request.connexionState == MEHTTP_STATE_t.DONE)
                                                    {
                                                        if(a_handler != null)
                                                            a_handler(a_request.m_result);
                                                    }
                                                    else
                                                    {
                                                        if(a_handlerError != null)
                                                            a_handlerError(a_request.m_result);
                                                    }
	                                            },
		                                        l_parameters
		                                        );
		
	}

	//-----------------------
	
	
	public static void SetInfo(Dictionary<string, string> a_info, Action<string> a_handler, Action<string> a_handlerError)
	{
	
        // The caller's dictionary is passed straight in as the parameter set, so its keys become
        // the field names sent, with no flag dictionary. A null or empty a_info is not checked
        // here.
        MEServerDialog.Instance.computeCommand ("set_info",
		                                        (MEHttpConnection a_request) =>
	                                            {
                                                    if(a_request.connexionState == MEHTTP_STATE_t.DONE)
                                                    {
                                                        if(a_handler != null)
                                                            a_handler(a_request.m_result);
                                                    }
                                                    else
                                                    {
                                                        if(a_handlerError != null)
                                                            a_handlerError(a_request.m_result);
                                                    }
	                                            },
		                                        a_info
		                                        );
		
	}

	//-----------------------
	
	
	public static void ResetInfos(string a_nom, string a_prenom, string a_pwd, string a_oldPwd, Action<string> a_handler, Action<string> a_handlerError)
	{

		
		
        // Sends the new names, the new password, and the old password under old_pwd.
        Dictionary<string, string> l_parameters = new Dictionary<string, string>();
        l_parameters.Add("nom", a_nom);
        l_parameters.Add("prenom", a_prenom);
        l_parameters.Add("pwd", a_pwd);
        l_parameters.Add("old_pwd", a_oldPwd);
    	
        // Both password fields, pwd and old_pwd, are flagged true; the name fields are false.
        Dictionary<string, bool> l_requiredItems = new Dictionary<string, bool>();
        l_requiredItems.Add("nom", false);
        l_requiredItems.Add("prenom", false);
        l_requiredItems.Add("pwd", true);
        l_requiredItems.Add("old_pwd", true);

        // The command is reset_infos.
        MEServerDialog.Instance.computeCommand ("reset_infos",
		                                        (MEHttpConnection a_request) =>
	                                            {
                                                    if(a_request.connexionState == MEHTTP_STATE_t.DONE)
                                                    {
                                                        if(a_handler != null)
                                                            a_handler(a_request.m_result);
                                                    }
                                                    else
                                                    {
                                                        if(a_handlerError != null)
                                                            a_handlerError(a_request.m_result);
                                                    }
	                                            },
		                                        l_parameters,
		                                        l_requiredItems);
		
		
	}

	//-----------------------
	
	
	public static void AddQuestion(string a_question, System.Collections.Generic.List<string> a_answers, string a_categ, Action<string> a_handler, Action<string> a_handlerError)
	{

        // Exactly four answers are required. Any other count logs a message and returns before any
        // request, and neither handler is called.
        if (a_answers.Count != 4)
        {
            MEConsole.Log("Proposition error : Answer count = " + a_answers.Count + " != 4", true);
            return;
        }

        Dictionary<string, string> l_parameters = new Dictionary<string, string>();
        l_parameters.Add("question", a_question);
        // Answers go out in list order as reponse1 to reponse4; a_answers[0] becomes reponse1.
        for(int k=0; k < 4; k++)
            l_parameters.Add("reponse" + (k+1), a_answers[k]);

        // region_id is not an argument. It is the string last stored in MEProfile.Region, for
        // example by FranceRegionMap.SaveRegion.
        l_parameters.Add("region_id", MEProfile.Region);
        // The category is sent as the caller's string under cat_id, unchanged.
        l_parameters.Add("cat_id", a_categ);
    	
        // The command is propose_question, with no flag dictionary.
        MEServerDialog.Instance.computeCommand ("propose_question",
		                                        (MEHttpConnection a_request) =>
	                                            {
                                                    if(a_request.connexionState == MEHTTP_STATE_t.DONE)
                                                    {
                                                        if(a_handler != null)
                                                            a_handler(a_request.m_result);
                                                    }
                                                    else
                                                    {
                                                        if(a_handlerError != null)
                                                            a_handlerError(a_request.m_result);
                                                    }
	                                            },
		                                        l_parameters);
		                                        
		
		
	}

	//-----------------------
	
	public static void GetStatsProfil(Action<string> a_handler, Action<string> a_handlerError)
	{   	
        // get_profil is sent with no parameters; only the command name and the callback are
        // passed.
        MEServerDialog.Instance.computeCommand ("get_profil",
		                                        (MEHttpConnection a_request) =>
	                                            {
                                                    if(a_request.connexionState == MEHTTP_STATE_t.DONE)
                                                    {
                                                        if(a_handler != null)
                                                            a_handler(a_request.m_result);
                                                    }
                                                    else
                                                    {
                                                        if(a_handlerError != null)
                                                            a_handlerError(a_request.m_result);
                                                    }
	                                            });		
	}
	
}
