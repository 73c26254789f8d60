using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu: page registry and navigation with fades, the GUI skin and layout figures, input
/// gating and the popups. Lives on the MEngine object.
/// </summary>
public class MEMenu : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Resolution the element rects are authored in; the safe frame is its largest centred scale
    /// that fits the screen.
    /// </summary>
    public static Vector2 m_referenceResolution = new Vector2(1024f, 768f);

    public static MENU_STATUS_t Status = MENU_STATUS_t.UNKNOW;
    public static MEPage pageActive = null;
    public static Dictionary<string, string> formData = null;
    public static float GlobalRatio = 1f;
    public static Rect m_safeFrame = new Rect();
    public static bool m_hideThisFrame = false;
    public static bool IsInit = false;

    /// <summary>
    /// Skin given by the scene; a default skin is used when none is set.
    /// </summary>
    public GUISkin m_skin = null;

    public AnimationCurve m_fadeInCurve = null;
    public AnimationCurve m_fadeOutCurve = null;

    private static MEMenu m_instance = null;
    private static GUISkin m_guiSkin = null;
    private static float m_inputsLockedUntil = -1f;

    private List<MEPage> m_pages = new List<MEPage>();
    private List<MEPage> m_history = new List<MEPage>();
    private MEPage m_nextPage = null;
    private bool m_blockTransitions = false;

    private List<MEPopup> m_popups = new List<MEPopup>();
    private int m_lastPopupId = 0;
    private MEPopupType m_disallowedPopupTypes = 0;
    #endregion

    public static MEMenu Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = MEngine.Instance.GetComponent<MEMenu>();
                if (m_instance == null)
                {
                    m_instance = MEngine.Instance.gameObject.AddComponent<MEMenu>();
                }
            }
            return m_instance;
        }
    }

    /// <summary>
    /// The menu skin with its fonts scaled by GlobalRatio, prepared on first use.
    /// </summary>
    public static GUISkin GUISkin
    {
        get
        {
            if (m_guiSkin == null)
            {
                GUISkin l_skin = Instance.m_skin != null ? Instance.m_skin : ScriptableObject.CreateInstance<GUISkin>();
                Instance.PrepareGUISkin(ref l_skin);
                m_guiSkin = l_skin;
            }
            return m_guiSkin;
        }
    }

    /// <summary>
    /// Clicks are acted on once the menu is initialised and no input lock is running.
    /// </summary>
    public static bool IsReady
    {
        get { return IsInit && Time.time > m_inputsLockedUntil; }
    }

    void Awake()
    {
        m_instance = this;

        Status = MENU_STATUS_t.UNKNOW;
        pageActive = null;
        formData = null;
        m_hideThisFrame = false;
        m_guiSkin = null;
        m_inputsLockedUntil = -1f;

        Vector2 l_res = MEUtilities.GetResolution();
        GlobalRatio = Mathf.Min(l_res.x / m_referenceResolution.x, l_res.y / m_referenceResolution.y);
        Vector2 l_size = m_referenceResolution * GlobalRatio;
        m_safeFrame = new Rect((l_res.x - l_size.x) / 2f, (l_res.y - l_size.y) / 2f, l_size.x, l_size.y);

        IsInit = true;
    }

    /// <summary>
    /// Replaces a_skin by a copy whose fonts are scaled by GlobalRatio.
    /// </summary>
    public void PrepareGUISkin(ref GUISkin a_skin)
    {
        a_skin = (GUISkin)Instantiate(a_skin);

        List<GUIStyle> l_styles = new List<GUIStyle> { a_skin.box, a_skin.button, a_skin.toggle, a_skin.label, a_skin.textField, a_skin.textArea, a_skin.window };
        l_styles.AddRange(a_skin.customStyles);
        foreach (GUIStyle l_style in l_styles)
        {
            l_style.fontSize = Mathf.RoundToInt(l_style.fontSize * GlobalRatio);
        }
    }

    public static void LockInputs(float a_time)
    {
        m_inputsLockedUntil = Mathf.Max(m_inputsLockedUntil, Time.time + a_time);
    }

    #region Pages
    /// <summary>
    /// Returns the page's index, adding the page on its first registration.
    /// </summary>
    public static int RegisterPage(MEPage a_page)
    {
        List<MEPage> l_pages = Instance.m_pages;
        int l_index = l_pages.IndexOf(a_page);
        if (l_index < 0)
        {
            l_pages.Add(a_page);
            l_index = l_pages.Count - 1;
        }
        return l_index;
    }

    /// <summary>
    /// The registered page whose GameObject has that name, or null.
    /// </summary>
    public static MEPage GetPage(string a_name)
    {
        return Instance.m_pages.Find(a_page => a_page != null && a_page.gameObject.name == a_name);
    }

    public static void GotoPage(MEPage a_page)
    {
        MEMenu l_menu = Instance;
        if (a_page == null || l_menu.DropTransition())
        {
            return;
        }

        if (pageActive != null && pageActive != a_page)
        {
            l_menu.m_history.Add(pageActive);
        }
        l_menu.ChangePage(a_page);
    }

    public static void GotoPage(string a_name)
    {
        GotoPage(GetPage(a_name));
    }

    /// <summary>
    /// For actions, which call instance methods.
    /// </summary>
    public void GotoPageNamed(string a_name)
    {
        GotoPage(a_name);
    }

    public static void GoBackPage()
    {
        MEMenu l_menu = Instance;
        if (l_menu.m_history.Count == 0 || l_menu.DropTransition())
        {
            return;
        }

        MEPage l_page = l_menu.m_history[l_menu.m_history.Count - 1];
        l_menu.m_history.RemoveAt(l_menu.m_history.Count - 1);
        l_menu.ChangePage(l_page);
    }

    /// <summary>
    /// The next GotoPage or GoBackPage is dropped.
    /// </summary>
    public static void BlockPageTransitions()
    {
        Instance.m_blockTransitions = true;
    }

    private bool DropTransition()
    {
        bool l_drop = m_blockTransitions;
        m_blockTransitions = false;
        return l_drop;
    }

    /// <summary>
    /// A shown page with fading elements fades out first; its OnGUI calls FadeOutCompleted when
    /// their tweens end. Otherwise the page changes at once.
    /// </summary>
    private void ChangePage(MEPage a_page)
    {
        m_nextPage = a_page;
        if (pageActive != null && pageActive.enabled && pageActive.HasFade)
        {
            pageActive.StartFadeOut();
            Status = MENU_STATUS_t.FADEOUT;
        }
        else
        {
            FadeOutCompleted();
        }
    }

    /// <summary>
    /// Turns the old page off and the next one on. The rest of this frame is hidden, since the
    /// pages drawn changed between GUI passes. The next page's Active starts its fade-in, if any.
    /// </summary>
    public void FadeOutCompleted()
    {
        if (m_nextPage == null)
        {
            return;
        }

        MEPage l_page = m_nextPage;
        m_nextPage = null;
        if (pageActive != null)
        {
            pageActive.Desactive();
        }

        pageActive = l_page;
        m_hideThisFrame = true;
        Status = IdleStatus();
        l_page.Active();
    }

    public void StartFadeIn()
    {
        Status = MENU_STATUS_t.FADEIN;
    }

    public void FadeInCompleted()
    {
        Status = IdleStatus();
    }

    private MENU_STATUS_t IdleStatus()
    {
        return m_popups.Exists(a_popup => a_popup.type != MEPopupType.Notif) ? MENU_STATUS_t.POPUP : MENU_STATUS_t.ACTIVE;
    }
    #endregion

    #region Popups
    /// <summary>
    /// Any popup but a notification is modal: while one is shown Status is POPUP and pages ignore
    /// clicks. A type disallowed by DisallowPopUpType is dropped.
    /// </summary>
    public static void AddPopup(string a_title, string a_text, MEPopupType a_type, MEAction a_action = null, Texture a_image = null, GUISkin a_skin = null, float a_displayTime = 0, params GUILayoutOption[] a_layoutOptions)
    {
        MEMenu l_menu = Instance;
        if ((l_menu.m_disallowedPopupTypes & a_type) != 0)
        {
            return;
        }

        MEPopup l_popup = new MEPopup(a_type, a_title, a_text, a_action, a_image, a_skin, a_displayTime, a_layoutOptions);
        l_popup.id = ++l_menu.m_lastPopupId;
        l_popup.rect = PopupFrame(a_type);
        l_menu.m_popups.Add(l_popup);

        if (Status == MENU_STATUS_t.ACTIVE)
        {
            Status = l_menu.IdleStatus();
        }
    }

    /// <summary>
    /// Removes the popup; when a_validated its action runs. The click that closes a modal popup
    /// does not reach the page below.
    /// </summary>
    public static void ClosePopup(MEPopup a_popup, bool a_validated)
    {
        MEMenu l_menu = Instance;
        int l_index = GetPopupIndex(a_popup);
        if (l_index < 0)
        {
            return;
        }

        l_menu.m_popups.RemoveAt(l_index);
        l_menu.PopupsRemoved();
        if (a_popup.type != MEPopupType.Notif)
        {
            LockInputs(0f);
        }

        if (a_validated && a_popup.action != null)
        {
            a_popup.action.ExecuteMethod();
        }
    }

    /// <summary>
    /// Removes the first popup titled a_title, or all of them when a_all.
    /// </summary>
    public static void RemovePopup(string a_title, bool a_all)
    {
        MEMenu l_menu = Instance;
        for (int l_i = 0; l_i < l_menu.m_popups.Count; l_i++)
        {
            if (l_menu.m_popups[l_i].title.text == a_title)
            {
                l_menu.m_popups.RemoveAt(l_i);
                if (!a_all)
                {
                    break;
                }
                l_i--;
            }
        }
        l_menu.PopupsRemoved();
    }

    private void PopupsRemoved()
    {
        if (Status == MENU_STATUS_t.POPUP)
        {
            Status = IdleStatus();
        }
    }

    /// <summary>
    /// The first popup titled a_title, or an empty popup (id 0, found by no index) when none is.
    /// </summary>
    public static MEPopup GetPopup(string a_title)
    {
        return Instance.m_popups.Find(a_popup => a_popup.title.text == a_title);
    }

    public static int GetPopupIndex(MEPopup a_popup)
    {
        return Instance.m_popups.FindIndex(a_other => a_other.id == a_popup.id);
    }

    public static void ReplacePopup(MEPopup a_popup, int a_index)
    {
        Instance.m_popups[a_index] = a_popup;
    }

    public static void AllowPopUpType(MEPopupType a_type)
    {
        Instance.m_disallowedPopupTypes &= ~a_type;
    }

    public static void DisallowPopUpType(MEPopupType a_type)
    {
        Instance.m_disallowedPopupTypes |= a_type;
    }

    /// <summary>
    /// A Transition popup that goes to a_page when it is closed with true (a click on it).
    /// </summary>
    public void ShowPopupTransition(MEPage a_page, string a_text)
    {
        MEAction l_action = new MEAction();
        l_action.component = this;
        l_action.method = typeof(MEMenu).GetMethod("GotoPage", new Type[] { typeof(MEPage) });
        l_action.AddParamValue(typeof(MEPage), a_page);
        AddPopup(string.Empty, a_text, MEPopupType.Transition, l_action);
    }

    /// <summary>
    /// Screen rect a popup is drawn in: notifications in a band at the top centre, the others in
    /// the middle of the screen.
    /// </summary>
    private static Rect PopupFrame(MEPopupType a_type)
    {
        Vector2 l_res = MEUtilities.GetResolution();
        if (a_type == MEPopupType.Notif)
        {
            return new Rect(l_res.x * 0.3f, 0f, l_res.x * 0.4f, l_res.y / 8f);
        }
        return new Rect(l_res.x * 0.2f, l_res.y * 0.25f, l_res.x * 0.6f, l_res.y * 0.5f);
    }

    /// <summary>
    /// Stores a popup copy back in the list, unless it was closed meanwhile.
    /// </summary>
    private void StorePopup(MEPopup a_popup)
    {
        int l_index = GetPopupIndex(a_popup);
        if (l_index >= 0)
        {
            m_popups[l_index] = a_popup;
        }
    }
    #endregion

    void Update()
    {
        m_hideThisFrame = false;

        // A popup is drawn from the first frame it has been updated in, so the click that made it
        // cannot close it.
        foreach (MEPopup l_popup in m_popups.ToArray())
        {
            MEPopup l_copy = l_popup;
            l_copy.Update();
            l_copy.ready = true;
            StorePopup(l_copy);
        }
    }

    /// <summary>
    /// Draws the notifications, sliding down from the top by their tween, and the last modal
    /// popup, over the pages.
    /// </summary>
    void OnGUI()
    {
        GUI.depth = -1;
        GUI.skin = GUISkin;

        int l_lastModal = m_popups.FindLastIndex(a_popup => a_popup.type != MEPopupType.Notif);
        MEPopup[] l_popups = m_popups.ToArray();
        for (int l_i = 0; l_i < l_popups.Length; l_i++)
        {
            MEPopup l_popup = l_popups[l_i];
            if (!l_popup.ready || (l_popup.type != MEPopupType.Notif && l_i != l_lastModal))
            {
                continue;
            }

            Rect l_frame = PopupFrame(l_popup.type);
            Rect l_area = l_frame;
            if (l_popup.type == MEPopupType.Notif)
            {
                l_area.y = l_popup.tween.Value;
            }

            l_popup.rect = l_frame;
            GUILayout.BeginArea(l_area, GUISkin.box);
            l_popup.OnGUI();
            GUILayout.EndArea();
            l_popup.rect = l_frame;
            StorePopup(l_popup);
        }
    }
}
