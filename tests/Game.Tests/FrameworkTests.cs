/*
 * Exercises the framework layer on the simulated engine: language text tables, resources with a
 * language suffix, the debug console, the region map and its scrolling select box, saving regions
 * and their background, and the platform player's animation. Input is driven through EngineLoop
 * clicks, drags, keys and frames, and drawn GUI controls are found by their text through
 * TestGame.Control. Tests that write temporary files into the output Resources folder delete them
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
	[Fact]
	public void TextsFollowTheLanguage()
	{
		TestGame.Reset();
		// With the French table, a known id translates and unknown text comes back unchanged.
		METext.Init(LANGUAGES.FR);
		Assert.Equal(METEXT_STATUS_t.READY, METext.Status);
		Assert.Equal("Valider", METext.GetText("_Valid"));
		Assert.Equal("Score : 12", METext.GetText("Score : 12"));

		METext.Init(LANGUAGES.EN);
		// There is no English file, so the status is NOFILE and ids are returned as they are.
		Assert.Equal(METEXT_STATUS_t.NOFILE, METext.Status);
		Assert.Equal("_Valid", METext.GetText("_Valid"));

		EngineLoop.SystemLanguage = SystemLanguage.German;
		// AUTO takes the language from EngineLoop's system language, here German, and loads its
		// table.
		MELocale.Init(LANGUAGES.AUTO);
		Assert.Equal(LANGUAGES.DE, MELocale.Language);
		Assert.Equal("Abbrechen", METext.GetText("_Cancel"));
		EngineLoop.SystemLanguage = SystemLanguage.French;
		MELocale.Init(LANGUAGES.AUTO);
		Assert.Equal(LANGUAGES.FR, MELocale.Language);
		Assert.Equal("Annuler", METext.GetText("_Cancel"));
	}

	[Fact]
	public void TextFilesWithBadIdsOrBadXmlAreReported()
	{
		string l_spanish = Path.Combine(AppContext.BaseDirectory, "Resources", "Texts", "es.xml");
		try
		{
			TestGame.Reset();
			// The file has an empty id and a duplicate id. The status is BADIDS, yet valid entries
			// load and the first of the duplicates is kept ("Vale", not "Otro").
			File.WriteAllText(l_spanish, "<texts><text id=\"_Valid\">Vale</text><text id=\"\">x</text><text id=\"_Valid\">Otro</text><text id=\"_Cancel\">Cancelar</text></texts>");
			METext.Init(LANGUAGES.ES);
			Assert.Equal(METEXT_STATUS_t.BADIDS, METext.Status);
			Assert.Equal("Vale Cancelar", METext.GetText("_Valid") + " " + METext.GetText("_Cancel"));

			TestGame.Reset();
			// An unclosed element gives XMLERROR, and no texts load.
			File.WriteAllText(l_spanish, "<texts><text id=\"_Valid\">Vale</texts>");
			METext.Init(LANGUAGES.ES);
			Assert.Equal(METEXT_STATUS_t.XMLERROR, METext.Status);
			Assert.Equal("_Valid", METext.GetText("_Valid"));
		}
		finally
		{
			File.Delete(l_spanish);
			// The language is set back to French once the temporary file is gone.
			METext.Init(LANGUAGES.FR);
		}
	}

	[Fact]
	public void LocaleResourcesTryTheLanguageSuffixFirst()
	{
		TestGame.Reset();
		string l_sounds = Path.Combine(AppContext.BaseDirectory, "Resources", "Sounds");
		string l_german = Path.Combine(l_sounds, "win_DE.wav");
		// A copy of the sound is placed under the suffixed name "_DE".
		File.Copy(Path.Combine(l_sounds, "win.wav"), l_german, true);
		try
		{
			MELocale.Init(LANGUAGES.DE);
			// Under DE the suffixed resource is found first. Under FR no suffixed file exists, so
			// the plain one is used. Null comes back when neither exists.
			Assert.Equal("win_DE", MELocale.GetLocaleResource<AudioClip>("Sounds/win").name);
			MELocale.Init(LANGUAGES.FR);
			Assert.Equal("win", MELocale.GetLocaleResource<AudioClip>("Sounds/win").name);
			Assert.Null(MELocale.GetLocaleResource<AudioClip>("Sounds/none"));
		}
		finally
		{
			File.Delete(l_german);
		}
	}

	/// <summary>
	/// Clicks the console's text field, types the command with a line end to submit it, then runs
	/// 0.3 s so the output is drawn.
	/// </summary>
	static void Command(string a_command)
	{
		Vector2 l_field = TestGame.Center(EngineLoop.LastControls.Find(a_c => a_c.Kind == "TextField").Rect);
		EngineLoop.Click(l_field.x, l_field.y);
		EngineLoop.Type(a_command + "\n");
		EngineLoop.Step();
		EngineLoop.RunFor(0.3f);
	}

	[Fact]
	public void DebugConsoleRunsTypedCommands()
	{
		TestGame.Reset();
		TestGame.Start();
		MenuProbe l_probe = MEngine.Instance.gameObject.AddComponent<MenuProbe>();
		MEProfile.mail = "bob@jeu.fr";
		MEProfile.Save();
		// The console opens from the control labelled "o".
		Vector2 l_open = TestGame.Center(EngineLoop.LastControls.Find(a_c => a_c.Text == "o").Rect);
		EngineLoop.Click(l_open.x, l_open.y);
		EngineLoop.Step();
		TestGame.Control("Console");

		Command("help");
		TestGame.Control("switchcameramode");
		Command("resolution");
		TestGame.Control(new Vector2(1024, 768).ToString());
		Command("DisplayDeviceInfos");
		TestGame.Control("Res : 1024,768");
		// ClearProfile empties the mail both in memory and under the PROFILE_MAIL pref.
		Command("ClearProfile");
		Assert.Equal(string.Empty, MEProfile.mail);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("PROFILE_MAIL"));
		// Hit reaches the MenuProbe added to the engine object.
		Command("Hit");
		Assert.Equal(1, l_probe.m_calls);

		// Log with true also writes to standard output; without it the line goes only to the
		// console.
		string l_debugLog = TestGame.StandardOutput(() =>
		{
			MEConsole.Log("[Test] both", true);
			MEConsole.Log("[Test] console only");
		});
		Assert.Equal("[Test] both", l_debugLog.Trim());
		EngineLoop.RunFor(0.3f);
		float l_top = TestGame.Control("[Test] console only").Rect.y;

		// A drag upwards in the console's display (the lower half) scrolls it.
		EngineLoop.MouseDown(500, 700);
		EngineLoop.MouseMove(500, 600);
		EngineLoop.MouseUp(500, 600);
		EngineLoop.Step();
		// The 100 px upward drag moves the line up by the same 100 px.
		Assert.Equal(l_top - 100f, TestGame.Control("[Test] console only").Rect.y);

		// On a phone the command goes once the field has lost the focus.
		EngineLoop.Platform = RuntimePlatform.Android;
		Command("Hit");
		// Clicking elsewhere takes the focus away, which sends the typed command.
		EngineLoop.Click(500, 700);
		EngineLoop.Step();
		Assert.Equal(2, l_probe.m_calls);
	}

	[Fact]
	public void RegionMapFollowsItsPageScrollingSelectBox()
	{
		TestGame.Reset();
		MEPage l_page = Scene.Page("Regions");
		FranceRegionMap l_map = l_page.gameObject.AddComponent<FranceRegionMap>();
		// The box sits at (100, 10), 300 × 300. The LIST_VALUES modifier fills it from
		// getListOfRegion, and picking an entry calls setCurrentRegion.
		MEGUIElement l_list = Scene.Element(ELEMENT_TYPE_t.SCROLLING_SELECTBOX, "Region", 100, 10, 300, 300);
		l_list.modifiers.Add(Scene.Modifier(MODIFIER_TYPE_t.LIST_VALUES, l_map, "getListOfRegion"));
		l_list.actions.Add(new MEAction { component = l_map, method = typeof(FranceRegionMap).GetMethod("setCurrentRegion", Type.EmptyTypes) });
		l_page.m_elementsList.Add(l_list);
		MEMenu.GotoPage(l_page);
		EngineLoop.Frames(2);

		Assert.Equal(23, l_map.getListOfRegion().Count);
		// A 100 px drag scrolls the list without picking, so the current region stays 0.
		EngineLoop.MouseDown(250, 200);
		EngineLoop.MouseMove(250, 100);
		EngineLoop.Step();
		EngineLoop.MouseUp(250, 100);
		EngineLoop.Step();
		Assert.Equal(0, l_map.getCurrentRegion());
		Assert.Equal(270f, TestGame.Control("Île-de-France").Rect.y, 3);
		// Pressing the row picks list index 10.
		Scene.Press("Île-de-France");
		Assert.Equal(10, l_map.getCurrentRegion());
		// After calibration getCurrentRegion holds the FranceRegion value, while
		// getCurrentRegionCalibrate still gives the list index 10.
		l_map.setCurrentRegionCalibrate();
		Assert.Equal((int)FranceRegion.REGION_ILE_DE_FRANCE, l_map.getCurrentRegion());
		Assert.Equal(10, l_map.getCurrentRegionCalibrate());
		Assert.Equal("Île-de-France", l_map.getCurrentRegionName());
		Assert.Equal("region_ile_de_france", l_map.getCurrentRegionTexture().name);
		// A mainland region draws over the "france" background, serves as the mainland texture,
		// and has no overseas background.
		Assert.Equal("france", l_map.getCurrentBgTexture().name);
		Assert.Same(l_map.getCurrentRegionTexture(), l_map.getCurrentMetropoleBgTexture());
		Assert.Null(l_map.getCurrentDomTomBgTexture());

		// A drag released after a fractional move comes to rest.
		EngineLoop.RunFor(0.3f);
		// A half-pixel drag inside the box. After release the list must stop moving rather than
		// keep drifting.
		EngineLoop.MouseDown(395, 200);
		EngineLoop.MouseMove(395, 199.5f);
		EngineLoop.MouseUp(395, 199.5f);
		EngineLoop.Frames(5);
		float l_y = TestGame.Control("Île-de-France").Rect.y;
		EngineLoop.Frame();
		Assert.Equal(l_y, TestGame.Control("Île-de-France").Rect.y);
	}

	[Fact]
	public void RegionIsSavedReloadedAndSetOnTheBackground()
	{
		TestGame.Reset();
		FranceRegionMap l_map = new GameObject("FranceRegionMap").AddComponent<FranceRegionMap>();
		EngineLoop.Frame();
		// Outside guest mode the region is saved to and reloaded from PlayerPrefs.
		Main1000e.m_guestMode = false;
		l_map.setCurrentRegion(FranceRegion.REGION_REUNION);
		Assert.True(l_map.isDomTomSelected());
		Assert.Equal("Collectivités d'outre-mer", l_map.getCurrentRegionName());
		Assert.Equal("region_reunion", l_map.getCurrentDomTomBgTexture().name);
		Assert.Equal("domtom", l_map.getCurrentBgTexture().name);
		Assert.Null(l_map.getCurrentMetropoleBgTexture());
		l_map.SaveRegion();
		// Réunion is stored under PROFILE_REGION as the string "25".
		Assert.Equal("25", PlayerPrefs.GetString("PROFILE_REGION"));
		l_map.changeRegion(-30);
		l_map.ReloadRegion();
		Assert.Equal(25, l_map.getCurrentRegion());
		Main1000e.m_guestMode = true;
		// In guest mode reloading gives region 0 instead of the saved one.
		l_map.ReloadRegion();
		Assert.Equal(0, l_map.getCurrentRegion());

		GameObject l_object = new GameObject("Background");
		// The object stays inactive until both textures are assigned, so they are set before it is
		// enabled.
		l_object.SetActive(false);
		Background1000e l_background = l_object.AddComponent<Background1000e>();
		l_background.m_default = l_map.getMetropoleBgTexture();
		l_background.m_textures = new List<Texture> { l_map.getCurrentRegionTexture() };
		l_object.SetActive(true);
		EngineLoop.Frame();
		// Before SetRegion the default texture fills the 1024 × 768 screen.
		Assert.Equal(new Rect(0, 0, 1024, 768), TestGame.Control("france").Rect);
		l_map.SetRegion(l_object);
		EngineLoop.Frame();
		TestGame.Control("region_alsace");
		// With Corse selected, SetRegion brings back the default "france" texture.
		l_map.setCurrentRegion(FranceRegion.REGION_CORSE);
		l_map.SetRegion(l_object);
		EngineLoop.Frame();
		TestGame.Control("france");
	}

	[Fact]
	public void PlatformPlayerAnimatesAndMirrorsFromItsControllerState()
	{
		TestGame.Reset();
		GameObject l_object = new GameObject("Player");
		// Inactive while the MEMovieClip, found with MEPlatformPlayer, gets five two-frame
		// animations at 4 frames a second.
		l_object.SetActive(false);
		l_object.AddComponent<MEPlatformPlayer>();
		l_object.AddComponent<Renderer>();
		MEMovieClip l_clip = l_object.GetComponent<MEMovieClip>();
		foreach (string l_name in new[] { "IDLE", "RUN", "JUMP", "WALL", "WALL_JUMP" })
		{
			MEMovieClip.SpriteAnimation l_animation = new MEMovieClip.SpriteAnimation { name = l_name, frameRate = 4f };
			l_animation.frames.Add(new Texture2D(8, 8) { name = l_name + "_0" });
			l_animation.frames.Add(new Texture2D(8, 8) { name = l_name + "_1" });
			l_clip.m_animations.Add(l_animation);
		}
		l_object.SetActive(true);
		Collider l_ground = new GameObject("Ground").AddComponent<BoxCollider>();
		// A contact whose normal points up puts the player on the ground, so IDLE plays.
		l_object.SendMessage("OnCollisionEnter", new Collision(l_ground, new[] { new ContactPoint(Vector3.zero, Vector3.up) }), SendMessageOptions.RequireReceiver);
		EngineLoop.Frames(2);
		TestGame.Control("IDLE_0");
		// At 4 frames a second, 0.25 s advances one frame.
		EngineLoop.RunFor(0.25f);
		TestGame.Control("IDLE_1");
		// Not rolling, a held direction moves the player m_speed units a second.
		EngineLoop.KeyDown(KeyCode.RightArrow);
		EngineLoop.RunFor(1f);
		// One second of held direction moves the player between 5.5 and 6 units.
		Assert.InRange(l_object.transform.position.x, 5.5f, 6f);
		EngineLoop.KeyUp(KeyCode.RightArrow);
		EngineLoop.Frame();

		// Holding LeftControl with a direction plays RUN facing right, shown by m_mirrorH, and
		// turns the renderer green.
		EngineLoop.KeyDown(KeyCode.LeftControl);
		EngineLoop.KeyDown(KeyCode.RightArrow);
		EngineLoop.Frames(3);
		Assert.Contains(EngineLoop.LastControls, a_control => a_control.Text == "RUN_0");
		Assert.True(l_clip.m_mirrorH);
		Assert.Equal(Color.green, l_object.GetComponent<Renderer>().material.color);
		EngineLoop.KeyUp(KeyCode.RightArrow);
		EngineLoop.KeyDown(KeyCode.LeftArrow);
		EngineLoop.Frames(3);
		// Turning left clears the mirror.
		Assert.False(l_clip.m_mirrorH);

		EngineLoop.PressKey(KeyCode.Space);
		EngineLoop.Frames(2);
		Assert.Contains(EngineLoop.LastControls, a_control => a_control.Text == "JUMP_0");
		// A contact whose normal points sideways switches the animation to WALL.
		l_object.SendMessage("OnCollisionStay", new Collision(l_ground, new[] { new ContactPoint(Vector3.zero, new Vector3(-1, 0, 0)) }), SendMessageOptions.RequireReceiver);
		EngineLoop.Frames(2);
		Assert.Contains(EngineLoop.LastControls, a_control => a_control.Text == "WALL_0");
	}
}
