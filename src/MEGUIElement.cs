/*
 * Draws one menu widget per GUI event and keeps the state it needs between events: text,
 * selection, scroll offsets and an optional tween. DisplayElement first calls CheckModifiers,
 * which refreshes the enabled, locked or disabled state and dynamic fields such as texture, list
 * contents, style and progress value from the modifiers. It then draws by type and returns whether
 * the control was clicked or changed. Init must run before drawing, because it resolves the style
 * and rect from the page and skin and sets up scrolling; Reinit restarts the text auto-scroll.
 * Active runs the element's actions, after any form submission check.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class MEGUIElement
{

	#region ATTRIBUTES

	/// <summary>
	/// nom de l'élément, on peut s'en servir pour en faire un identifiant grâce à la methode MEPage.GetElementsByName
	/// </summary>
	public string name = string.Empty;

	/// <summary>
	/// texte de l'élément
	/// </summary>
	public string text = string.Empty;

	/// <summary>
	/// gére l'état sélectionné/pas sélectionné pour les checkboxes et les boutons toggleable
	/// </summary>
	public bool selected = false; 

	/// <summary>
	///  Permet de remettre à false le bouton lorsqu'il a été cliqué la première fois
	/// </summary>
	protected bool m_activated = false;


    /// <summary>
    /// Vertical scroll offset recorded when a drag begins on the scrolling select box, or -1 when
    /// none is recorded. A tap on another row only selects it if the list has moved less than one
    /// row height since then, so a drag that ends on a row does not select it.
    /// </summary>
    public float selectedDragScroll = -1f;


	/// <summary>
	/// Index into selecteBoxList for both kinds of select box. The combo box, a tap in the
	/// scrolling list or a LIST_SELECTION_VALUES modifier can set it.
	/// </summary>
	public int selectedBoxIndex = 0;
    public bool selecteBoxCollapsed = false;
	/// <summary>
	/// Replaced by the LIST_VALUES modifier on every draw. The copy constructor assigns the same
	/// array, so a copy and its source share it until one is replaced.
	/// </summary>
	public string[] selecteBoxList = new string[0];
	/// <summary>
	/// Character limit passed to the text field, password field and text area controls.
	/// </summary>
	public int maxLength = 100;

	//MEComboBox qui permet d'avoir les listes déroulantes ( on ne la serialize pas )
	private MEComboBox m_comboBox;

	// Hover background of the select box, made on its first draw and kept for the next ones
	private Texture2D m_hoverTexture;

    
	/// <summary>
	/// Type de l'élément (ELEMENT_TYPE_t)
	/// </summary>
	public ELEMENT_TYPE_t type = ELEMENT_TYPE_t.TEXT;

    /// <summary>
    /// Type de l'élement button (pour les boutons seulement)
    /// </summary>
    public BUTTON_TYPE_t btype = BUTTON_TYPE_t.CUSTOM_FUNCTION;  

    /// <summary>
    /// Composant ciblé (async load, page, ..)
    /// </summary>
    public Component targetComponent;

    /// <summary>
    /// Texture possédée par l'élément
    /// </summary>
    public Texture texture;
    
    /// <summary>
    /// Diapositives s'il s'agit d'un diaporama
    /// </summary>
    public List<Texture> diapositives = new List<Texture>();
	
	/// <summary>
	/// Config du fade
	/// </summary>
	public MEElementFade fade;

	/// <summary>
	/// Tween si utilisé
	/// </summary>
	public METween tween;
  
	
	/// <summary>
	/// Text key resolved through METext.GetText and shown as a placeholder in empty, unfocused
	/// input fields; when empty, no placeholder is shown.
	/// </summary>
	public string m_default_msg = string.Empty;
	
	/// <summary>
	/// Checkboxes on the active page that share a group number are updated together in Active; -1
	/// means no group.
	/// </summary>
	public int toggleGroup { get { return m_toggleGroup; } set { m_toggleGroup = value; } }
	
	[SerializeField] private int m_toggleGroup = -1;


    /// <summary>
    /// Rectangle pour l'élément (réduit l'ecart entre un élément et son rendu lorsque l'on vient de modifier l'interface)
    /// </summary>
    public Rect rect = new Rect();

    /// <summary>
    /// Liste des actions affectées par l'élément
    /// </summary>
    public List<MEAction> actions = new List<MEAction>();

    /// <summary>
    /// Liste des champs dynamiques
    /// </summary>
    public List<MEModifier> modifiers = new List<MEModifier>();

    /// <summary>
    /// Style GUI affecté
    /// </summary>
    public GUIStyle style;

    /// <summary>
    /// Nom du style affecté dans GUISkin
    /// </summary>
    public string styleName = string.Empty;

    /// <summary>
    /// Scroll for textview or scrollview
    /// </summary>
    protected Vector2 scroll = Vector2.zero;

    /// <summary>
    /// RectScroll for textview or scrollview
    /// </summary>
    protected Rect scrollRect = new Rect();

    /// <summary>
    /// Alignement de l'élément
    /// </summary>
    public MEGUIAlign align;

    /// <summary>
    /// Progress fraction read from a NUMERIC_VALUE modifier; DrawProgressBar caps it at 1.
    /// </summary>
    protected float value = 0.0f;
    /// <summary>
    /// Only read by Init for TEXT elements: it lets the label become a scroll view when its wrapped
    /// height exceeds the rect.
    /// </summary>
    public bool canScroll = false;
    /// <summary>
    /// Per-type flag. For TEXT it means draw inside a scroll view. For the scrolling lists it means
    /// a drag, flick or tween is moving the list, which also blocks page list clicks.
    /// </summary>
    protected bool mustScroll = false;
    /// <summary>
    /// For TEXT, a nonzero value starts an automatic scroll whose tween lasts content height /
    /// |speed|, and the sign sets the direction. For the scrolling lists it holds the current flick
    /// velocity.
    /// </summary>
    public float scrollSpeed = 0.0f;

    /// <summary>
    /// Angle passed to GUIUtility.RotateAroundPivot, in degrees, applied to TEXT elements only.
    /// </summary>
    public float m_rotation;
    
    public bool equalityForForm = false;

    /// <summary>
    /// When set, a star is drawn to the right of text, password and text area fields;
    /// showFieldFormRequired turns that star red.
    /// </summary>
    public bool requiredFieldForm = false;
    public bool showFieldFormRequired = false;
    
    /// <summary>
    /// On a form page, a button with this set must pass SubmitForm in Active before its actions
    /// run. The editor marks it with "(Submit)".
    /// </summary>
    public bool submitForm = true;
    
	#endregion

	#region INITIALIZATION
	/// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="a_name"></param>
	public MEGUIElement(string a_name, Rect a_rect = default(Rect))
    {		
        // The name also becomes the initial text, so an element built only from a name displays
        // that name.
        this.name = a_name;
		this.text = a_name;
		this.rect = a_rect;
    }

    /// <summary>
    /// Elément custom
    /// </summary>
    public MEGUIElement(MEGUIElement a_element = null)
    {
	
        // With null, every field keeps its default value.
        if (a_element != null)
        {
            name = a_element.name;
            text = a_element.text;
            maxLength = a_element.maxLength;
            selected = a_element.selected;
            type = a_element.type;
            btype = a_element.btype;
            targetComponent = a_element.targetComponent;
            texture = a_element.texture;
            rect = a_element.rect;
            m_rotation = a_element.m_rotation;


            // Actions and modifiers are rebuilt from new MEAction and MEModifier objects, so
            // editing the copy's lists does not change the source element's lists. Style, scroll
            // and tween are not copied, so Init is still needed before drawing.
            actions = new List<MEAction>();
            modifiers = new List<MEModifier>();

            foreach (MEAction act in a_element.actions)
            {
                actions.Add(new MEAction(act));
            }

            foreach (MEModifier mod in a_element.modifiers)
            {
                modifiers.Add(new MEModifier(mod));
            }

            fade = a_element.fade;
            styleName = a_element.styleName;
            align = a_element.align;
			// The combo box is not serialized. It is made here for copied select boxes because
			// Init makes it only when no named style is found.
			if(type == ELEMENT_TYPE_t.SELECTBOX) {
				m_comboBox = new MEComboBox();
			}

            requiredFieldForm = a_element.requiredFieldForm;


            selecteBoxCollapsed = a_element.selecteBoxCollapsed;
            selectedBoxIndex = a_element.selectedBoxIndex;
            selecteBoxList = a_element.selecteBoxList;
            submitForm = a_element.submitForm;

            
		}
    }
    #endregion

	#region PUBLIC METHODS
    /// <summary>
    /// Affiche l'élément puis retourne true si il a été cliqué 
    /// </summary>
    /// <param name="a_rect">rectangle calculé pour l'élément</param>
    /// <param name="a_editor">est-on à utilisé dans l'éditeur</param>
    public bool DisplayElement(Rect a_rect, bool a_editor = false, float a_fontRatio = 1.0f, bool a_disableForSelectBox = false)
    {
        // Stays false unless a button is clicked, a toggle button turns on or a checkbox changes.
        // A locked element or a menu that is not ready also forces it to false at the end.
        bool l_returnValue = false;

        // Runs before any drawing so texture, list, style, value and activation come from the
        // modifiers for this event. DISABLED draws nothing.
        ELEMENT_STATE_t l_state = CheckModifiers();

        if (l_state == ELEMENT_STATE_t.DISABLED)
        {
            return false;
        }

        // In the editor the style is copied before scaling so the shared skin style is not
        // changed, and the element's own style is put back after drawing, so the scale does not
        // compound across calls.
        GUIStyle l_editorStyle = style;
        // The editor style is copied so the font scale does not change the shared skin style. The
        // original is put back at the end so the scale does not build up across calls. Example: a
        // font size of 20 with a ratio of 0.5 draws at 10 and keeps 20 stored.
        if (a_editor && style != null)
        {
            style = new GUIStyle(style);
            style.fontSize = (int)(style.fontSize * a_fontRatio);
        }
        
        // Naming the next control lets the input fields compare GUI.GetNameOfFocusedControl() with
        // this name to find out whether they have focus.
        GUI.SetNextControlName(name);
        switch (type)
        {
            case ELEMENT_TYPE_t.IMAGE:
                // An image with zero width is skipped. For TEXT, BUTTON and CHECKBOX, zero width
                // instead switches to automatic GUILayout placement.
                if (a_rect.width != 0)
                {
                    if (texture != null)
                    {
                        GUI.DrawTexture(a_rect, texture);
                    }
                }
                break;
            case ELEMENT_TYPE_t.PROGRESS_BAR:
                if (a_rect.width != 0)
                {
                    if (texture != null)
                    {
                        DrawProgressBar(a_rect, texture, value, text, style);
                    }
                }
                break;
            case ELEMENT_TYPE_t.DIAPOSITIVE:
                // In the editor, only a labelled box and the first slide are shown.
                if (a_editor && a_rect.width != 0)
                {
                    GUI.Box(a_rect, "Diapositive", "Button");
                    if (diapositives.Count > 0)
                    {
                        GUI.DrawTexture(a_rect, diapositives[0]);
                    }

                }
                else
                {
                    if (diapositives == null || diapositives.Count == 0)
                    {
                        break;
                    }

                    // Slides sit side by side, each one as wide as a_rect, inside the content rect
                    // that Init sized to slide count × width.
                    Vector2 l_lastScroll = GUI.BeginScrollView(a_rect, scroll, scrollRect, false, false);
                    if (l_lastScroll != scroll)
                    {
                        mustScroll = true;
                    }
                    int l_i = 0;
                    foreach (Texture tex in diapositives)
                    {
                        Rect l_diapoRect = new Rect(l_i * a_rect.width, 0, a_rect.width, a_rect.height);
                        GUI.DrawTexture(l_diapoRect, tex);
                        l_i++;
                    }
                    GUI.EndScrollView();

                    // While a drag that started inside the rect goes on, the horizontal offset
                    // follows the pointer's movement.
                    if (Event.current.isMouse && Event.current.type == EventType.MouseDrag &&
                        MEInput.OldPointerInputs.position != Vector2.zero && a_rect.Contains(MEInput.OldPointerInputs.guiPosition))
                    {
                        scroll.x -= (MEInput.CurPointerInputs.position - MEInput.OldPointerInputs.position).x;                            
                    }
                    else if ((mustScroll && !MEInput.IsMouseDown())||
                              (Event.current.isMouse && Event.current.type == EventType.MouseUp))
                    {
						// On release, the strip snaps to the nearest slide. Example: width 300,
						// scroll.x 420: (int)1.4 × 300 = 300, and the remainder 120 is not over
						// 150, so it stays at 300. At 480 the remainder 180 is over 150, so it
						// snaps to 600. The 0.2 tween then eases there.
						scroll = l_lastScroll;
                        float l_targetMax = (int)(scroll.x/a_rect.width) * a_rect.width;
                        if (scroll.x % a_rect.width > 0.5f * a_rect.width)
                        {
                            l_targetMax += a_rect.width;
                        }
                        tween = new METween(0.2f, scroll.x, l_targetMax);
                        mustScroll = false;
                    }
                    else if (tween != null)
                    {
                        // Between snaps the tween drives the offset until it finishes, then it is
                        // cleared.
                        scroll.x = tween.Value;
                        if (tween.IsFinished)
                        {
                            tween = null;
                        }
                    }
                    else
                    {
                        // With no drag, snap or tween, the scroll view's own offset is kept.
                        scroll = l_lastScroll;
                    }
                }
                break;

            case ELEMENT_TYPE_t.SCROLLING_SELECTBOX:
                if (selecteBoxList == null || selecteBoxList.Length == 0)
                {
                    break;
                }

                // The menu skin is set so the scroll view and slider use it. It must be restored
                // at the end of this case, so any new early exit must come before this swap.
                GUISkin l_backupSkin = GUI.skin;
                GUI.skin = MEMenu.GUISkin;
                scroll = GUI.BeginScrollView(a_rect, scroll, scrollRect, false, false);
                int l_j = 0;
                foreach (string line in selecteBoxList)
                {
                    // Toggle reports true for the row that is already selected, so only presses on
                    // a different row are counted.
                    if (GUILayout.Toggle(l_j == selectedBoxIndex,line,style,GUILayout.Width(scrollRect.width)) && selectedBoxIndex != l_j)
                    {
                        Debug.Log(selectedDragScroll +" "+scroll.y + " "+Mathf.Abs(scroll.y - selectedDragScroll) + " "+scrollRect.height / (selecteBoxList.Length) );
                        
                        // A tap counts only if a drag start was recorded and the list moved less
                        // than one row height since then. Example: content 400 px tall with 10
                        // rows gives a 40 px limit.
                        if (selectedDragScroll >= 0 && Mathf.Abs(scroll.y - selectedDragScroll) < scrollRect.height / (selecteBoxList.Length) && selectedBoxIndex != l_j)
                        {
                            selectedDragScroll = -1;
                            selectedBoxIndex = l_j;
                            foreach (MEAction act in actions)
                            {
                                act.ExecuteMethod();
                            }
	                        // Centres the chosen row in view. Example: content 400, 10 rows, index
	                        // 5, view 200: (412 × 0.5) − 100 = 106.
	                        float newTargetPos = (scrollRect.height + 12) * ((float)selectedBoxIndex / selecteBoxList.Length) - a_rect.height * 0.5f;

                            tween = new METween(0.2f, scroll.y, newTargetPos);
                        }
                        
                    }
                    l_j++;
                }

                if (Event.current.type == EventType.Repaint)
                {
                    // Content height comes from the last layout rect at Repaint, so it is one
                    // Repaint behind after the list changes. It is 18 px narrower to make room for
                    // the slider.
                    scrollRect = new Rect(0, 0, a_rect.width - 18, (GUILayoutUtility.GetLastRect().yMax));
                }
                GUI.EndScrollView();

                // The slider's return value is discarded, so it only shows the scroll position and
                // cannot be dragged.
                GUI.VerticalSlider(new Rect(a_rect.x + a_rect.width - GUI.skin.verticalSlider.fixedWidth, a_rect.y + a_rect.height * 0.02f, GUI.skin.verticalScrollbar.fixedWidth, a_rect.height * 0.95f), scroll.y, 0, scrollRect.height - a_rect.height);


                if (Event.current.type == EventType.Repaint)
                {
                    // While the pointer is held inside the rect, the list follows the pointer's
                    // movement. The first frame of a drag stores the offset used by the tap check
                    // above.
                    if (MEInput.IsMouseDown() && 
                        MEInput.OldPointerInputs.position != Vector2.zero &&
                        a_rect.Contains(MEInput.CurPointerInputs.guiPosition))
                    {
                        {
                            if(!mustScroll) {
							selectedDragScroll = scroll.y;
							}
                            scrollSpeed = MEInput.guiDelta.y;
                            scroll.y += scrollSpeed;
                            mustScroll = true;
                        }
                    }
                    else if (scrollSpeed != 0)
                    {

						// Flick inertia: after release the speed moves one unit toward zero each
						// Repaint. Starting at 5, the list moves a further 4+3+2+1 = 10 pixels. A
						// fractional speed stops at zero.
						if(scrollSpeed > 0)
						{
							scrollSpeed = Mathf.Max(scrollSpeed - 1, 0);
						}
						else
						{
							scrollSpeed = Mathf.Min(scrollSpeed + 1, 0);
						}
						
						scroll.y += scrollSpeed;
						
                        mustScroll = true;
                    }
                    else if (!MEInput.IsMouseDown())
                    {
                        // Once released with no velocity left, the list is at rest and taps are
                        // accepted again.
                        mustScroll = false;
                    }
                }

                // A selection tween overrides the drag and flick, and it holds mustScroll until it
                // ends.
                if (tween != null)
                {
                    scroll.y = tween.Value;
                    mustScroll = true;
                    if (tween.IsFinished)
                    {
                        tween = null;
                        mustScroll = false;
                    }
                }

                GUI.skin = l_backupSkin;
                break;

            case ELEMENT_TYPE_t.PAGELIST:

                if (targetComponent != null)
                {
                    // Without a style, a button style is made and kept on this element.
                    if (style == null)
                    {
                        style = new GUIStyle("button");
                    }

                    Vector2 l_lastScroll = GUI.BeginScrollView(a_rect, scroll, scrollRect, false, false);
                    if (l_lastScroll != scroll)
                    {
                        scroll = l_lastScroll;
                        mustScroll = true;
                    }

                    float YStart = 0;
                    // If targetComponent is itself a page, GetComponentsInChildren returns it too,
                    // and the loop skips it. That is why rows are sized by Length − 1, which
                    // matches the height Init computed.
                    MEPage[] l_pages = targetComponent.GetComponentsInChildren<MEPage>();
                    float lineH = scrollRect.height / (l_pages.Length - 1);

                    foreach (MEPage l_page in l_pages)
                    {
                        if (l_page != targetComponent)
                        {
							// A temporary button is built for each page on every GUI event.
							// Init(null) gives it the skin's button style, which the page list's
							// style then replaces.
							MEGUIElement lElement = new MEGUIElement(l_page.GetPageTitle());
							lElement.type = ELEMENT_TYPE_t.BUTTON;
							lElement.btype = BUTTON_TYPE_t.GOTO_PAGE;
						
							// Init(null) gives the temporary button the skin's button style, which
							// the page list's style then replaces.
							lElement.Init(null);
							lElement.style = style;
							
                            // A click that ends a drag is ignored, so scrolling the list does not
                            // open a page.
                            if (lElement.DisplayElement(new Rect(0, YStart, scrollRect.width, lineH), false) && !mustScroll)
                            {
                                MEMenu.GotoPage(l_page);
                            }
                            YStart += lineH;
                        }
                    }
                    GUI.EndScrollView();

                    // Dragging inside the rect on Repaint scrolls by the pointer movement; the
                    // flag clears on the next Repaint after release.
                    if (Event.current.type == EventType.Repaint && MEInput.IsMouseDown() && 
                        a_rect.Contains(MEInput.CurPointerInputs.guiPosition) &&
                        MEInput.guiDelta != Vector2.zero)
                    {
                        scroll.y += MEInput.guiDelta.y;
                        mustScroll = true;
                    }
                    
                    if (Event.current.type == EventType.Repaint && mustScroll && !MEInput.IsMouseDown())
                    {
                        mustScroll = false;
                    }
                }
                break;

            case ELEMENT_TYPE_t.TEXT:
                {
                    // The pivot is the centre of the stored rect, not a_rect. The same rotation is
                    // undone after drawing so later controls are not rotated.
                    GUIUtility.RotateAroundPivot(m_rotation, new Vector2(rect.x + rect.width / 2f, rect.y + rect.height / 2f));
                    if (a_rect.width != 0)
                    {


                        // Init sets this when the text is taller than the rect or an auto-scroll
                        // speed is set.
                        if (mustScroll)
                        {
                            if (tween == null)
                            {
                                scroll = GUI.BeginScrollView(a_rect, scroll, scrollRect, false, false);
                                GUI.Label(scrollRect, GetDynamicTextValue(), style);
                                GUI.EndScrollView();
                                if (Event.current.isMouse)
                                {
                                    // With no tween, the reader scrolls by dragging from inside
                                    // the rect.
                                    if (MEInput.OldPointerInputs.position != Vector2.zero &&
                                        a_rect.Contains(MEInput.OldPointerInputs.guiPosition))
                                    {
                                        scroll.y += MEInput.guiDelta.y;
                                    }
                                }
                            }
                            else
                            {
                                // During auto-scroll the view is 18 px wider inside a group
                                // clipped to a_rect, which pushes the vertical scrollbar outside
                                // the visible area.
                                Rect l_newRect = new Rect(0, 0, a_rect.width + 18, a_rect.height);
                                GUI.BeginGroup(a_rect);
                                scroll = GUI.BeginScrollView(l_newRect, scroll, scrollRect, false, false);
                                GUI.Label(scrollRect, GetDynamicTextValue(), style);
                                GUI.EndScrollView();
                                GUI.EndGroup();
                                scroll.y = tween.Value;

                                // When auto-scroll ends, Active runs the element's actions.
                                if (tween.IsFinished)
                                {
                                    tween = null;
                                    Active();
                                }
                            }
                        }
                        else
                        {
                            GUI.Label(a_rect, GetDynamicTextValue(), style);
                        }
                    }
                    else
                    {
                        GUILayout.Label(GetDynamicTextValue(), style);
                    }
                    GUIUtility.RotateAroundPivot(-m_rotation, new Vector2(rect.x + rect.width / 2f, rect.y + rect.height / 2f));

                }
                break;

            case ELEMENT_TYPE_t.TEXTFIELD:
                {
                    if (style == null)
                    {
                        style = MEMenu.GUISkin.textField;
                    }

                    if (a_editor)
                    {
                        GUI.Box(a_rect, text, style);
                    }
                    else
                    {
                       if(a_disableForSelectBox) 
                       {
                        GUI.enabled = false;
                        }
                       
                        // The field height follows the text's own size, and the rect is moved up
                        // by half the difference so the field stays centred. Example: a 30 px slot
                        // with a 22 px field moves y down by 4.
                        style.fixedHeight = style.CalcSize(new GUIContent(GetDynamicTextValue(true))).y;

                        
                        Rect l_rect = a_rect;
                        l_rect.y -= (style.fixedHeight - a_rect.height) / 2f ;

                        // The placeholder shows only while the text is empty, a default message
                        // exists, and the field does not have focus. Otherwise the live text is
                        // edited; only that is the field's value.
                        bool l_typed = (text.Length > 0 || m_default_msg.Length <= 0) || GUI.GetNameOfFocusedControl() == name;
                        // Forcing the update keeps the typed text from being replaced by a TEXT
                        // modifier's value while the user edits.
                        var l_value = GUI.TextField(l_rect, l_typed ? GetDynamicTextValue(true) : METext.GetText(m_default_msg), maxLength, style);
                        
                        
                        if(a_disableForSelectBox) 
                        {
                            GUI.enabled = true;
                        }

                        // The l_typed check keeps the placeholder from being stored as the value.
                        // A new value is pushed into every TEXT property modifier.
                        if (l_typed && !l_value.Equals(text))
                        {
                            text = l_value;
                            foreach (MEModifier mod in modifiers)
                            {
                                if (mod.mtype == MODIFIER_TYPE_t.TEXT && mod.IsProperty)
                                {
                                    mod.SetValue(text);
                                }
                            }
                        }

                        
                    }
                    // The required star is drawn just right of the field, in the editor too.
                    if(requiredFieldForm) {
                        Rect l_starRectTF = a_rect;
                        l_starRectTF.x += l_starRectTF.width;
                        GUIStyle l_styleLabelTF = new GUIStyle(MEMenu.GUISkin.label);
                        if(showFieldFormRequired)
                        {
                            l_styleLabelTF.normal.textColor = Color.red;
                        }
                        l_styleLabelTF.alignment = TextAnchor.MiddleLeft;
                        GUI.Label(l_starRectTF,new GUIContent("*"),l_styleLabelTF);
                    }
                }
                break;
            case ELEMENT_TYPE_t.PASSWORDFIELD:
                {

                    if (style == null)
                    {
                        style = MEMenu.GUISkin.textField;
                    }

                    if (a_editor)
                    {
                        GUI.Box(a_rect, text, style);
                    }
                    else
                    {
                        if(a_disableForSelectBox) 
                       {
                        GUI.enabled = false;
                        }
                        var l_value = string.Empty;

                        Color l_backupContentColor = GUI.contentColor;
                        // The real password control is drawn with transparent content. A label on
                        // top then shows one star per character, or the placeholder, in the same
                        // rect.
                        GUI.contentColor = new Color(0, 0, 0, 0);
                        // Centres a one-line field of skin textField height inside a_rect.
                        a_rect.y = a_rect.y + a_rect.height / 2 - MEMenu.GUISkin.textField.CalcHeight(new GUIContent(" "), 1f) / 2;
                        l_value = GUI.PasswordField(a_rect, text, '*', maxLength, style);

                        GUI.contentColor = l_backupContentColor;

                        GUIStyle l_style = style != null ? style : new GUIStyle(MEMenu.GUISkin.label);

                        GUI.Label(a_rect, ((l_value.Length > 0 || m_default_msg.Length <= 0) || GUI.GetNameOfFocusedControl() == name) ? new string('*', l_value.Length) : METext.GetText(m_default_msg), l_style);

                        if(a_disableForSelectBox) 
                        {
                            GUI.enabled = true;
                        }

                        // No placeholder check is needed here, because the control always receives
                        // the real text.
                        if (l_value != text)
                        {
                            text = l_value;
                            foreach (MEModifier mod in modifiers)
                            {
                                if (mod.mtype == MODIFIER_TYPE_t.TEXT && mod.IsProperty)
                                {
                                    mod.SetValue(text);
                                }
                            }
                        }
                    }
                }
                if(requiredFieldForm) {
                    Rect l_starRectPF = a_rect;
                    l_starRectPF.x += l_starRectPF.width;
                    GUIStyle l_styleLabelPF = new GUIStyle(MEMenu.GUISkin.label);
                    if(showFieldFormRequired)
                    {
                        l_styleLabelPF.normal.textColor = Color.red;
                    }
                    GUI.Label(l_starRectPF,new GUIContent("*"),l_styleLabelPF);
                }
                break;
            case ELEMENT_TYPE_t.TEXTAREA:
                {
                    if (style == null)
                    {
                        style = MEMenu.GUISkin.textArea;
                    }

                    if (a_editor)
                    {
                        GUI.Box(a_rect, text, style);
                    }
                    else
                    {
                       if(a_disableForSelectBox) 
                       {
                        GUI.enabled = false;
                        }
                     
                        bool l_typed = (text.Length > 0 || m_default_msg.Length <= 0) || GUI.GetNameOfFocusedControl() == name;
                        // Without a forced update, a TEXT modifier that is not m_doNotRepeat
                        // supplies the shown value, so the area reflects the bound property.
                        var l_value = GUI.TextArea(a_rect, l_typed ? GetDynamicTextValue() : METext.GetText(m_default_msg), maxLength, style);

                        if (l_typed && l_value != text)
                        {
                            text = l_value;
                            foreach (MEModifier mod in modifiers)
                            {
                                if (mod.mtype == MODIFIER_TYPE_t.TEXT && mod.IsProperty)
                                {
                                    mod.SetValue(text);
                                }
                            }
                        }

                        if(a_disableForSelectBox) 
                       {
                        GUI.enabled = true;
                        }
                         
                       
                        }
                }
                if(requiredFieldForm) {
                    Rect l_starRectTA = a_rect;
                    l_starRectTA.x += l_starRectTA.width;
                    // The star is centred vertically against the label height measured at width
                    // 20.
                    l_starRectTA.y = a_rect.y + a_rect.height / 2 - MEMenu.GUISkin.label.CalcHeight(new GUIContent("*"), 20) / 2;
                    GUIStyle l_styleLabelTA = new GUIStyle(MEMenu.GUISkin.label);
                    if(showFieldFormRequired)
                    {
                        l_styleLabelTA.normal.textColor = Color.red;
                    }
                    GUI.Label(l_starRectTA,new GUIContent("*") ,l_styleLabelTA);
                }
                break;
            case ELEMENT_TYPE_t.BUTTON:
                {
                    if (a_editor)
                    {
                        if (submitForm)
                        {
                            GUI.Box(a_rect, GetDynamicTextValue() + "\n(Submit)", style);
                        }
                        else
                        {
                            GUI.Box(a_rect, GetDynamicTextValue(), style);
                        }
                    }
                    else
                    {
                        if(a_disableForSelectBox) 
                       {
                        GUI.enabled = false;
                        }

                        // Any ACTIVE modifier turns the button into a toggle whose shown state is
                        // m_activated, read from that modifier, rather than selected.
                        bool hasToggleBehavior = false;
                        foreach (MEModifier mod in modifiers)
                        {
                            if (mod.mtype == MODIFIER_TYPE_t.ACTIVE)
                            {
                                hasToggleBehavior = true;
                                break;
                            }
                        }

                        if (!hasToggleBehavior)
                        {
                            if (a_rect.width != 0)
                            {
                                l_returnValue = GUI.Button(a_rect, GetDynamicTextValue(), style);
                            }
                            else
                            {
                                l_returnValue = GUILayout.Button(GetDynamicTextValue(), style);
                            }
                        }
                        else
                        {
                            bool l_oldSelected = selected;
                            if (a_rect.width != 0)
                            {
                                selected = GUI.Toggle(a_rect, m_activated, GetDynamicTextValue(), style);
                            }
                            else
                            {
                                selected = GUILayout.Toggle(m_activated, GetDynamicTextValue(), style);
                            }
                            // True only when the toggle goes from off to on. Example: the old
                            // value was false and a click returns true, which gives true; a click
                            // that turns it off gives false.
                            l_returnValue = selected && !(l_oldSelected == selected);
                        }

                        if(a_disableForSelectBox) 
                       {
                        GUI.enabled = true;
                        }

                    }
                }
                break;

            case ELEMENT_TYPE_t.CHECKBOX:
                {
                    if (a_editor)
                    {
                        GUI.Box(a_rect, string.Empty, style);
                    }
                    else
                    {
                        bool l_oldSelected = selected;
                        if (a_rect.width != 0)
                        {
                            selected = GUI.Toggle(a_rect, selected, GetDynamicTextValue(), style);
                        }
                        else
                        {
                            selected = GUILayout.Toggle(selected, GetDynamicTextValue(), style);
                        }
                        // Unlike the toggle button, a checkbox reports a change in either
                        // direction.
                        l_returnValue = !(l_oldSelected == selected);
                    }
                }
                break;
            case ELEMENT_TYPE_t.SELECTBOX:
                {
                    if (a_editor)
                    {
                        GUI.Box(a_rect, string.Empty, style);
                    }
                    else
                    {
                        // Labels are rebuilt from selecteBoxList on every event, so list modifier
                        // updates appear at once.
                        GUIContent[] lines = new GUIContent[selecteBoxList.Length];
                        bool l_selectingBox = false;
                        if (!l_selectingBox)
                        {
                            for (int i = 0; i < selecteBoxList.Length; i++)
                            {
                                lines[i] = new GUIContent(selecteBoxList[i]);
                            }
                        }
                        GUIStyle myStyle = new GUIStyle();
                        myStyle.normal.textColor = Color.white;
                        GUIStyleState boxStyle = myStyle.onHover;
                        // The hover background is made once, not on every GUI event.
                        if (m_hoverTexture == null)
                        {
                            m_hoverTexture = new Texture2D (2, 2);
                        }
                        myStyle.hover.background = m_hoverTexture;
                        boxStyle.background = m_hoverTexture;
                        myStyle.padding.right = myStyle.padding.left = myStyle.padding.bottom = myStyle.padding.top = 4;
                        // The combo box is drawn only when the index is in range and Init or the
                        // copy constructor has made the combo box.
                        if (selectedBoxIndex < lines.Length && m_comboBox != null)
                        {
                            selectedBoxIndex = m_comboBox.List(a_rect, new GUIContent(lines[selectedBoxIndex]), lines, myStyle);
                        }

                        // While the combo box reports isClickedComboButton, Active, and so
                        // MEMenu.LockInputs, runs on every GUI event.
                        if (m_comboBox != null && m_comboBox.isClickedComboButton)
                        {
                            Active();
                        }

                        
                    }
                }
                break;

            case ELEMENT_TYPE_t.AUTO_SCROLLVIEW:
                {
                    GUISkin l_backupScrollSkin = GUI.skin;
                    GUI.skin = MEMenu.GUISkin;
                    scroll = GUI.BeginScrollView(a_rect, scroll, scrollRect);

                    // On Repaint, each ONGUI modifier's rect result becomes the content rect; on
                    // other events its method is executed.
                    foreach (MEModifier mod in modifiers)
                    {
                        if (mod.mtype == MODIFIER_TYPE_t.ONGUI)
                        {
                            if (Event.current.type == EventType.Repaint)
                            {
                                scrollRect = mod.GetRectValue();
                            }
                            else
                            {
                                mod.ExecuteMethod();
                            }
                        }
                    }



                    GUI.EndScrollView();
                    GUI.VerticalSlider(new Rect(a_rect.x + a_rect.width - GUI.skin.verticalSlider.fixedWidth, a_rect.y + a_rect.height * 0.02f, GUI.skin.verticalScrollbar.fixedWidth, a_rect.height * 0.95f), scroll.y, 0, scrollRect.height - a_rect.height);
                    if (Event.current.type == EventType.Repaint && MEInput.IsMouseDown() &&
                        MEInput.OldPointerInputs.position != Vector2.zero &&
                        a_rect.Contains(MEInput.OldPointerInputs.guiPosition))
                    {
                        // Dragging scrolls at half the pointer speed and sets the flick velocity.
                        scrollSpeed = MEInput.guiDelta.y / 2;
                        scroll.y += scrollSpeed;
                    }
                    else if (scrollSpeed != 0)
                    {

                        // On every event that is not the drag case, the velocity moves 0.5 toward
                        // zero and snaps to zero inside (−1, 1). Example: 3 gives 2.5, 2, 1.5 and
                        // 1, then 0.5 becomes 0, for 7 px more travel.
                        if (scrollSpeed > 0)
                        {
                            scrollSpeed -= 0.5f;
                        }
                        else
                        {
                            scrollSpeed += 0.5f;
                        } if (scrollSpeed > 0 && scrollSpeed < 1)
                        {
                            scrollSpeed = 0;
                        }
                        if (scrollSpeed < 0 && scrollSpeed > -1)
                        {
                            scrollSpeed = 0;
                        }
                        scroll.y += scrollSpeed;

                    }

                    GUI.skin = l_backupScrollSkin;
                }
                break;
        }

        if (l_state == ELEMENT_STATE_t.LOCKED)
        {
            // The lock overlay is loaded from Resources on each draw of a locked element.
            Texture l_texture = Resources.Load("LockedMask", typeof(Texture)) as Texture;
            GUI.Box(a_rect, l_texture);
        }

        if (!MEMenu.IsReady || l_state == ELEMENT_STATE_t.LOCKED)
        {
            l_returnValue = false;
        }
        if (a_editor && l_editorStyle != null)
        {
            style = l_editorStyle;
        }
        return l_returnValue;
    }
	
	/// <summary>
	/// Outside play mode the stored text is returned as it is. Otherwise the first TEXT modifier
	/// decides. If forced or m_doNotRepeat is set, the localized modifier value is appended only
	/// when both hold. Input types replace the text with the raw modifier value. Other types append
	/// the localized value. Example: "Score: " with value "42" on a TEXT element gives "Score: " +
	/// METext.GetText("42").
	/// </summary>
	private string GetDynamicTextValue(bool a_forceUpdate = false)
	{
		string l_text = text;
		if (Application.isPlaying)
		{
			MEModifier l_modifier = modifiers.Find((MEModifier a_modifier) => { return a_modifier.mtype == MODIFIER_TYPE_t.TEXT; });
			if (l_modifier != null)
			{
				if (a_forceUpdate || l_modifier.m_doNotRepeat)
				{
					if (l_modifier.m_doNotRepeat && a_forceUpdate)
					{
						l_text += METext.GetText(l_modifier.GetStringValue());
					}
				}
				// Si l'élément est un textfield il faut afficher la valeur lue dans le modifier
				else if (type == ELEMENT_TYPE_t.TEXTFIELD || type == ELEMENT_TYPE_t.PASSWORDFIELD || type == ELEMENT_TYPE_t.TEXTAREA)
				{
					l_text = l_modifier.GetStringValue();
				}
				else
				{
					l_text += METext.GetText(l_modifier.GetStringValue());
				}
			}
		}
		return l_text;
	}
	
    /// <summary>
    /// Execute toutes les actions liées à l'élément pour achever son comportement
    /// </summary>
    public bool Active()
    {
		// On a form page, a submit button must pass SubmitForm; on failure no action runs and
		// false is returned.
		if (MEMenu.pageActive.isForm)
		{
			bool l_activeElement = true;
			if (type == ELEMENT_TYPE_t.BUTTON && MEMenu.pageActive.isForm && submitForm)
            {
				l_activeElement = MEMenu.pageActive.SubmitForm();
            }

			if (!l_activeElement)
			{
				return false;
			}
		}
        // Other checkboxes in the same group get the opposite of this one's state. With two boxes
        // that makes them exclusive; with three, both others get the same value.
        if(type == ELEMENT_TYPE_t.CHECKBOX && m_toggleGroup != -1)
        {
            foreach(MEGUIElement guiE in MEMenu.pageActive.m_elementsList)
            {
                if(guiE != this && guiE.type == ELEMENT_TYPE_t.CHECKBOX && guiE.toggleGroup == m_toggleGroup)
                {
                    guiE.selected = !selected;
                }
            }
        }
		foreach (MEAction action in actions)
        {
            action.ExecuteMethod();
        }
        if(type == ELEMENT_TYPE_t.SELECTBOX){
			// After a select box acts, MEMenu.LockInputs is called with zero.
			MEMenu.LockInputs(0.0f);
		}


		return true;
    }

    /// <summary>
    /// Intialise le style en fonction du type
    /// </summary>
    /// <param name="a_preset">page fournissant le rectangle de l'élément</param>
    public void Init(MEPage a_preset)
    {

		
		// A page rect is used only when its width is positive; otherwise the stored rect stays.
		if (a_preset != null)
		{
			Rect l_rect = a_preset.GetRect(this);
			if (l_rect.width > 0)
			{
				rect = l_rect;
			}
		}

        // A named skin style wins over the type defaults. If it has a fixed width, its fixed width
        // and height replace the rect size.
        if (styleName != string.Empty && MEMenu.GUISkin.FindStyle(styleName) != null)
        {
            style = MEMenu.GUISkin.GetStyle(styleName);
            if (style.fixedWidth > 0)
            {
                rect.width = style.fixedWidth;
                rect.height = style.fixedHeight;
            }
        }
        else
        {
            switch (type)
            {
                case ELEMENT_TYPE_t.TEXT:
                    style = MEMenu.GUISkin.label;
                    break;
                case ELEMENT_TYPE_t.SCROLLING_SELECTBOX:
                    style = MEMenu.GUISkin.FindStyle("Scrolling Selectbox");
                    if (style == null)
                    {
                        style = new GUIStyle(MEMenu.GUISkin.button);
                    }
                    break;
                case ELEMENT_TYPE_t.BUTTON:
                    // The button style is copied, so setting the texture does not change the
                    // skin's button. Zero borders draw the texture whole, without nine-slicing.
                    style = new GUIStyle(MEMenu.GUISkin.button);
                    if (texture != null)
                    {
                        style.normal.background = (Texture2D)texture;
                        style.border.bottom = 0;
                        style.border.top = 0;
                        style.border.left = 0;
                        style.border.right = 0;
                        style.active.background = (Texture2D)texture;
                        style.hover.background = (Texture2D)texture;
                    }
                    break;
                case ELEMENT_TYPE_t.IMAGE:
                    break;
                case ELEMENT_TYPE_t.TEXTFIELD:
                    style = MEMenu.GUISkin.textField;
                    break;
                case ELEMENT_TYPE_t.PASSWORDFIELD:
                    style = MEMenu.GUISkin.textField;
                    break;
                case ELEMENT_TYPE_t.TEXTAREA:
                    style = MEMenu.GUISkin.textArea;
                    break;
                case ELEMENT_TYPE_t.CHECKBOX:
                    style = MEMenu.GUISkin.toggle;
                    break;
                case ELEMENT_TYPE_t.SELECTBOX:
                    style = MEMenu.GUISkin.box;
                    m_comboBox = new MEComboBox();
                    m_comboBox.SetActions(actions);
                    break;
                case ELEMENT_TYPE_t.DIAPOSITIVE:
                    // The content strip is as wide as all slides together and 18 px shorter than
                    // the rect.
                    scrollRect = new Rect(0, 0, diapositives.Count * this.rect.width, this.rect.height - 18);
                    break;
                case ELEMENT_TYPE_t.PAGELIST:
                    // Sizing needs a style already set, because this branch assigns none.
                    if (targetComponent != null && style != null)
                    {
                        scrollRect = new Rect(0, 0, rect.width - 16, 0);
                        MEPage[] l_pages = targetComponent.GetComponentsInChildren<MEPage>();
                        float l_tempMH = 0;
                        foreach (MEPage p in l_pages)
                        {
                            // Each row gets the tallest of four times a page title's height plus
                            // border, padding and margin. The total is rows × (Length − 1), to
                            // match the rows drawn.
                            l_tempMH = Mathf.Max(l_tempMH, 4 * style.CalcHeight(new GUIContent(p.GetPageTitle()), scrollRect.width) + style.border.top + style.border.bottom + style.padding.top + style.padding.bottom + style.margin.top + style.margin.bottom);
                        }
                        scrollRect.height = l_tempMH * (l_pages.Length - 1);
                    }
                    break;
            }
        }
        // The text is localized, then a forced dynamic value is added, which only an m_doNotRepeat
        // TEXT modifier affects. Non-empty text is then prefixed with a null character.
        text = METext.GetText(text);
		text = GetDynamicTextValue(true);
        if(text != string.Empty) {
            text = "\0" + text;
        }
        switch (type)
        {
            case ELEMENT_TYPE_t.TEXT:
                // Scrolling starts when wrapped text is taller than the rect plus vertical
                // margins, or when an auto-scroll speed is set. The content is 16 px narrower than
                // the rect and as tall as the wrapped text.
                if ((canScroll && style.CalcHeight(new GUIContent(text), rect.width) > rect.height + style.margin.top + style.margin.bottom )|| scrollSpeed != 0)
                {
                    mustScroll = true;
                    scrollRect = rect;
                    scrollRect.width = scrollRect.width - 16f;
                scrollRect.height = style.CalcHeight(new GUIContent(text), scrollRect.width);

                    if (scrollSpeed != 0)
                    {
                        ComputeAutoScroll();
                    }
                }
                break;
            case ELEMENT_TYPE_t.AUTO_SCROLLVIEW:
                // Each ONGUI modifier's parameters are reset to one Rect: the view rect less 18 px
                // for the scrollbar.
                for (int l_i = 0; l_i < modifiers.Count; l_i++)
                {
                    if (modifiers[l_i].mtype == MODIFIER_TYPE_t.ONGUI)
                    {
                        scrollRect.Set(0, 0, rect.width - 18, rect.height);
                        modifiers[l_i].ResetParams();
                        modifiers[l_i].AddParamValue(typeof(Rect), scrollRect);
                    }
                }
                break;
        }
    }

    public void Reinit()
    {
        switch (type)
        {
            case ELEMENT_TYPE_t.TEXT:
                // Removes the two view heights that ComputeAutoScroll added, then adds them back,
                // so repeated calls keep the same content height while restarting the tween.
                if (scrollSpeed != 0)
                {
                    scrollRect.height -= rect.height * 2;
                    ComputeAutoScroll();
                }
                break;
            case ELEMENT_TYPE_t.SCROLLING_SELECTBOX :
                break;
        }
    }

    protected void ComputeAutoScroll()
    {
        // Callers only call this with a nonzero speed. A positive speed scrolls from 0 to content
        // + view height; a negative one starts at the bottom and scrolls back. Example: content
        // 600, view 200, speed 50 gives a tween of duration 12 from 0 to 800, and the content
        // becomes 1000 tall so the text can scroll fully out of view.
        if (scrollSpeed > 0)
        {
            tween = new METween(scrollRect.height / scrollSpeed, 0, scrollRect.height + rect.height);
            
        }
        else
        {
            tween = new METween(scrollRect.height / Mathf.Abs(scrollSpeed), scrollRect.height + rect.height, 0);
            scroll.y = scrollRect.height;
        }

        scrollRect.height = scrollRect.height + rect.height * 2;
    }
	#endregion

	#region PRIVATE METHODS

    private ELEMENT_STATE_t CheckModifiers()
    {
		// Two tracks are merged. A true DISABLE gives DISABLED. Otherwise a false LOCKED, met
		// while still enabled, gives LOCKED. Only then does a false ENABLE give DISABLED. A
		// DISABLE listed after a LOCKED still wins, because it is set without checking the current
		// state.
		ELEMENT_STATE_t l_state = ELEMENT_STATE_t.ENABLED;
		ELEMENT_STATE_t l_enableState = ELEMENT_STATE_t.ENABLED;
        foreach (MEModifier mod in modifiers)
        {
            switch (mod.mtype)
            {
                case MODIFIER_TYPE_t.ENABLE:
					if(!mod.GetBoolValue())
					{
						l_enableState = ELEMENT_STATE_t.DISABLED;
					}
                    break;

                case MODIFIER_TYPE_t.DISABLE:
                    if (mod.GetBoolValue())
                    {
                        l_state = ELEMENT_STATE_t.DISABLED;
                    }
                    break;

                case MODIFIER_TYPE_t.LOCKED:
                    if (!mod.GetBoolValue() && l_state == ELEMENT_STATE_t.ENABLED)
                    {
                        l_state = ELEMENT_STATE_t.LOCKED;
                    }
                    break;

                case MODIFIER_TYPE_t.TEXTURE:
                    texture = mod.GetObjectValue() as Texture;
                    break;

                case MODIFIER_TYPE_t.LIST_SELECTION_VALUES:
                    // A new index starts a tween toward its row. Example: text height 20, so 32
                    // per row; index 4 in a view 100 tall gives 128 − 60 = 68. This needs a style
                    // to measure with.
                    int newSelected = mod.GetIntValue();
                    if(newSelected != selectedBoxIndex) {
                        mustScroll = true;
                        selectedBoxIndex = newSelected;
                        float l_height = style.CalcHeight(new GUIContent(text), rect.width);
                        float newTargetPos = (l_height + 12) * selectedBoxIndex - rect.height * 0.6f;
                        tween = new METween(0.2f, scroll.y, newTargetPos);
                    }
                    if (m_comboBox != null)
                    {
                        m_comboBox.SetSelectedItemIndex(selectedBoxIndex);
                    }

                    break;
                case MODIFIER_TYPE_t.LIST_VALUES:
                    List<string> tempList = mod.GetListValuesReturned();

                    if (tempList != null)
                    {
                        selecteBoxList = tempList.ToArray();
                    }
                    break;
                case MODIFIER_TYPE_t.ACTIVE:
                    m_activated = mod.GetBoolValue();
                    break;
                case MODIFIER_TYPE_t.STYLE:
                    style = mod.GetStyleValue();
                    break;
                case MODIFIER_TYPE_t.NUMERIC_VALUE:
                    value = mod.GetFloatValue();
                    break;
            }
        }
		if(l_state == ELEMENT_STATE_t.ENABLED && l_enableState != ELEMENT_STATE_t.ENABLED)
		{
			l_state = l_enableState;
		}
		return l_state;
    }

    /// <summary>
    /// Prefers the combo box's own index, which can differ from selectedBoxIndex until the next
    /// draw copies it.
    /// </summary>
    public int getRealSelectedIndexOnComboBox()
    {
        if (m_comboBox != null)
        {
            return m_comboBox.GetSelectedItemIndex();
        }
        return selectedBoxIndex;
    }

    /// <summary>
    /// False when there is no combo box; otherwise the combo box's isClickedComboButton flag.
    /// </summary>
    public bool isSelectecBoxOpened
    {
        get
        {
            if (m_comboBox != null)
            {
                return m_comboBox.isClickedComboButton;
            }
            return false;
        }
    }

    /// <summary>
    /// The fill sits inside the style borders, 1 px wider on each side, and is scaled by progress
    /// capped at 1. Example: width 200, side borders 4 and progress 0.5 give 0.5 × 194 = 97 px.
    /// With a null style only the box is drawn.
    /// </summary>
    public static void DrawProgressBar(Rect a_rect, Texture texture, float a_progress, string a_text, GUIStyle a_style)
    {
        GUI.Box(a_rect, string.Empty, a_style);
        if (a_style != null)
        {
            Rect l_progressRect = new Rect(a_rect.x + a_style.border.left - 1, a_rect.y + a_style.border.top, Mathf.Min(a_progress, 1) * (a_rect.width - a_style.border.left - a_style.border.right + 2), a_rect.height - a_style.border.top - a_style.border.bottom);
            GUI.DrawTexture(l_progressRect, texture);
            GUI.Label(a_rect, a_text);
        }
    }
	#endregion
}
