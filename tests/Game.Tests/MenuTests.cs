/*
 * Drives the menu system through a simulated engine loop and checks what it draws. MenuProbe
 * supplies the game-side fields and methods that modifiers read and actions call. Scene builds
 * pages, elements, modifiers and actions the way a scene holds them. Each MenuTests case resets
 * the game, builds a page, sends it through MEMenu.GotoPage and steps frames, then asserts on the
 * recorded controls, found by their drawn text and rect. Actions are resolved by reflection from a
 * method name and argument types, and modifiers from a member name, so the probe's member names
 * must match the strings the tests pass. MEMenu's members are static and shared between cases, so
 * every case starts with TestGame.Reset.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game side a scene's pages bind to: members read by modifiers, methods run by actions.
/// </summary>
public class MenuProbe : MonoBehaviour
{
	/// <summary>
	/// Counts calls to Hit; the tests compare it to see whether a button's action ran or was held
	/// back by an input lock, a popup, a LOCKED modifier or an active toggle.
	/// </summary>
	public int m_calls;
	/// <summary>
	/// Last text written by Say, Pick or Rows; it is also the text area's bound member, and it
	/// stays empty while that area only shows its placeholder.
	/// </summary>
	public string m_said = string.Empty;
	/// <summary>
	/// A property, so Scene.Modifier stores it as a member rather than a method; a TEXT modifier
	/// shows it after "Bonjour ", and the mail field writes through it.
	/// </summary>
	public string Mail { get; set; } = "a@b.fr";
	public string m_password = string.Empty;
	/// <summary>
	/// Flipped by Switch and read by an ACTIVE modifier, which draws the button's text with a "[x]
	/// " or "[ ] " prefix.
	/// </summary>
	public bool m_on;
	/// <summary>
	/// Read by the DISABLE, ENABLE and LOCKED modifiers; starting true, it draws Visible, hides
	/// Cache and leaves Verrou clickable until a test sets it false.
	/// </summary>
	public bool m_shown = true;
	/// <summary>
	/// Value of the progress bar's NUMERIC_VALUE modifier; at 0.25 the bar's inner texture is drawn
	/// 50.5 wide.
	/// </summary>
	public float m_progress = 0.25f;
	public Texture m_picture;
	/// <summary>
	/// Items of the select box's LIST_VALUES modifier; Pick maps the combo box's real index back
	/// into this list, so index 2 gives Bleu.
	/// </summary>
	public List<string> m_lines = new List<string> { "Rouge", "Vert", "Bleu" };

	public void Hit() { m_calls++; }
	public void Switch() { m_on = !m_on; }
	/// <summary>
	/// Looks up the element named Couleur on MEMenu.pageActive, so this only works while the
	/// select-box page is the active one.
	/// </summary>
	public void Pick() { m_said = m_lines[MEMenu.pageActive.GetElement("Couleur").getRealSelectedIndexOnComboBox()]; }
	public void Say(string a_text) { m_said = a_text; }

	/// <summary>
	/// Called through an ONGUI modifier with the scroll view's rect. Draws ten buttons 40 high and
	/// 50 apart (Row 2 at y 100 inside the view) and returns a content rect 10 × 50 = 500 high,
	/// which sets how far the view can scroll.
	/// </summary>
	public Rect Rows(Rect a_view)
	{
		for (int l_i = 0; l_i < 10; l_i++)
		{
			if (GUI.Button(new Rect(0, l_i * 50, a_view.width, 40), "Row " + l_i)) Say("Row " + l_i);
		}
		return new Rect(0, 0, a_view.width, 500);
	}
}

/// <summary>
/// Pages, elements, modifiers and actions built as a scene holds them.
/// </summary>
public static class Scene
{
	public static MEPage Page(string a_name, params MEGUIElement[] a_elements)
	{
		GameObject l_object = new GameObject(a_name);
		// AddComponent on an inactive object does not wake the component yet, so the elements
		// below are in the list before MEPage first runs.
		l_object.SetActive(false);
		MEPage l_page = l_object.AddComponent<MEPage>();
		l_page.m_elementsList.AddRange(a_elements);
		// Reactivating wakes the page with its elements in place; the page is then known to MEMenu
		// without an explicit RegisterPage, as GetPage("Options") shows.
		l_object.SetActive(true);
		return l_page;
	}

	public static MEGUIElement Element(ELEMENT_TYPE_t a_type, string a_name, float a_x, float a_y, float a_w = 200, float a_h = 40)
	{
		// Default size 200 × 40; a_x and a_y are in the page's own coordinates, before any screen
		// ratio.
		return new MEGUIElement(a_name, new Rect(a_x, a_y, a_w, a_h)) { type = a_type };
	}

	public static MEGUIElement Button(string a_name, float a_x, float a_y, params MEAction[] a_actions)
	{
		MEGUIElement l_button = Element(ELEMENT_TYPE_t.BUTTON, a_name, a_x, a_y);
		l_button.actions.AddRange(a_actions);
		return l_button;
	}

	public static MEAction Action(Component a_component, string a_method, params object[] a_params)
	{
		// The method is chosen by name and by the runtime types of a_params: Say("home on")
		// resolves Say(string) and Hit with no values resolves the parameterless Hit. A null value
		// would throw on GetType.
		MEAction l_action = new MEAction { component = a_component, method = a_component.GetType().GetMethod(a_method, a_params.Select(a_p => a_p.GetType()).ToArray()) };
		// Each value is stored with its type, in argument order, for the call the action makes
		// later.
		foreach (object l_param in a_params) l_action.AddParamValue(l_param.GetType(), l_param);
		return l_action;
	}

	/// <summary>Bound to a property or field when a_member names one, else to the method of that name.</summary>
	public static MEModifier Modifier(MODIFIER_TYPE_t a_type, Component a_component, string a_member)
	{
		MEModifier l_modifier = new MEModifier { mtype = a_type, component = a_component };
		// GetMember returns every public member with that name and the first is used; an unknown
		// name leaves an empty array, and [0] then throws.
		System.Reflection.MemberInfo l_member = a_component.GetType().GetMember(a_member)[0];
		// A method such as Rows goes into method and is called with the rect; a field or property
		// such as m_shown or Mail goes into member and is read again every frame, which is how a
		// changed Mail shows after one frame.
		if (l_member is System.Reflection.MethodInfo) l_modifier.method = (System.Reflection.MethodInfo)l_member;
		else l_modifier.member = l_member;
		return l_modifier;
	}

	/// <summary>Presses the control, holds the button a frame, then releases it: a pick in a scrolling select box.</summary>
	public static void Press(string a_text)
	{
		// Aim at the middle of the control's drawn rect.
		Vector2 l_at = TestGame.Center(TestGame.Control(a_text).Rect);
		EngineLoop.MouseDown(l_at.x, l_at.y);
		EngineLoop.Frames(2);
		EngineLoop.MouseUp(l_at.x, l_at.y);
		EngineLoop.Step();
	}

	public static MenuProbe Probe()
	{
		return new GameObject("Probe").AddComponent<MenuProbe>();
	}
}

/// <summary>
/// Calls to TestGame.Control that stand alone act as checks that a control with that text was
/// drawn; EngineLoop.FindControl returns null for one that was not.
/// </summary>
public class MenuTests
{
	[Fact]
	public void PagesRegisterNavigateAndFade()
	{
		TestGame.Reset();
		MenuProbe l_probe = Scene.Probe();
		// Home's on-active list runs Say when the page becomes active, and its deactive list runs
		// Hit when it is left; m_said and m_calls are checked against both.
		MEPage l_home = Scene.Page("Home", Scene.Element(ELEMENT_TYPE_t.TEXT, "Accueil", 10, 10));
		l_home.m_onActiveActionsList.Add(Scene.Action(l_probe, "Say", "home on"));
		l_home.m_OnDisactiveActionsList.Add(Scene.Action(l_probe, "Hit"));
		MEGUIElement l_title = Scene.Element(ELEMENT_TYPE_t.TEXT, "Options", 300, 10);
		// With the LEFT fade, the title slides in during a transition, so partway through it is
		// left of its resting x of 300.
		l_title.fade = MEElementFade.LEFT;
		MEPage l_options = Scene.Page("Options", l_title);

		// Each page gets its own id when built, and RegisterPage hands back the id the page
		// already holds.
		Assert.NotEqual(l_home.PageId, l_options.PageId);
		Assert.Equal(l_home.PageId, MEMenu.RegisterPage(l_home));
		Assert.Same(l_options, MEMenu.GetPage("Options"));

		MEMenu.GotoPage(l_home);
		EngineLoop.Frame();
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
		Assert.Equal("home on", l_probe.m_said);
		TestGame.Control("Accueil");

		// Leaving Home disables it and runs its deactive action at once, before any frame, while
		// the menu moves into FADEIN.
		MEMenu.GotoPage("Options");
		Assert.False(l_home.enabled);
		Assert.Equal(1, l_probe.m_calls);
		Assert.Equal(MENU_STATUS_t.FADEIN, MEMenu.Status);
		// At 0.5 s the title is still short of 300; after a further 0.6 s (1.1 s in all) the fade
		// is over and the title rests at x 300.
		EngineLoop.RunFor(0.5f);
		Assert.InRange(TestGame.Control("Options").Rect.x, -300f, 299f);
		EngineLoop.RunFor(0.6f);
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
		Assert.Equal(300f, TestGame.Control("Options").Rect.x);

		// Going back fades the current page out first: pageActive is still Options at 0.5 s and
		// only becomes Home after the whole fade, when Options is disabled.
		MEMenu.GoBackPage();
		Assert.Equal(MENU_STATUS_t.FADEOUT, MEMenu.Status);
		EngineLoop.RunFor(0.5f);
		Assert.Same(l_options, MEMenu.pageActive);
		Assert.InRange(TestGame.Control("Options").Rect.x, -300f, 299f);
		EngineLoop.RunFor(0.6f);
		Assert.Same(l_home, MEMenu.pageActive);
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
		Assert.False(l_options.enabled);

		// While transitions are blocked, GotoPage leaves Home active. A null page and an unknown
		// name are passed next, and the GotoPage after them reaches Options within 1.1 s.
		MEMenu.BlockPageTransitions();
		MEMenu.GotoPage(l_options);
		Assert.Same(l_home, MEMenu.pageActive);
		MEMenu.GotoPage((MEPage)null);
		MEMenu.GotoPage("Nowhere");
		MEMenu.GotoPage(l_options);
		EngineLoop.RunFor(1.1f);
		Assert.Same(l_options, MEMenu.pageActive);
	}

	[Fact]
	public void PageButtonsGoBackRunAndWaitForInputLock()
	{
		TestGame.Reset();
		MenuProbe l_probe = Scene.Probe();
		MEGUIElement l_next = Scene.Button("Suivant", 10, 10);
		// A GOTO_PAGE button goes to its targetComponent, which is set only once the second page
		// exists.
		l_next.btype = BUTTON_TYPE_t.GOTO_PAGE;
		MEPage l_home = Scene.Page("Home", l_next);
		MEGUIElement l_back = Scene.Button("Retour", 10, 10);
		// A BACK_PAGE button returns to the page shown before this one.
		l_back.btype = BUTTON_TYPE_t.BACK_PAGE;
		MEPage l_second = Scene.Page("Second", l_back, Scene.Button("Jouer", 10, 60, Scene.Action(l_probe, "Hit")));
		l_next.targetComponent = l_second;
		MEMenu.GotoPage(l_home);
		EngineLoop.Frame();

		TestGame.Click("Suivant");
		Assert.Same(l_second, MEMenu.pageActive);
		TestGame.Click("Jouer");
		Assert.Equal(1, l_probe.m_calls);

		// For one second, clicks run no action; after RunFor(1f) the same click counts again,
		// bringing m_calls to 2.
		MEMenu.LockInputs(1f);
		TestGame.Click("Jouer");
		Assert.Equal(1, l_probe.m_calls);
		EngineLoop.RunFor(1f);
		TestGame.Click("Jouer");
		Assert.Equal(2, l_probe.m_calls);

		TestGame.Click("Retour");
		Assert.Same(l_home, MEMenu.pageActive);
	}

	[Fact]
	public void ElementsShowModifierValuesAndStates()
	{
		TestGame.Reset();
		MenuProbe l_probe = Scene.Probe();
		// One texture is drawn both by the image element and as the progress bar's inner fill.
		l_probe.m_picture = Resources.Load("Textures/UI/ProgressBar_Inside", typeof(Texture)) as Texture;
		MEGUIElement l_hello = Scene.Element(ELEMENT_TYPE_t.TEXT, "Bonjour ", 10, 10);
		// The TEXT modifier's value follows the element's name, so the label reads "Bonjour " plus
		// the current Mail.
		l_hello.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.TEXT, l_probe, "Mail"));
		MEGUIElement l_image = Scene.Element(ELEMENT_TYPE_t.IMAGE, "Image", 10, 60);
		l_image.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.TEXTURE, l_probe, "m_picture"));
		MEGUIElement l_bar = Scene.Element(ELEMENT_TYPE_t.PROGRESS_BAR, "Progression", 300, 60);
		l_bar.texture = l_probe.m_picture;
		l_bar.styleName = "box";
		l_bar.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.NUMERIC_VALUE, l_probe, "m_progress"));
		MEGUIElement l_hidden = Scene.Button("Cache", 10, 110);
		l_hidden.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.DISABLE, l_probe, "m_shown"));
		MEGUIElement l_shown = Scene.Button("Visible", 10, 160);
		l_shown.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.ENABLE, l_probe, "m_shown"));
		MEGUIElement l_locked = Scene.Button("Verrou", 10, 210, Scene.Action(l_probe, "Hit"));
		// LOCKED follows m_shown: while it is true Verrou runs its action; once it is false a
		// LockedMask is drawn over the button and clicks run nothing.
		l_locked.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.LOCKED, l_probe, "m_shown"));
		MEMenu.GotoPage(Scene.Page("Page", l_hello, l_image, l_bar, l_hidden, l_shown, l_locked));
		EngineLoop.Frame();

		TestGame.Control("Bonjour a@b.fr");
		l_probe.Mail = "x@y.de";
		EngineLoop.Frame();
		TestGame.Control("Bonjour x@y.de");
		// The image fills its element's whole rect. The bar's fill is the last control with the
		// texture's name, starting at x 299, one left of the bar's 300, and 50.5 wide for
		// m_progress 0.25.
		Assert.Equal(new Rect(10, 60, 200, 40), TestGame.Control("ProgressBar_Inside").Rect);
		Assert.Equal(new Rect(299, 60, 50.5f, 40), EngineLoop.LastControls.Last(a_c => a_c.Text == "ProgressBar_Inside").Rect);
		// DISABLE hides an element while its member is true and ENABLE shows one only while its
		// member is true.
		Assert.Null(EngineLoop.FindControl("Cache"));
		TestGame.Control("Visible");
		TestGame.Click("Verrou");
		Assert.Equal(1, l_probe.m_calls);

		l_probe.m_shown = false;
		EngineLoop.Frame();
		// The mask takes exactly the locked button's rect.
		Assert.Equal(TestGame.Control("Verrou").Rect, TestGame.Control("LockedMask").Rect);
		TestGame.Control("Cache");
		Assert.Null(EngineLoop.FindControl("Visible"));
		TestGame.Click("Verrou");
		Assert.Equal(1, l_probe.m_calls);

		// Drawn in the editor at a font ratio, the element keeps its own style.
		l_image.style = new GUIStyle { fontSize = 10 };
		l_image.DisplayElement(l_image.rect, true, 2f);
		// Drawn twice, so a ratio written into the style would show as a changed font size on the
		// second pass.
		l_image.DisplayElement(l_image.rect, true, 2f);
		Assert.Equal(10, l_image.style.fontSize);
	}

	[Fact]
	public void TogglesAndCheckboxGroups()
	{
		TestGame.Reset();
		MenuProbe l_probe = Scene.Probe();
		MEGUIElement l_sound = Scene.Button("Son", 10, 10, Scene.Action(l_probe, "Switch"));
		// With ACTIVE bound to m_on, the button's label shows its state as a prefix.
		l_sound.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.ACTIVE, l_probe, "m_on"));
		MEGUIElement l_man = Scene.Element(ELEMENT_TYPE_t.CHECKBOX, "Homme", 10, 60);
		MEGUIElement l_woman = Scene.Element(ELEMENT_TYPE_t.CHECKBOX, "Femme", 10, 110);
		// The same toggleGroup makes the two checkboxes exclusive; News is left out of it, so it
		// can be checked alongside.
		l_man.toggleGroup = l_woman.toggleGroup = 1;
		MEGUIElement l_news = Scene.Element(ELEMENT_TYPE_t.CHECKBOX, "News", 10, 160);
		MEMenu.GotoPage(Scene.Page("Options", l_sound, l_man, l_woman, l_news));
		EngineLoop.Frame();

		TestGame.Click("[ ] Son");
		Assert.True(l_probe.m_on);
		TestGame.Control("[x] Son");
		// A click on the button while it is active leaves m_on true, so Switch does not flip it
		// back.
		TestGame.Click("[x] Son");
		Assert.True(l_probe.m_on);

		TestGame.Click("Homme");
		Assert.True(l_man.selected);
		Assert.False(l_woman.selected);
		TestGame.Click("Femme");
		TestGame.Click("News");
		Assert.False(l_man.selected);
		Assert.True(l_woman.selected && l_news.selected);
		// A checked checkbox is drawn with a "[x] " prefix.
		TestGame.Control("[x] Femme");
	}

	[Fact]
	public void FieldsWriteThroughTheirBoundMembers()
	{
		TestGame.Reset();
		MenuProbe l_probe = Scene.Probe();
		MEGUIElement l_mail = Scene.Element(ELEMENT_TYPE_t.TEXTFIELD, "MAIL", 10, 10);
		MEGUIElement l_password = Scene.Element(ELEMENT_TYPE_t.PASSWORDFIELD, "PASSWORD", 10, 60);
		MEGUIElement l_note = Scene.Element(ELEMENT_TYPE_t.TEXTAREA, "NOTE", 10, 110);
		// Emptied so that the typed text is each field's only content.
		l_mail.text = l_password.text = l_note.text = string.Empty;
		l_note.m_default_msg = "Votre message";
		l_mail.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.TEXT, l_probe, "Mail"));
		l_password.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.TEXT, l_probe, "m_password"));
		l_note.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.TEXT, l_probe, "m_said"));
		MEMenu.GotoPage(Scene.Page("Login", l_mail, l_password, l_note));
		EngineLoop.Frame();

		// Clicks at y 30 and 80 fall inside the fields at y 10 and 60, which are 40 high, giving
		// each field focus before typing.
		EngineLoop.Click(100, 30);
		EngineLoop.Type("bob@jeu.fr");
		EngineLoop.Click(100, 80);
		EngineLoop.Type("s3cret");
		// One more step lets the last typed text reach its bound member.
		EngineLoop.Step();
		Assert.Equal("bob@jeu.fr", l_probe.Mail);
		Assert.Equal("s3cret", l_probe.m_password);
		// The password field's last label shows one asterisk per character: six for "s3cret".
		Assert.Equal("******", EngineLoop.LastControls.Last(a_c => a_c.Kind == "Label").Text);
		// The unedited area shows its placeholder, which is not its text.
		TestGame.Control("Votre message");
		Assert.Equal(string.Empty, l_probe.m_said);
	}

	[Fact]
	public void SelectBoxListsItsValuesAndRunsItsActionsOnAChoice()
	{
		TestGame.Reset();
		MenuProbe l_probe = Scene.Probe();
		MEGUIElement l_colour = Scene.Element(ELEMENT_TYPE_t.SELECTBOX, "Couleur", 10, 10);
		l_colour.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.LIST_VALUES, l_probe, "m_lines"));
		l_colour.actions.Add(Scene.Action(l_probe, "Pick"));
		MEMenu.GotoPage(Scene.Page("Choix", l_colour));
		EngineLoop.Frame();

		// The closed box shows its current item, the first one (Rouge); clicking it opens the
		// list.
		TestGame.Click("Rouge");
		Assert.True(l_colour.isSelectecBoxOpened);
		// Choosing Bleu closes the list and runs Pick, which reads the real index 2.
		TestGame.Click("Bleu");
		Assert.False(l_colour.isSelectecBoxOpened);
		Assert.Equal("Bleu", l_probe.m_said);
		Assert.Equal(2, l_colour.getRealSelectedIndexOnComboBox());
		// Once closed, only the chosen item is drawn, so Rouge no longer appears.
		Assert.Null(EngineLoop.FindControl("Rouge"));
	}

	[Fact]
	public void AutoScrollViewDrawsItsOnGuiModifierAndFollowsADrag()
	{
		TestGame.Reset();
		MenuProbe l_probe = Scene.Probe();
		MEGUIElement l_list = Scene.Element(ELEMENT_TYPE_t.AUTO_SCROLLVIEW, "Liste", 100, 100, 300, 200);
		l_list.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.ONGUI, l_probe, "Rows"));
		MEMenu.GotoPage(Scene.Page("Scores", l_list));
		EngineLoop.Frame();

		// Row 2 is at the view's y 100 plus its own offset 100, giving 200. The rect handed to
		// Rows is 282 wide, 18 less than the view's 300, with the 500-high content taller than the
		// 200-high view.
		Assert.Equal(new Rect(100, 200, 282, 40), TestGame.Control("Row 2").Rect);
		TestGame.Click("Row 2");
		Assert.Equal("Row 2", l_probe.m_said);

		// A 100-pixel upward drag, then ten frames, scrolls to the content's end: 500 − 200 = 300,
		// which moves Row 0 from y 100 to −200.
		EngineLoop.MouseDown(200, 250);
		EngineLoop.MouseMove(200, 150);
		EngineLoop.MouseUp(200, 150);
		EngineLoop.Frames(10);
		Assert.Equal(-200f, TestGame.Control("Row 0").Rect.y);
	}

	static MEGUIElement Field(ELEMENT_TYPE_t a_type, string a_name, float a_y)
	{
		MEGUIElement l_field = Scene.Element(a_type, a_name, 10, a_y);
		l_field.text = string.Empty;
		// Only password fields are marked for equality, so the form requires its two password
		// entries to match.
		l_field.equalityForForm = a_type == ELEMENT_TYPE_t.PASSWORDFIELD;
		return l_field;
	}

	static void Fill(float a_y, string a_text)
	{
		// Clicks 20 below the field's top, inside its 40-pixel height, to focus it before typing.
		EngineLoop.Click(100, a_y + 20);
		EngineLoop.Type(a_text);
	}

	[Fact]
	public void FormsAlertOnMissingOrMismatchedFieldsAndUpdateTheProfile()
	{
		TestGame.Reset();
		MEGUIElement l_mail = Field(ELEMENT_TYPE_t.TEXTFIELD, "MAIL", 10);
		l_mail.requiredFieldForm = true;
		l_mail.m_default_msg = "Votre adresse";
		MEGUIElement l_password = Field(ELEMENT_TYPE_t.PASSWORDFIELD, "PASSWORD", 60);
		MEGUIElement l_again = Field(ELEMENT_TYPE_t.PASSWORDFIELD, "PASSWORD_AGAIN", 110);
		// Built by hand because UpdateProfile takes no arguments and lives on MEProfile.Instance.
		MEAction l_update = new MEAction { component = MEProfile.Instance, method = typeof(MEProfile).GetMethod("UpdateProfile") };
		MEPage l_form = Scene.Page("Inscription", l_mail, l_password, l_again, Scene.Button("Envoyer", 10, 160, l_update));
		l_form.isForm = true;
		MEMenu.GotoPage(l_form);
		EngineLoop.Frame();

		// Sent with the required mail empty: an alert shows _FormFieldMissing, formData stays null
		// and the mail field is flagged. Its valid button closes it and returns the menu to
		// ACTIVE.
		TestGame.Click("Envoyer");
		Assert.Equal(METext.GetText("_FormFieldMissing"), MEMenu.GetPopup(string.Empty).text.text);
		Assert.Null(MEMenu.formData);
		Assert.True(l_mail.showFieldFormRequired);
		TestGame.Click(METext.GetText("_Valid"));
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);

		Fill(10, "bob@jeu.fr");
		Fill(60, "abc");
		Fill(110, "abd");
		EngineLoop.Step();
		TestGame.Click("Envoyer");
		// Mismatched passwords give _FormFieldPwdError and empty both password fields, which is
		// why they are filled again below.
		Assert.Equal(METext.GetText("_FormFieldPwdError"), MEMenu.GetPopup(string.Empty).text.text);
		Assert.Null(MEMenu.formData);
		Assert.Equal(string.Empty, l_password.text + l_again.text);
		TestGame.Click(METext.GetText("_Valid"));

		Fill(60, "abc");
		Fill(110, "abc");
		EngineLoop.Step();
		TestGame.Click("Envoyer");
		// With matching entries, formData maps element names to their texts, and UpdateProfile
		// copies the mail and password into MEProfile and PlayerPrefs.
		Assert.Equal("bob@jeu.fr", MEMenu.formData["MAIL"]);
		Assert.Equal("bob@jeu.fr", MEProfile.mail);
		Assert.Equal("abc", MEProfile.password);
		Assert.Equal("abc", PlayerPrefs.GetString("PROFILE_PASSWORD"));
	}

	[Fact]
	public void AlertsConfirmsAndTransitionsCloseWithOrWithoutTheirAction()
	{
		TestGame.Reset();
		MenuProbe l_probe = Scene.Probe();
		// The page wakes before the menu; the popups over it still take the clicks first.
		MEPage l_home = Scene.Page("Home", Scene.Button("Jouer", 10, 10, Scene.Action(l_probe, "Hit")), Scene.Element(ELEMENT_TYPE_t.BUTTON, "Fond", 0, 0, 1024, 768));
		MEPage l_game = Scene.Page("Game");
		MEMenu.GotoPage(l_home);
		EngineLoop.Frame();
		string l_valid = METext.GetText("_Valid"), l_cancel = METext.GetText("_Cancel");

		// An alert takes status POPUP and swallows clicks meant for the page below; its valid
		// button runs the given action and then closes it.
		MEMenu.AddPopup("Info", "Partie perdue", MEPopupType.Alert, Scene.Action(l_probe, "Say", "alert"));
		Assert.Equal(MENU_STATUS_t.POPUP, MEMenu.Status);
		EngineLoop.Frame();
		TestGame.Click("Jouer");
		Assert.Equal(0, l_probe.m_calls);
		TestGame.Click(l_valid);
		Assert.Equal("alert", l_probe.m_said);
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
		// An alert with no action still closes on its valid button.
		MEMenu.AddPopup("Info", "Sans action", MEPopupType.Alert);
		EngineLoop.Frame();
		TestGame.Click(l_valid);
		Assert.Null(EngineLoop.FindControl("Sans action"));

		MEMenu.AddPopup("Quitter ?", "Confirmer", MEPopupType.Confirm, Scene.Action(l_probe, "Hit"));
		EngineLoop.Frame();
		// Cancel on a confirm closes it without running the action; valid runs it once.
		TestGame.Click(l_cancel);
		Assert.Equal(0, l_probe.m_calls);
		MEMenu.AddPopup("Quitter ?", "Confirmer", MEPopupType.Confirm, Scene.Action(l_probe, "Hit"));
		EngineLoop.Frame();
		TestGame.Click(l_valid);
		Assert.Equal(1, l_probe.m_calls);
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);

		// Clicking the transition popup moves to l_game and leaves the menu ACTIVE on that page.
		MEMenu.Instance.ShowPopupTransition(l_game, "Chargement");
		EngineLoop.Frame();
		TestGame.Click("Chargement");
		Assert.Same(l_game, MEMenu.pageActive);
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
	}

	[Fact]
	public void NotificationsSlideShowAndCloseAndThePopupListIsManaged()
	{
		TestGame.Reset();
		MEMenu.GotoPage(Scene.Page("Home"));
		// A notification does not take status POPUP. It slides down from above (y between −96 and
		// 0 at 0.5 s), stays on screen through its 2 s, then fades out. After that, GetPopup finds
		// nothing and hands back a popup with id 0.
		MEMenu.AddPopup("Bravo", "Niveau 2", MEPopupType.Notif, null, null, null, 2f);
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
		EngineLoop.RunFor(0.5f);
		Assert.InRange(TestGame.Control("Bravo").Rect.y, -96f, 0f);
		EngineLoop.RunFor(2f);
		Assert.InRange(TestGame.Control("Bravo").Rect.y, 0f, 96f);
		EngineLoop.RunFor(1f);
		Assert.Equal(MEPopupState.FadeOut, MEMenu.GetPopup("Bravo").state);
		EngineLoop.RunFor(1.1f);
		Assert.Equal(0, MEMenu.GetPopup("Bravo").id);
		Assert.Null(EngineLoop.FindControl("Bravo"));

		// The types combine as flags. AllowPopUpType lifts only Notif, so the Notif added while
		// blocked and the Load added while still blocked both end up with id 0.
		MEMenu.DisallowPopUpType(MEPopupType.Notif | MEPopupType.Load);
		MEMenu.AddPopup("Cachée", string.Empty, MEPopupType.Notif);
		MEMenu.AllowPopUpType(MEPopupType.Notif);
		MEMenu.AddPopup("Chargement", string.Empty, MEPopupType.Load);
		MEMenu.AddPopup("A", "un", MEPopupType.Alert);
		MEMenu.AddPopup("B", "deux", MEPopupType.Alert);
		MEMenu.AddPopup("A", "trois", MEPopupType.Alert);
		MEMenu.AddPopup("C", "quatre", MEPopupType.Notif);
		Assert.Equal(0, MEMenu.GetPopup("Cachée").id + MEMenu.GetPopup("Chargement").id);

		MEPopup l_b = MEMenu.GetPopup("B");
		l_b.text = new GUIContent("deux bis");
		MEMenu.ReplacePopup(l_b, MEMenu.GetPopupIndex(l_b));
		// Of the two alerts titled A, this removes the earlier one ("un"), leaving "trois".
		MEMenu.RemovePopup("A", false);
		Assert.Equal("trois", MEMenu.GetPopup("A").text.text);
		MEMenu.RemovePopup("A", true);
		EngineLoop.Frame();
		Assert.Equal(0, MEMenu.GetPopup("A").id);
		TestGame.Control("deux bis");
		// Status stays POPUP while alert B remains (C is only a notification) and goes back to
		// ACTIVE once B is removed.
		Assert.Equal(MENU_STATUS_t.POPUP, MEMenu.Status);
		MEMenu.RemovePopup("B", true);
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
	}

	[Fact]
	public void ElementRectsScaleIntoTheSafeFrameByTheirAlignment()
	{
		TestGame.Reset();
		EngineLoop.ScreenWidth = 1600;
		EngineLoop.ScreenHeight = 960;
		MEGUIElement[] l_elements = new MEGUIElement[4];
		for (int l_i = 0; l_i < 4; l_i++)
		{
			// Four text elements at x 824 and y 0, 100, 200, 300, aligned and named by MEGUIAlign
			// values 0 to 3.
			l_elements[l_i] = Scene.Element(ELEMENT_TYPE_t.TEXT, ((MEGUIAlign)l_i).ToString(), 824, 100 * l_i);
			l_elements[l_i].align = (MEGUIAlign)l_i;
		}
		MEMenu.GotoPage(Scene.Page("Page", l_elements));
		EngineLoop.Frame();

		// Every size is multiplied by 1.25: 200 × 40 becomes 250 × 50, and y 100 becomes 125.
		Assert.Equal(1.25f, MEMenu.GlobalRatio);
		// LEFT keeps 824 × 1.25 = 1030; DEFAULT is 160 further right (1190) and RIGHT 320 further
		// (1350); STRETCH spans the whole 1600 width.
		Assert.Equal(new Rect(1190, 0, 250, 50), TestGame.Control("DEFAULT").Rect);
		Assert.Equal(new Rect(1030, 125, 250, 50), TestGame.Control("LEFT").Rect);
		Assert.Equal(new Rect(1350, 250, 250, 50), TestGame.Control("RIGHT").Rect);
		Assert.Equal(new Rect(0, 375, 1600, 50), TestGame.Control("STRETCH").Rect);
	}
}
