/*
 * Keeps the game's achievement list, restores its progress from the saved profile and then the
 * server, advances it as gameplay reports actions, and shows unlock and progress popups and a
 * drawn list. Control starts in Update, which calls Reload once the profile is logged in. Reload
 * merges saved values and asks the server, whose reply ReceiveAchievementsFromServer parses before
 * setting READY. CheckAchievements, UnlockAchievement and ProgressAchievement are static but act
 * on the single instance through m_instance, so Awake must have run first. Init prepares the skin
 * once MEMenu is ready and is run lazily from either GUI entry point.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// MEAchievements manager.
/// </summary>
public class MEAchievementsManager : MonoBehaviour {
    
    /// <summary>
    /// The skin.
    /// </summary>
    public GUISkin m_skin;

    #region STATIC
    protected static MEAchievementsManager m_instance = null;
    /// <summary>
    /// Falls back to the component on MEngine's object when Awake has not yet stored the instance;
    /// the static methods below read m_instance directly and skip this fallback.
    /// </summary>
    public static MEAchievementsManager Instance {
        get {
            if (m_instance == null) {
                m_instance = MEngine.Instance.GetComponent<MEAchievementsManager>();
            }
            return m_instance;
        }
    }
    #endregion

    #region STATUS
    /// <summary>
    /// The state.
    /// EMPTY  : Waiting initialization
    /// READY  : Achievements loaded
    /// LOCALONLY : User offline or not logged in BUT syncAchieve = true. Achievements loaded local only.
    /// </summary>
    public enum MEAchievementsManagerState
    {
        EMPTY,
        LOADING,
        READY,
        LOCALONLY,
        ERROR
    }
    /// <summary>
    /// A new enum value is its zero member, so the state starts at EMPTY, which is what lets Update
    /// trigger the first Reload.
    /// </summary>
    protected static MEAchievementsManagerState m_state = new MEAchievementsManagerState();
    /// <summary>
    /// Static, so every instance shares it and Init runs at most once per run.
    /// </summary>
    protected static bool m_initialized = false;
    public static MEAchievementsManagerState state
    {
        get { return m_state; }
    }
    
    void Awake() {
        m_instance = this;
    }

    /// <summary>
    /// Must run only after MEMenu is initialised, which is why both GUI entry points check
    /// MEMenu.IsInit before calling it.
    /// </summary>
    void Init() {
        if (m_skin != null)
        {
            MEMenu.Instance.PrepareGUISkin(ref m_skin);
        }

        m_initialized = true;
    }

    #endregion

    #region Data
    /// <summary>
    /// The achievements list.
    /// </summary>
    public List<MEAchievement> m_achievements = new List<MEAchievement>();
    /// <summary>
    /// The default unlocked pictures.
    /// </summary>
    public Texture[] m_defaultPictures = new Texture[3];
    /// <summary>
    /// The default locked pictures.
    /// </summary>
    public Texture[] m_defaultLockedPictures = new Texture[3];
    #endregion

    public void Save()
    {
        // With no achievements, nothing is written, so an existing saved profile is left as it
        // was.
        if (m_achievements.Count == 0)
        {
            Debug.Log("Empty list");
            return;
        }

        // A deep copy: resetting value below changes only what is saved, not m_achievements.
        List<MEAchievement> achievements = MEData.Deserialize<List<MEAchievement>>(MEData.Serialize<List<MEAchievement>>(m_achievements));
        foreach (MEAchievement ma in achievements)
        {
            // Completed achievements keep their value; only unfinished dontSave ones are stored
            // with zero progress.
            if (!ma.completed && ma.dontSave)
            {
                ma.value = 0;
            }
        }

        // The profile receives the copy, and MEProfile.Save then persists it.
        MEProfile.Achievements = achievements;
        MEProfile.Save();
    }

    public void Reload()
    {
        // Without a saved list the local values stay as set in the inspector, and only the server
        // request below can change them.
        if (MEProfile.Achievements != null)
        {
            // Saved entries are matched to m_achievements by id, as drawing the list may sort it;
            // any change in list size discards the whole saved profile.
            if (m_achievements.Count != MEProfile.Achievements.Count)
            {
                MEProfile.Achievements.Clear();
                MEConsole.Log("[MEAchievements] Wrong achievement counts. Clean save", false);
            }
            else
            {
                for (int i = 0; i < MEProfile.Achievements.Count; i++)
                {
                    MEAchievement l_saved = MEProfile.Achievements.Find(a_saved => a_saved.id == m_achievements[i].id);
                    // dontSave achievements restart at zero each session, but their completed and
                    // serverSync flags are still restored.
                    if (m_achievements[i].dontSave)
                    {
                        m_achievements[i].value = 0;
                    }
                    else
                    {
                        m_achievements[i].value = l_saved.value;
                    }

                    m_achievements[i].completed = l_saved.completed;
                    m_achievements[i].serverSync = l_saved.serverSync;
                }
            }
        }

        // Only device reachability is checked; when offline the local values stand and the state
        // becomes LOCALONLY.
        if (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable) {
            Dictionary<string, string> data = new Dictionary<string, string>();
            // The reply arrives in ReceiveAchievementsFromServer, which moves the state on to
            // READY or ERROR.
            MEServerDialog.Instance.computeCommand("get_achievements", ReceiveAchievementsFromServer, data, null, null);
            m_state = MEAchievementsManagerState.LOADING;
        } else {
            m_state = MEAchievementsManagerState.LOCALONLY;
        }
    }

    public void Update() {
        // Only EMPTY triggers a reload, and no shown code sets EMPTY again, so Reload runs once
        // per session after login.
        if (m_state == MEAchievementsManagerState.EMPTY && MEProfile.GlobalState == MEProfile.MEPROFILE_GLOBAL_STATUS_t.LOGGEDIN)
        {
            Reload();
        }
    }
    
    public void ReceiveAchievementsFromServer(MEHttpConnection a_connexion)
    {
        // A "wrong_params" reply marks ERROR and leaves local values untouched.
        if(a_connexion.m_result == "wrong_params")
        {
            MEConsole.Log("Wrong Params", true);
            m_state = MEAchievementsManagerState.ERROR;
            return;
        }

        // An empty reply skips parsing but still ends in READY, keeping the local values.
        if (a_connexion.m_result != string.Empty)
        {
            string[] achievementsDATA = a_connexion.m_result.Split(';');

            // A single field means the reply holds no ';' separator, so it is logged; it is still
            // parsed as a record below, and skipped when it has no numeric id.
            if(achievementsDATA.Length == 1)
            {
                Debug.LogWarning(achievementsDATA[0]);
            }

            foreach (string data in achievementsDATA)
            {
                // Each record is "id,completed,value,unlockDate"; ids unknown locally are ignored, as
                // is a field with no id, such as the empty one after a trailing ';' or a message.
                // Parse calls throw on malformed fields, leaving the state at LOADING.
                string[] datas = data.Split(',');

                int id;
                if (!int.TryParse(datas[0], out id))
                {
                    continue;
                }

                // The server's completed flag, value and unlock date overwrite the local ones, so
                // the server wins over the saved profile.
                MEAchievement ma = m_achievements.Find(achievement => achievement.id == id);

                if (ma != null)
                {
                    ma.completed = bool.Parse(datas[1]);
                    ma.value = int.Parse(datas[2]);
                    ma.unlockDate = DateTime.Parse(datas[3]);
                }
            }
        }

        m_state = MEAchievementsManagerState.READY;
    }

    /// <summary>
    /// Always true; nothing in this class reads it.
    /// </summary>
    public static bool IsActive {
        get { return true; }
    }
    /// <summary>
    /// Only logs the result, and on success the local user's name and friend count.
    /// </summary>
    protected void AuthentificationCB(bool a_result)
    {
        MEConsole.Log("Authentification result : " + a_result, true);
        if (a_result)
        {
            MEConsole.Log("Social.localUser.userName : " + Social.localUser.userName, true);
            MEConsole.Log("Social.localUser.friends.Count = " + Social.localUser.friends.Length,true);
        }
    }

    /// <summary>
    /// Checks the achievements.
    /// </summary>
    /// <param name="a_action">A action.</param>
    /// <param name="a_value">A value.</param>
    /// <param name="a_filter">A filter.  Useful of you want you set the action only on one stat.  for answering question in category for example.  Filter is the value of the category.</param>
    public static void CheckAchievements( string a_action, int a_value, int a_filter = -1)
    {
        // Completed achievements are skipped, so neither a canceling action nor further progress
        // affects them.
        foreach (MEAchievement ma in m_instance.m_achievements)
        {
            if (ma.completed)
            {
                continue;
            }

            // A canceling action takes precedence: if the same action is also the trigger, the
            // achievement is reset rather than advanced.
            if (ma.cancelingActions.Contains(a_action))
            {
                ma.Reset();
            }
            else if (ma.action == a_action)
            {
                // UpdateValue returning true means the goal is met; otherwise a progress popup is
                // shown only when displayProgress is set.
                if (ma.UpdateValue(a_value, a_filter)) {
                    UnlockAchievement(ma);
                } else if (ma.displayProgress) {
                    ProgressAchievement(ma);
                }
            }
        }
    }

    /// <summary>
    /// Progresses achievement.
    /// </summary>
    /// <param name="a_achievement">A achievement.</param>
    public static void ProgressAchievement(MEAchievement a_achievement) {
        // CheckAchievements already checks this, but direct callers may pass achievements without
        // it, which then only sync.
        if (a_achievement.displayProgress) {
            m_instance.AddNotification(a_achievement);
        }
        
        // dontSave progress is never sent to the server, matching Save and Reload, which discard
        // it.
        if (!a_achievement.dontSave)
        {
            a_achievement.SyncWithServer();
        }
    }

    /// <summary>
    /// Unlocks an achievement.
    /// </summary>
    /// <param name="a_achievement">A achievement.</param>
    public static void UnlockAchievement(MEAchievement a_achievement)
    {
        // Completed is set before AddNotification, so the popup takes the unlocked picture and the
        // longer display time.
        a_achievement.completed = true;
        MEConsole.Log("[Achievement]" + a_achievement.name + " UNLOCKED",false);

        m_instance.AddNotification(a_achievement);

        // Unlike progress, an unlock is synced and saved even for dontSave achievements.
        a_achievement.SyncWithServer();

        m_instance.Save();
    }

    /// <summary>
    /// Unlocks an achievement.
    /// </summary>
    /// <param name="a_name">A name.</param>
    public static void UnlockAchievement(string a_name)
    {
        // Only the first achievement with this name is unlocked, and an unknown name is ignored;
        // completed is not checked, so an unlocked one is announced and saved again.
        MEAchievement ma = m_instance.m_achievements.Find(a_achievement => a_achievement.name == a_name);
        if (ma != null)
        {
            UnlockAchievement(ma);
        }
    }

    /// <summary>
    /// Gets the achievement list as string. Used for share
    /// </summary>
    /// <returns>The achievement list as string.</returns>
    public static string GetAchievementListAsString(bool a_completedFirst = false)
    {
        string completed = string.Empty;
        string inProgress = string.Empty;
        foreach (MEAchievement ach in m_instance.m_achievements)
        {
            // With a_completedFirst true the third branch is never reached; with it false
            // completed entries go there and include their progress text.
            if (a_completedFirst && ach.completed)
            {
                completed = completed + ach.name + "   " + ach.description + Environment.NewLine;
            }
            else if(!ach.completed)
            {
                inProgress = inProgress + ach.name + " " + ach.description + Environment.NewLine;
            }
            else
            {
                inProgress = inProgress + ach.name + " " + ach.progressAsString + "   " + Environment.NewLine + ach.description + Environment.NewLine;
            }
        }

        if (a_completedFirst)
        {
            // Completed lines come first; for example A completed and B not gives "A   descA" then
            // "B descB".
            inProgress = completed = completed + inProgress;
        }
        
        return inProgress;
    }

    public void OnGUI() {
        // Lazy init, since MEMenu may become ready after this component starts.
        if (!m_initialized && MEMenu.IsInit) {
            Init();
        }
    }

    /// <summary>
    /// Returns a_rect with its height set to the total drawn height, so a caller can size a scroll
    /// view.
    /// </summary>
    public Rect OnGUIAchievementList(Rect a_rect, bool a_completedFirst = false)
    {
        if (!m_initialized && MEMenu.IsInit) {
            Init(); 
        }

        if (m_achievements.Count == 0) {
            return a_rect;
        }

        Texture pic = null;

        if (a_completedFirst) {
            // Sorting reorders m_achievements itself; Reload matches saved entries by id.
            m_achievements.Sort(MEAchievement.SortCompare);
        }

        GUISkin oldSkin = GUI.skin;
        GUI.skin = m_skin;

        // Row height is the first default picture's height times GlobalRatio times 1.5, so
        // m_defaultPictures[0] must be assigned.
        Rect rectRow = new Rect(0f, 0f, a_rect.width, m_defaultPictures[0].height * MEMenu.GlobalRatio * 1.5f);

        Texture progressBarTexture =  Resources.Load("Textures/UI/ProgressBar_Inside") as Texture;


        foreach (MEAchievement ach in m_achievements)
        {
            
            GUILayout.BeginArea(rectRow, m_skin.window);
            // Rows are spaced 10 px apart; with height 60 rows start at y 0, 70 and 140.
            rectRow.y += rectRow.height + 10f;

            if (ach.completed)
            {
                // The type is cast to an index into the picture arrays, which hold three entries,
                // so types must map to 0 to 2.
                pic = (ach.picture != null) ? ach.picture : m_defaultPictures[(int)ach.type];
            }
            else
            {
                pic = m_defaultLockedPictures[(int)ach.type];
            }
            
            GUILayout.BeginHorizontal(GUILayout.Width(a_rect.width) );
            GUILayout.Box(pic, GUILayout.MaxHeight(pic.height * MEMenu.GlobalRatio *.75f),GUILayout.MaxWidth(pic.width * MEMenu.GlobalRatio * .75f) );
            string name =   ach.name;
            string description = ach.description;

            name = "\0" + name;
            description = "\0" + description;
            GUILayout.Label(name, MEMenu.GUISkin.GetStyle("Challenge_row"), GUILayout.Width(a_rect.width / 4));
            GUILayout.Space(5);
            GUILayout.Label(description, MEMenu.GUISkin.GetStyle("Challenge_row")); 
            GUILayout.EndVertical();

            // For value 3 and requiredValue 10 the bar is filled to 0.3; goals of 1 show no bar.
            if (!ach.completed && ach.displayProgress && ach.requiredValue > 1 && progressBarTexture != null)
            {
                // Coordinates are relative to the row's area, placing the bar 30 px above its
                // bottom with 5 px side margins.
                Rect progressBarRect = new Rect(5f, rectRow.height - 30f, rectRow.width - 10f, 25f);
                MEGUIElement.DrawProgressBar(progressBarRect, progressBarTexture, ((float)ach.value / (float)ach.requiredValue), ach.progressAsString, MEMenu.GUISkin.GetStyle("ProgressBar"));
            }

            GUILayout.EndArea();
        }

        GUI.skin = oldSkin;
        // The height includes the 10 px gap after the last row; three 60 px rows give 210.
        a_rect.height = rectRow.y;

        return a_rect;
    }
    
    /// <summary>
    /// Adds the and replace notification.
    /// </summary>
    /// <param name="a_achievement">A achievement.</param>
    public void AddNotification(MEAchievement a_achievement)
    {
        // An unlock removes any progress popup of the same name, so a fresh one with the unlocked
        // picture is added below.
        if (a_achievement.completed) {
            MEMenu.RemovePopup(a_achievement.name, false);
        } else {
            MEPopup mep = MEMenu.GetPopup(a_achievement.name);
            int index = MEMenu.GetPopupIndex(mep);

            // A popup still pending or visible is reused by updating its text, rather than
            // stacking a second popup for the same achievement.
            if ((mep.state & (MEPopupState.Init | MEPopupState.Waiting | MEPopupState.FadeIn | MEPopupState.Showing)) != 0)
            {
                mep.text.text = a_achievement.description + Environment.NewLine + a_achievement.progressAsString;

                if (mep.state == MEPopupState.Showing)
                {
                    // A visible popup gets 2 more seconds, so rapid progress keeps one popup on
                    // screen.
                    mep.closeTimer = Time.time + 2f;
                }
                MEMenu.ReplacePopup(mep, index);

                return;
            }

        }

        Texture pic;
        if (a_achievement.completed) {
            pic = ((a_achievement.picture != null) ? a_achievement.picture : MEAchievementsManager.Instance.m_defaultPictures[(int)a_achievement.type]);
        } else {
            pic = MEAchievementsManager.Instance.m_defaultLockedPictures[(int)a_achievement.type];
        }

        // Popups are capped to an eighth of the screen height and a quarter of its width.
        GUILayoutOption[] layout = { GUILayout.MaxHeight(Screen.height / 8.0f), GUILayout.MaxWidth(Screen.width / 4.0f), GUILayout.ExpandWidth(true) };
        if (a_achievement.completed) {
            // Unlock popups are given 5.0 and progress popups 2.0 as the numeric argument,
            // matching the 2 second extension above.
            MEMenu.AddPopup(a_achievement.name, a_achievement.description, MEPopupType.Notif, null, pic, MEMenu.GUISkin, 5.0f, layout);
        } else {
            MEMenu.AddPopup(a_achievement.name, a_achievement.description + Environment.NewLine + a_achievement.progressAsString, MEPopupType.Notif, null, pic, MEMenu.GUISkin, 2.0f, layout);
        }
    }
    
    public int GetUniqueAchievementId()
    {
        // Starts at the list count and counts up past taken ids; ids 0, 1 and 3 give 3, which is
        // taken, so 4.
        int newId = m_achievements.Count;
        while (m_achievements.Find(achievement => achievement.id == newId) != null)
        {
            newId++;
        }
        return newId;
    }
    
    public void TestNotif(Texture picture)
    {
        GUILayoutOption[] layout = { GUILayout.MaxHeight(Screen.height / 8.0f), GUILayout.Width(100.0f) };
        MEMenu.AddPopup("Name achievement", "Texte dioaejznpdio azipdaen ipnez a d,kaeioz dnaipz dnaeuipzdbno", MEPopupType.Notif, null, picture, MEMenu.GUISkin,500f, layout);
    }
}
