/*
 * Holds one popup's content and state and draws it with GUILayout: a title and text, an optional
 * image, and buttons chosen by type that close the popup through MEMenu.ClosePopup with true or
 * false. Notif popups have no buttons and follow a timed cycle in Update. Init creates a tween and
 * enters FadeIn, the finished tween leads to Showing, the display time leads to FadeOut with a
 * reverse tween, and the end of that tween closes the popup. OnGUI sizes the popup from the last
 * laid-out control and centers rect on screen.
 */
using UnityEngine;

/// <summary>
/// As a value type, any state change made by Update, Init or OnGUI stays in the copy it runs on,
/// and each ClosePopup call receives a copy of the popup.
/// </summary>
public struct MEPopup
{
    public int id;
    public MEPopupType type;

    public GUIContent title;
    public GUIContent text;

    public GUIContent buttonText1;
    public GUIContent buttonText2;
    public Rect rect;
    public bool overflow;
    public Vector2 overflowScrollPos;
    public MEAction action;
    public Texture image;
    public METween tween;
    public GUISkin skin;
    /// <summary>
    /// Seconds to show a Notif; Init turns it into a Time.time deadline by adding the tween's
    /// EndTime.
    /// </summary>
    public float closeTimer;

    public MEPopupState state;

    public GUILayoutOption[] layoutOptions;

    public bool ready;

    public MEPopup(MEPopupType a_type, string a_title, string a_text, MEAction a_action = null, Texture a_image = null, GUISkin a_skin = null, float a_displayTime = 0f, params GUILayoutOption[] a_layoutOptions)
    {
        id = 0;
        type = a_type;

        title = new GUIContent(a_title);
        text = new GUIContent(a_text);

        // Both button labels default to translated texts; Alert uses only the first, and Confirm
        // uses both.
        buttonText1 = new GUIContent(METext.GetText("_Valid"));
        buttonText2 = new GUIContent(METext.GetText("_Cancel"));

        rect = new Rect();
        overflow = false;
        overflowScrollPos = Vector2.zero;

        action = a_action;
        image = a_image;
        tween = null;
        skin = a_skin;
        closeTimer = a_displayTime;

        state = MEPopupState.Init;

        layoutOptions = a_layoutOptions;

        ready = false;
    }

    public void Update()
    {
        // Init runs on the first Update.
        if (state == MEPopupState.Init) Init();

        switch (type)
        {
            case MEPopupType.Notif:
                {
                    if (tween.IsFinished)
                    {
                        if (state == MEPopupState.FadeIn)
                        {
                            state = MEPopupState.Showing;
                        }
                        else if (state == MEPopupState.FadeOut)
                        {
                            state = MEPopupState.Closing;
                            MEMenu.ClosePopup(this, false);
                        }
                    }

                    // With a display time of 0, Init adds nothing and Time.time is never below 0.
                    // A Notif therefore starts fading out in the same Update in which its fade-in
                    // finishes.
                    if (state == MEPopupState.Showing && Time.time >= closeTimer)
                    {
                        state = MEPopupState.FadeOut;
                        // The fade-out tween swaps the two values that Init passes.
                        tween = new METween(1f, 0f, -rect.height);
                        closeTimer = 0f;
                    }
                }
                break;
            default: break;
        }
    }

    public void Init()
    {
        if (type == MEPopupType.Notif)
        {
            tween = new METween(1f, -rect.height, 0f);
        }

        if (closeTimer > 0f && tween != null)
        {
            // Example: a display time of 3 with a tween EndTime of 11 moves the switch to FadeOut
            // to Time.time 14.
            closeTimer += tween.EndTime;
        }

        state = MEPopupState.FadeIn;
    }

    public void OnGUI()
    {
        // A custom skin applies only while this popup draws; the last line restores
        // MEMenu.GUISkin.
        if (skin != null) GUI.skin = skin;

        if (layoutOptions != null && layoutOptions.Length > 0)
        {
            GUILayout.BeginHorizontal(layoutOptions);
        }
        else if (type == MEPopupType.Notif)
        {
            GUILayout.BeginHorizontal(GUILayout.ExpandWidth(false));
        }
        else
        {
            // Default layout: at least the popup width minus the box borders and 30% of the screen
            // height, and at most the popup width.
            GUILayout.BeginHorizontal(GUILayout.MinWidth(rect.width - (MEMenu.GUISkin.box.border.left + MEMenu.GUISkin.box.border.right)),
                GUILayout.MinHeight(Screen.height * 0.3f), /* 30% screen*/
                GUILayout.ExpandWidth(true),
                GUILayout.MaxWidth(rect.width));
        }

        // Image
        if (image != null)
        {
            if (skin == null)
            {
                GUILayout.Box(image, "PopUp Image",
                    GUILayout.MaxHeight(rect.height / 1.5f),
                    GUILayout.MaxWidth(rect.width / 3f));
            }
            else
            {
                GUILayout.Box(image,
                    GUILayout.MaxHeight(rect.height / 1.5f),
                    GUILayout.MaxWidth(rect.width / 3f));
            }
        }

        // Start of Text and buttons
        GUILayout.BeginVertical(GUILayout.ExpandWidth(true));

        // Shared label styles are changed for these two labels and then reset. wordWrap goes back
        // to its saved value, while the LabelPopup or label style's alignment is set to UpperLeft.
        if (skin == null || type == MEPopupType.Notif)
        {
            GUIStyle style = MEMenu.GUISkin.GetStyle("LabelPopup");
            if (style == null) style = MEMenu.GUISkin.GetStyle("label");
            style.alignment = TextAnchor.UpperCenter;
            bool wordWrap = style.wordWrap;
            style.wordWrap = true;
            GUILayout.Label(title, style);
            GUILayout.Label(text, style);
            style.alignment = TextAnchor.UpperLeft;
            style.wordWrap = wordWrap;
        }
        else
        {
            bool wordWrap = MEMenu.GUISkin.GetStyle("Label").wordWrap;
            MEMenu.GUISkin.GetStyle("Label").wordWrap = true;
            GUILayout.Label(title, MEMenu.GUISkin.GetStyle("Label"));
            GUILayout.Label(text, MEMenu.GUISkin.GetStyle("Label"));
            MEMenu.GUISkin.GetStyle("Label").wordWrap = wordWrap;
        }

        // popupRect starts as the text label's rect. When a button is not clicked, the branches
        // below replace it with that button's rect, and the final value sets the popup size.
        Rect popupRect = GUILayoutUtility.GetLastRect();

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();

        switch (type)
        {
            case MEPopupType.Transition:
                // A left mouse event closes the popup with true. Otherwise, a mouse press reported
                // by MEInput outside the Layout pass closes it with false. Either happens only
                // while MEMenu is ready.
                if (Event.current.isMouse && Event.current.button == 0 && MEMenu.IsReady)
                {
                    MEMenu.ClosePopup(this, true);
                }
                else
                {
                    if (MEInput.IsMouseDown() && Event.current.type != EventType.Layout && MEMenu.IsReady)
                    {
                        MEMenu.ClosePopup(this, false);
                    }
                    else
                    {
                        popupRect = GUILayoutUtility.GetLastRect();
                    }
                }
                break;
            case MEPopupType.Alert:
                if (GUILayout.Button(buttonText1) && MEMenu.IsReady)
                {
                    MEMenu.ClosePopup(this, true);
                }
                else
                {
                    popupRect = GUILayoutUtility.GetLastRect();
                }
                break;
            case MEPopupType.Confirm:
                GUILayout.BeginHorizontal();
                // The first button, in the backbutton style, confirms with true; the second
                // cancels with false.
                if (GUILayout.Button(buttonText1, MEMenu.GUISkin.GetStyle("backbutton")) && MEMenu.IsReady)
                {
                    MEMenu.ClosePopup(this, true);
                }
                else if (type == MEPopupType.Confirm)
                {
                    if (GUILayout.Button(buttonText2) && MEMenu.IsReady)
                    {
                        MEMenu.ClosePopup(this, false);
                    }
                    else
                    {
                        popupRect = GUILayoutUtility.GetLastRect();
                    }
                }
                GUILayout.EndHorizontal();
                break;
            case MEPopupType.Notif: break;
            case MEPopupType.Load: break;
            default: break;
        }

        Vector2 center = MEUtilities.GetScreenCenter();

        // Centers rect on the screen with popupRect's size; later frames use this rect for the
        // width limits and the image size.
        rect.Set(center.x - popupRect.width / 2f, center.y - popupRect.height / 2f, popupRect.width, popupRect.height);

        GUI.skin = MEMenu.GUISkin;
    }
}
