/*
 * Represents one menu page: a list of GUI elements drawn in OnGUI, an optional background, actions
 * run on activation and deactivation, and form submission. A page registers with MEMenu to get an
 * id, and MEMenu then drives it through Active, StartFadeOut and Desactive. While MEMenu is fading
 * in or out, OnGUI checks each fading element's tween and reports to MEMenu once all are done.
 * Layout work waits until the first OnGUI call, where Init also places the background. In the
 * ACTIVE menu state, button clicks navigate through MEMenu.GotoPage or GoBackPage, and SubmitForm
 * collects field values into MEMenu.formData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode()]
public class MEPage : MonoBehaviour
{
    /// <summary>
    /// Marks a page that has no id from MEMenu yet; Awake and Active register only pages that still
    /// hold this value.
    /// </summary>
    public static int UnknowID = -1;
    #region Fields
    public int m_pageId = UnknowID;

    public List<MEGUIElement> m_elementsList = new List<MEGUIElement>();

    public List<MEAction> m_onActiveActionsList = new List<MEAction>();
    public List<MEAction> m_OnDisactiveActionsList = new List<MEAction>();

    public bool m_PersistantHUD = false;

    public bool m_lockInput = true;

    public bool m_hasBackground = false;

    public Texture m_backgroundTexture = null;

    public bool m_hasRandomBackground = false;

    public int m_nbOfRotBackground = 1;
    public List<Texture> m_rotBackground = null;

    public bool m_BackgroundStretch = false;

    public string m_title = string.Empty;

    /// <summary>
    /// Background size as a fraction of the screen resolution, centered on screen; (1, 1) fills the
    /// screen.
    /// </summary>
    public Vector2 m_backgroundSize = new Vector2(1f, 1f);
    /// <summary>
    /// Computed once in Init; a zero width means it has not been computed yet.
    /// </summary>
    private Rect m_backgroundRect = new Rect();

    public bool isForm = false;

	public float m_delayFade = 0.0f;

    /// <summary>
    /// Set by Init. It triggers the deferred Init from OnGUI and lets Active reinit elements only
    /// after a first Init.
    /// </summary>
    private bool m_init = false;
    #endregion

    /// <summary>
    /// True as soon as any element has a fade direction other than NONE.
    /// </summary>
    public bool HasFade
    {
        get
        {
            foreach (MEGUIElement element in m_elementsList)
            {
                if (element.fade != MEElementFade.NONE) return true;
            }

            return false;
        }
    }

    private void Awake()
    {
        // Registers the page, translates its title, forces the MEPage tag, and starts the page
        // disabled with a forced Desactive. Persistent HUD pages therefore start disabled too, and
        // their deactivation actions run.
        if (m_pageId == UnknowID)
        {
            m_pageId = MEMenu.RegisterPage(this);
            m_title = METext.GetText(m_title);
            if (this.tag != "MEPage")
            {
                this.tag = "MEPage";
            }
            Desactive(true);
        }
    }

    public void OnEnable()
    {
        // Registers again on every enable, separately from the id assignment in Awake; the
        // returned id is ignored here.
        MEMenu.RegisterPage(this);
    }

    public void Active()
    {
        // The GameObject and this component are switched on before registration and fades, so
        // OnGUI runs for the page.
        gameObject.active = true;
        enabled = true;

        if (m_pageId == UnknowID)
        {
            m_pageId = MEMenu.RegisterPage(this);
        }

        // Each element gets a new tween offset by m_delayFade times its position in the list. With
        // m_delayFade 0.25, the third element (index 2) is offset by 0.5, which staggers the
        // fade-in. The menu's fade-in curve is used only when it has at least two keys.
        if (HasFade)
        {
            int index = 0;

            foreach (MEGUIElement element in m_elementsList)
            {
                if (MEMenu.Instance.m_fadeInCurve != null && MEMenu.Instance.m_fadeInCurve.keys.Length > 1)
                {
                    element.tween = new METween(MEMenu.Instance.m_fadeInCurve, false, m_delayFade * index);
                }
                else
                {
                    element.tween = new METween(1f + m_delayFade * index, 1f, 0f);
                }

                ++index;
            }

            MEMenu.Instance.StartFadeIn();
        }

        foreach (MEAction actionActive in m_onActiveActionsList)
        {
            actionActive.ExecuteMethod();
        }

        // Elements are reinitialized only on later activations; on the first one, Init has not run
        // yet and OnGUI performs it.
        if (m_init)
        {
            foreach (MEGUIElement element in m_elementsList)
            {
                element.Reinit();
            }
        }
    }

    /// <summary>
    /// Persistent HUD pages stay enabled unless a_force is set. Deactivation actions run only when
    /// the page is actually disabled, and the GameObject itself stays active.
    /// </summary>
    public void Desactive(bool a_force = false)
    {
        if (!m_PersistantHUD || a_force)
        {
            enabled = false;

            foreach (MEAction actionActive in m_OnDisactiveActionsList)
            {
                actionActive.ExecuteMethod();
            }
        }
    }

    /// <summary>
    /// Gives every element, faded or not, a tween running opposite to the one from Active. It uses
    /// the menu's fade-out curve when that curve has at least two keys.
    /// </summary>
    public void StartFadeOut()
    {
        foreach (MEGUIElement element in m_elementsList)
        {
            if (MEMenu.Instance.m_fadeOutCurve != null && MEMenu.Instance.m_fadeOutCurve.keys.Length > 1)
            {
                element.tween = new METween(MEMenu.Instance.m_fadeOutCurve, true, 0f);
            }
            else
            {
                element.tween = new METween(1f, 0f, 1f);
            }
        }
    }

    public int PageId
    {
        get { return m_pageId; }
        set { m_pageId = value; }
    }

    private void Init()
    {
        // init sub elements
        foreach (MEGUIElement element in m_elementsList)
        {
            element.Init(this);
        }

        // background
        if (m_hasRandomBackground && m_rotBackground != null)
        {
            // Picks one of the rotating backgrounds at random. A null pick leaves m_hasBackground
            // and m_backgroundTexture as they were set in the inspector.
            int randBackgId = UnityEngine.Random.Range(0, m_rotBackground.Count);

            if (m_rotBackground[randBackgId] != null)
            {
                m_hasBackground = true;
                m_backgroundTexture = m_rotBackground[randBackgId];
            }
        }

        if (m_hasBackground)
        {
            if (m_backgroundTexture != null && m_backgroundRect.width == 0f)
            {
                // Example: size (0.8, 0.8) at a 1000x500 resolution gives a rect at (100, 50) that
                // is 800x400.
                Vector2 resolution = MEUtilities.GetResolution();

                m_backgroundRect = new Rect((1f - m_backgroundSize.x) / 2f * resolution.x,
                    (1f - m_backgroundSize.y) / 2f * resolution.y,
                    m_backgroundSize.x * resolution.x,
                    m_backgroundSize.y * resolution.y);

                // Without stretching, a wider image keeps its aspect ratio. A 2000x500 texture
                // (ratio 4) against the 800x400 rect (ratio 2) gets width 1600 and x -300,
                // centered on the screen width; taller images keep the sized rect.
                if (!m_BackgroundStretch)
                {
                    // image ratio
                    float bgAspectRatio = (float)m_backgroundTexture.width / m_backgroundTexture.height;

                    // center horizontally
                    if (bgAspectRatio > m_backgroundRect.width / m_backgroundRect.height)
                    {
                        m_backgroundRect.width = m_backgroundRect.height * bgAspectRatio;
                        m_backgroundRect.x = -(m_backgroundRect.width - resolution.x) / 2f;
                    }
                }
            }
            else
            {
                // With no texture, the background is switched off.
                m_hasBackground = false;
            }
        }

        m_init = true;
    }

    /// <summary>
    /// Returns the screen rect of the last element whose name matches, or an all-zero rect when no
    /// element does.
    /// </summary>
    public Rect GetRect(string a_key)
    {
        Rect rect = new Rect();

        foreach(MEGUIElement element in m_elementsList)
        {
            if(element.name == a_key)
            {
                rect = GetRect(element);
            }
        }

        return rect;
    }

    public Rect GetRect(MEGUIElement a_element)
    {
        // Converts the element's layout rect to screen space using the current resolution,
        // MEMenu's safe frame and the element's alignment.
        return MEUtilities.ConvertRect(a_element.rect, MEUtilities.GetResolution(), MEMenu.m_safeFrame, a_element.align);
    }

    public MEGUIElement GetElement(string a_key)
    {
        return m_elementsList.Find(a_element => a_element.name == a_key);
    }

    public string GetPageTitle()
    {
        // An empty title falls back to the GameObject name. Otherwise the title goes through
        // METext again, after Awake has already translated it once.
        if(m_title == string.Empty) return name;

        return METext.GetText(m_title);
    }

    private void OnGUI()
    {
        // The first OnGUI call performs the deferred Init.
        if (!m_init) Init();

        // While MEMenu hides a frame, nothing is drawn and fade completion is not checked.
        if (MEMenu.m_hideThisFrame)
        {
            return;
        }

        // background
        if (m_hasBackground)
        {
            GUI.DrawTexture(m_backgroundRect, m_backgroundTexture);
        }

        // Fade completion is checked before the enabled test below, so it runs whether or not the
        // page is enabled. MEMenu is told only when every element with a fade direction has a
        // finished tween, or, during fade-in, no tween at all. A page with no fading elements
        // reports completion at once.
        switch (MEMenu.Status)
        {
            case MENU_STATUS_t.FADEIN:
                {
                    bool isFinished = true;
                    foreach (MEGUIElement element in m_elementsList)
                    {
                        if (element.fade != MEElementFade.NONE && element.tween != null && !element.tween.IsFinished)
                        {
                            isFinished = false;
                        }
                    }

                    if (isFinished)
                    {
                        MEMenu.Instance.FadeInCompleted();
                    }
                }
                break;
            case MENU_STATUS_t.FADEOUT:
                {
                    bool isFinished = true;
                    foreach (MEGUIElement element in m_elementsList)
                    {
                        if (element.fade != MEElementFade.NONE && !element.tween.IsFinished)
                        {
                            isFinished = false;
                        }
                    }

                    if (isFinished)
                    {
                        MEMenu.Instance.FadeOutCompleted();
                    }
                }
                break;
            default:
                break;
        }

        if (!enabled)
        {
            return;
        }

        Rect rectElement;

        foreach (MEGUIElement element in m_elementsList)
        {
            rectElement = element.rect;

            // Moving elements are drawn at their tweened rect; elements whose tween is finished or
            // absent use their own rect.
            if (element.fade != MEElementFade.NONE && element.tween != null && !element.tween.IsFinished)
            {
                rectElement = ElementFade(element);
            }

            // Buttons and checkboxes are drawn first as interactive controls. A hit counts only
            // when the menu is ACTIVE and ready, and element.Active then decides whether its
            // navigation runs. The continue skips the plain draw below; every other case falls
            // through to that draw, which passes along whether a select box on this page is open.
            if (element.type == ELEMENT_TYPE_t.BUTTON || element.type == ELEMENT_TYPE_t.CHECKBOX)
            {
                if (element.DisplayElement(rectElement, false, 1f, false))
                {
                    if (MEMenu.Status == MENU_STATUS_t.ACTIVE && MEMenu.IsReady)
                    {
                        if (element.Active())
                        {
                            switch (element.btype)
                            {
                                case BUTTON_TYPE_t.GOTO_PAGE:
                                    // The target must be an MEPage; any other component arrives
                                    // here as null.
                                    MEMenu.GotoPage(element.targetComponent as MEPage);
                                    break;
                                case BUTTON_TYPE_t.BACK_PAGE:
                                    MEMenu.GoBackPage();
                                    break;
                                default: break;
                            }
                        }

                        continue;
                    }
                }
            }

            element.DisplayElement(rectElement, false, 1f, HasSelectBoxOpened());
        }
    }

    /// <summary>
    /// Slides the element toward its fade edge in proportion to tween.Value. At 1, a LEFT element
    /// ends with its right edge at 0 (x = -width) and a RIGHT element starts at the screen's right
    /// edge; at 0, the element stays in place.
    /// </summary>
    private Rect ElementFade(MEGUIElement a_element)
    {
        Rect rect = new Rect(a_element.rect);

        if (a_element.tween == null || a_element.tween.IsFinished)
            return rect;

        switch (a_element.fade)
        {
            case MEElementFade.LEFT:
                rect.x -= a_element.tween.Value * rect.xMax;
                break;
            case MEElementFade.RIGHT:
                rect.x += a_element.tween.Value * (MEngine.Resolution.x - rect.x);
                break;
            case MEElementFade.TOP:
                rect.y -= a_element.tween.Value * rect.yMax;
                break;
            case MEElementFade.BOTTOM:
                rect.y += a_element.tween.Value * (MEngine.Resolution.y - rect.y);
                break;
        }

        return rect;
    }

    private void OnDrawGizmos()
    {
        DrawGizmos();
    }

    private void OnDrawGizmosSelected()
    {
        DrawGizmos(true);
    }

    /// <summary>
    /// Draws a scene view sketch of navigation. Each GOTO_PAGE button draws a line to its target
    /// page, stopping one unit short. The line ends in a larger green sphere if the target has a
    /// back button, or a smaller gray one if not. BACK_PAGE buttons show a red sphere only when
    /// this page is selected.
    /// </summary>
    private void DrawGizmos(bool a_selected = false)
    {
        if (a_selected)
        {
            Gizmos.color = Color.green;
        }
        else
        {
            Gizmos.color = Color.grey;
        }

        Gizmos.DrawCube(transform.position, Vector3.one * 2f);

        foreach (MEGUIElement element in m_elementsList)
        {
            if (element.type == ELEMENT_TYPE_t.BUTTON)
            {
                switch (element.btype)
                {
                    case BUTTON_TYPE_t.GOTO_PAGE:
                        if (element.targetComponent != null)
                        {
                            Vector3 direction = (element.targetComponent.transform.position - transform.position).normalized;
                            Gizmos.DrawLine(transform.position, element.targetComponent.transform.position - direction);

                            Color save = Gizmos.color;

                            if (((MEPage)element.targetComponent).HasBackButton())
                            {
                                Gizmos.color = Color.green;
                                Gizmos.DrawSphere(element.targetComponent.transform.position - direction, 0.4f);
                            }
                            else
                            {
                                Gizmos.color = Color.gray; // no back button
                                Gizmos.DrawSphere(element.targetComponent.transform.position - direction, 0.3f);
                            }

                            Gizmos.color = save;
                        }
                        break;
                    case BUTTON_TYPE_t.BACK_PAGE:
                        if (a_selected)
                        {
                            Color save = Gizmos.color;
                            Gizmos.color = Color.red;
                            Gizmos.DrawSphere(transform.position, 1.2f);
                            Gizmos.color = save;
                        }
                        break;
                    default: break;
                }
            }
        }
    }

    public bool HasBackButton()
    {
        foreach (MEGUIElement element in m_elementsList)
        {
            if (element.type == ELEMENT_TYPE_t.BUTTON && element.btype == BUTTON_TYPE_t.BACK_PAGE)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasSelectBoxOpened()
    {
        foreach (MEGUIElement element in m_elementsList)
        {
            if(element.isSelectecBoxOpened) return true;
        }

        return false;
    }

    /// <summary>
    /// Stores field values in MEMenu.formData and returns true only when no required field is empty
    /// and all equality-checked password fields match. Pages with isForm false store an empty
    /// dictionary and return true.
    /// </summary>
    public bool SubmitForm()
    {
        // check each form field
        Dictionary<string, string> dico = new Dictionary<string, string>();
        bool hasEmptyFieldForm = false;

        if (isForm)
        {
            List<MEGUIElement> pwd = new List<MEGUIElement>();

            // Element names become dictionary keys, so two collected elements with the same name
            // make Add throw an ArgumentException.
            foreach (MEGUIElement element in m_elementsList)
            {
                if (element.type == ELEMENT_TYPE_t.BUTTON ||
                    element.type == ELEMENT_TYPE_t.IMAGE ||
                    element.type == ELEMENT_TYPE_t.NONE) continue;

                if (element.type == ELEMENT_TYPE_t.TEXTFIELD ||
                    element.type == ELEMENT_TYPE_t.PASSWORDFIELD ||
                    element.type == ELEMENT_TYPE_t.TEXTAREA)
                {
                    if (element.type == ELEMENT_TYPE_t.PASSWORDFIELD && element.equalityForForm)
                    {
                        pwd.Add(element);
                    }

                    // Required warnings are recomputed on each submit, which clears the warning on
                    // any field filled in since the last try.
                    if (element.requiredFieldForm && element.text == string.Empty)
                    {
                        element.showFieldFormRequired = true;
                        hasEmptyFieldForm = true;
                    }
                    // remove warning
                    else
                    {
                        element.showFieldFormRequired = false;
                    }

                    dico.Add(element.name, element.text);
                }
                else if (element.type == ELEMENT_TYPE_t.CHECKBOX)
                {
                    // Checkboxes store their bool as text, and select boxes store their selected
                    // index.
                    dico.Add(element.name, element.selected.ToString());
                }
                else if (element.type == ELEMENT_TYPE_t.SELECTBOX)
                {
                    dico.Add(element.name, element.selectedBoxIndex.ToString());
                }
            }

            // check pwd fields
            string pwd_val = string.Empty;
            bool pwdEqual = true;

            // An empty reference is replaced on each pass, so the first non-empty text becomes the
            // reference. Texts "", "abc", "abc" match, while "abc", "abd" do not.
            foreach (MEGUIElement element in pwd)
            {
                if (pwd_val == string.Empty)
                {
                    pwd_val = element.text;
                }

                if (pwd_val != element.text) pwdEqual = false;
            }

            // The mismatch check runs before the missing-field check. A mismatch therefore returns
            // false with only the password alert and leaves formData unchanged, and the cleared
            // fields become required for the next try.
            if (!pwdEqual)
            {
                MEMenu.AddPopup(string.Empty, METext.GetText("_FormFieldPwdError"), MEPopupType.Alert);

                // reset elements and let put again passwords
                foreach (MEGUIElement element in pwd)
                {
                    element.requiredFieldForm = true;
                    element.text = string.Empty;
                }

                return false;
            }
        }

        if (!hasEmptyFieldForm)
        {
            MEMenu.formData = dico;
        }
        else
        {
            MEMenu.AddPopup(string.Empty, METext.GetText("_FormFieldMissing"), MEPopupType.Alert);
        }

        return !hasEmptyFieldForm;
    }
}
