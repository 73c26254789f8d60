/*
 * Loads, shows, edits and saves one shared MEAvatar from a platform-specific asset bundle, with
 * part choices and colour indices taken from the server, the saved profile string or the bundle's
 * "ctrbdl" text asset. A load starts with startLoad (or the static onConnection) for display, or
 * startLoadEditor for editing; each sends "get_avatars_prefs", and the callback fills
 * m_parts_name_asset and m_colors_choosen, then sets a waiting state. Update polls MEBundleManager
 * every frame in that state and, once the bundle is there, runs endOfAvatarLoadDetected to dress
 * the avatar or endOfEditorLoadDetected to build the per-sex, per-part catalogue that the editing
 * methods step through via m_asset_pos. buildAvatar turns the edited positions back into asset
 * names, stores them in the profile, uploads a face picture, sends "stats_avatar", then unloads
 * the bundle and waits to redisplay.
 */
using UnityEngine;
using System;
using System.Runtime;
using System.Collections.Generic;
using System.Linq;

public class MEAvatarCreation: MonoBehaviour {
	
	/// <summary>
	/// State polled by Update: the two WAITING values trigger the matching load handler, and only
	/// EDITLOADED lets _changePart and changeSex act.
	/// </summary>
	public MEAvatarCState					m_AvatarCreationState;
	public UnityEngine.Object				m_AvatarPrefab;
	/// <summary>
	/// Static; Start sets it to "avatarBundle" plus a platform suffix, and it is the key for every
	/// MEBundleManager call here.
	/// </summary>
	public static string					m_bundleName;

	/// <summary>
	/// Static, so one avatar object serves every instance; Start only instantiates the prefab while
	/// this is null.
	/// </summary>
	static public MEAvatar					m_Avatar = null;
						
	/// <summary>
	/// Part the editor is working on; changePart steps it and colorCanBeShowForType maps it to a
	/// colour part.
	/// </summary>
	protected MEAvatarParts					m_current_parts_changed = MEAvatarParts.MEAVAT_HEAD;
	protected MEAvatarSex					m_current_sex;
	/// <summary>
	/// Parts allowed to have no asset; filled in Start. For these the editor cycles through one
	/// extra index, equal to the asset count, that means empty.
	/// </summary>
	protected List<MEAvatarParts>			m_part_can_be_null;
	/// <summary>
	/// Per part, the index into m_all_assets_to_build[m_current_sex][part]; recreated empty by
	/// startLoad and startLoadEditor.
	/// </summary>
	protected Dictionary<MEAvatarParts,int>	m_asset_pos;
	/// <summary>
	/// Editor catalogue, sex to part to index to resource; indices follow the order of the asset
	/// fields on the part's ctrbdl line, starting at 0.
	/// </summary>
	protected Dictionary
	<
		MEAvatarSex, 
		Dictionary
		<
			MEAvatarParts,Dictionary
			<
					int,AvatarMCRessources
			>
		>
	>										m_all_assets_to_build;
	/// <summary>
	/// Chosen asset name per part, from the server, the profile, ctrbdl or buildAvatar; an empty
	/// name loads no texture for that part.
	/// </summary>
	protected Dictionary<
	MEAvatarParts, string
	>										m_parts_name_asset;

	/// <summary>
	/// getColorForPart only tests this one for null.
	/// </summary>
	protected Dictionary
	<
		MEAvatarParts,
		List
		<
			KeyValuePair<int,int>
		>
	>											m_pixels_of_parts_editor_0;
	protected Dictionary
	<
		MEAvatarParts,
		List
		<
			KeyValuePair<int,int>
		>
	>											m_pixels_of_parts_editor_1;

	/// <summary>
	/// Palette per colour part, rebuilt by _initColorsChoice; every entry holds three colours
	/// passed together to setColorOfPart.
	/// </summary>
	protected Dictionary
	<
		MEAvatarColorParts, 
		List
		<
			ColorsSaveForEditor
		>
	>										m_colors_choice;
	/// <summary>
	/// Selected palette index per colour part; loads clamp it to the palette's top index and
	/// applyColor refuses indices outside the palette.
	/// </summary>
	protected Dictionary
	<
		MEAvatarColorParts,
		int
	>										m_colors_choosen;
	
	/// <summary>
	/// Set by Update when the manager returns the bundle; while non-null, startLoad,
	/// startLoadEditor and buildAvatar unload it before going on.
	/// </summary>
	protected UnityEngine.AssetBundle		m_bundle;
	/// <summary>
	/// True when the server or the profile supplied the part names; when false,
	/// endOfAvatarLoadDetected takes names from the bundle instead.
	/// </summary>
	protected bool							loadSpecific;
	/// <summary>
	/// Set only by onConnection; it keeps endOfAvatarLoadDetected from closing the popup and
	/// leaving the page, then is cleared there.
	/// </summary>
	protected bool							loadOnConnection;
								
	/// <summary>
	/// Callbacks stored by SendAvatarInfosRequest and run by requestBack when "stats_avatar"
	/// answers.
	/// </summary>
	protected List<Action<MEHttpConnection>> m_actions_callback;
											
	/// <summary>
	/// Latest instance whose Start has run; the static onConnection reaches the loader through it.
	/// </summary>
	public static MEAvatarCreation m_instance;

	/// <summary>
	/// Prepares state for later loads: the palettes must exist before onLoadData or _getPrefs run,
	/// since both index m_colors_choice and m_colors_choosen.
	/// </summary>
	void Start() {
	
		loadSpecific = false;
		m_bundleName = "avatarBundle";
		
		m_part_can_be_null = new List<MEAvatarParts>();
		m_part_can_be_null.Add(MEAvatarParts.MEAVAT_BEARD);
		m_part_can_be_null.Add(MEAvatarParts.MEAVAT_HEADACCESSORY);
		m_part_can_be_null.Add(MEAvatarParts.MEAVAT_HAT);
		m_part_can_be_null.Add(MEAvatarParts.MEAVAT_NECKLACE);
		
		// For example on Android the name becomes "avatarBundle_Android"; every platform other
		// than Android and iPhone gets "_WebPlayer".
		if(UnityEngine.Application.platform == RuntimePlatform.Android){
			m_bundleName += "_Android";
		}else if(UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer){
			m_bundleName += "_IOS";
		}else if(UnityEngine.Application.platform == RuntimePlatform.OSXWebPlayer 
			|| UnityEngine.Application.platform == RuntimePlatform.WindowsWebPlayer || 
			UnityEngine.Application.isWebPlayer					
		){
			m_bundleName += "_WebPlayer";
		}else{
			m_bundleName += "_WebPlayer";
		}
			
		_initColorsChoice();
		
		m_current_sex = MEAvatarSex.MEAVAT_MAN;
		
		// Because m_Avatar is static, a second instance reuses the avatar created by the first.
		if(m_Avatar == null){
			if(m_AvatarPrefab == null){
				m_AvatarPrefab = Resources.LoadAssetAtPath("Assets/MEngine/Display/Avatar/MEAvatar.prefab",typeof(UnityEngine.Object));
			}
			GameObject go = UnityEngine.Object.Instantiate(m_AvatarPrefab) as GameObject;
			if(go == null){
				Debug.LogError("AvatarPrefab cannot be instantiated");
			}
			
			go.name = "MEAvatar";
			m_Avatar = go.GetComponent<MEAvatar>();
		}
		// Set last, so an onConnection call that arrives before Start has run does nothing.
		m_instance = this;
	}

	/// <summary>
	/// Static entry point for a connection event: marks the load as connection-driven so the
	/// display handler leaves the menu alone, then starts a display load.
	/// </summary>
	public static void onConnection(){
		if(m_instance != null){
			m_instance.loadOnConnection = true;
			m_instance.startLoad();
		}
	}
	
	/// <summary>
	/// Runs the load handlers once the bundle is available; a handler that returns without changing
	/// the state is retried on the next frame.
	/// </summary>
	void Update() {
		if(m_AvatarCreationState == MEAvatarCState.MEAVATC_WAITINGEDITLOAD){
			if((m_bundle = MEBundleManager.Instance.GetAssetBundle(m_bundleName)) != null){
				endOfEditorLoadDetected();
			}
		}
		if(m_AvatarCreationState == MEAvatarCState.MEAVATC_WAITINGAVATLOAD){
			if((m_bundle = MEBundleManager.Instance.GetAssetBundle(m_bundleName)) != null){
				endOfAvatarLoadDetected();
			}
		}
	}
	
	/// <summary>
	/// Drops any loaded bundle and resets positions and colours so nothing from an earlier load
	/// remains, then asks the server; onLoadPrefs receives the answer.
	/// </summary>
	void startLoad(){
		if(m_bundle != null){
			MEBundleManager.UnloadBundle(m_bundleName, true);
			m_bundle = null;
		}
		
		m_asset_pos = new Dictionary<MEAvatarParts, int>();
		_initColorsChoice();
		
		MEServerDialog.Instance.computeCommand(
			"get_avatars_prefs",new Action<MEHttpConnection>(onLoadPrefs) 
		);
	}
	
	/// <summary>
	/// Parses server data: fields split on '\x002', field 0 the sex (accepted only as 1 or 2),
	/// fields 1 to 4 the skin, beard, eyes and hair indices, then "part\x001name" fields. Returns
	/// true ("not enough") when the payload is rejected or any required part is missing or empty. A
	/// non-numeric number field makes int.Parse throw.
	/// </summary>
	public bool onLoadData(string a_data){
		string[] l_payload = a_data.Split('\x002');
		if(l_payload.Length > 4 && int.Parse(l_payload[0]) > 0 && int.Parse(l_payload[0]) < 3){
			m_parts_name_asset = new Dictionary<MEAvatarParts, string>();
			
			m_current_sex = MEAvatarSex.MEAVAT_MAN;
			
			// From here on the avatar is erased and the names replaced, even if the data later
			// proves incomplete.
			if(m_Avatar != null){
				m_Avatar.eraseAllComponents();
			}
			
			m_current_sex = (MEAvatarSex)(int.Parse(l_payload[0]));
			
			// Clamped to the top palette index: a hair value of 9 with five hair entries stores 4.
			m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_SKIN] = Mathf.Min(int.Parse(l_payload[1]),m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_SKIN].Count-1);
			m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_BEARD] = Mathf.Min(int.Parse(l_payload[2]),m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_BEARD].Count-1);
			m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_EYES] = Mathf.Min(int.Parse(l_payload[3]),m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_EYES].Count-1);
			m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_HAIR] = Mathf.Min(int.Parse(l_payload[4]),m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_HAIR].Count-1);
			
			bool l_notenough = false;
			
			// Fields without the '\x001' split are skipped; a part listed twice keeps the later
			// name.
			for(int i=5;i<l_payload.Length;++i){	
				string[] l_part = l_payload[i].Split('\x001');
				if(l_part.Length < 2){
					continue;
				}
				MEAvatarParts pi = (MEAvatarParts)(int.Parse(l_part[0]));
				m_parts_name_asset[pi] = l_part[1];
			}
			
			// Required means every part except ROBE and the nullable ones; for example, data with
			// every part but NOSE returns true so the caller falls back to the profile.
			foreach(MEAvatarParts l_avatar_part in Enum.GetValues(typeof(MEAvatarParts))){
				if(l_avatar_part != MEAvatarParts.MEAVAT_ROBE
					&& !m_part_can_be_null.Contains(l_avatar_part) )
				{
					if(	!m_parts_name_asset.ContainsKey(l_avatar_part) ||
						m_parts_name_asset[l_avatar_part].Length == 0 )
					{
						l_notenough = true;
					}
				}
			}
			return l_notenough;
		}
		return true;
	}
	
	/// <summary>
	/// A null or empty server reply counts as not enough, so the profile is tried instead.
	/// </summary>
	public void onLoadPrefs(MEHttpConnection a_conn){
		bool l_notenough = true;	
		if(a_conn != null && a_conn.m_result.Length > 0){
			l_notenough = onLoadData(a_conn.m_result);
		}
		
		// If the server data was missing or incomplete, the profile string is used. loadSpecific
		// records whether the server or the profile gave the parts.
		loadSpecific = !l_notenough || _getPrefs();
		
		// If both sources fail, _getPrefs has still left an empty name dictionary and loadSpecific
		// false, so the display load takes its names from the bundle.
		m_AvatarCreationState = MEAvatarCState.MEAVATC_WAITINGAVATLOAD;
	}
	
	/// <summary>
	/// Same choice between server and profile as onLoadPrefs, but it hands over to the editor load
	/// through the WAITINGEDITLOAD state.
	/// </summary>
	public void onLoadEditorPrefs(MEHttpConnection a_conn){
		bool l_notenough = true;	
		if(a_conn != null && a_conn.m_result.Length > 0){
			l_notenough = onLoadData(a_conn.m_result);
		}
		
		loadSpecific = !l_notenough || _getPrefs();
		
		m_AvatarCreationState = MEAvatarCState.MEAVATC_WAITINGEDITLOAD;
	}
	
	/// <summary>
	/// Editor counterpart of startLoad; the popup shown here is removed at the end of
	/// endOfEditorLoadDetected.
	/// </summary>
	public void startLoadEditor(){
		MEMenu.AddPopup(
			METext.GetText("_Loading"),
			METext.GetText("_LoadingAvatar"),
			MEPopupType.Load,
			null,
			Resources.Load("Textures/logo128",typeof(Texture)) as Texture
		);
		
		if(m_bundle != null){
			MEBundleManager.UnloadBundle(m_bundleName, true);
			m_bundle = null;
		}
		
		m_asset_pos = new Dictionary<MEAvatarParts, int>();
		_initColorsChoice();
		
		MEServerDialog.Instance.computeCommand(
			"get_avatars_prefs",new Action<MEHttpConnection>(onLoadEditorPrefs) 
		);
		
	}
	
	/// <summary>
	/// Builds fresh palettes: four skin, four eyes, five hair and five beard entries, with hair and
	/// beard holding the same five. It then resets every chosen index to 0, so it can be called
	/// again before each load.
	/// </summary>
	void _initColorsChoice(){
		m_colors_choice = new Dictionary<MEAvatarColorParts, List<ColorsSaveForEditor>>();
		m_colors_choice.Add(MEAvatarColorParts.MEAVAT_COLOR_SKIN ,new List<ColorsSaveForEditor>());
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_SKIN].Add(
			new ColorsSaveForEditor(new Color(0.98f,0.694f,0.549f),new Color(0.8f,0.494f,0.290f),new Color(0.859f,0.569f,0.373f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_SKIN].Add(
			new ColorsSaveForEditor(new Color(0.42f,0.247f,0.125f),new Color(0.345f,0.200f,0.102f),new Color(0.412f,0.239f,0.126f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_SKIN].Add(
			new ColorsSaveForEditor(new Color(1.0f,0.851f,0.400f),new Color(0.867f,0.651f,0.0f),new Color(0.926f,0.749f,0.212f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_SKIN].Add(
			new ColorsSaveForEditor(new Color(0.859f,0.918f,0.910f),
                                    new Color(0.64f, 0.729f,0.722f),
                                    new Color(0.7451f, 0.8275f, 0.8196f) ) );
		
		m_colors_choice.Add(MEAvatarColorParts.MEAVAT_COLOR_EYES ,new List<ColorsSaveForEditor>());
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_EYES].Add(
			new ColorsSaveForEditor(new Color(0.0f,0.4f,1.0f),new Color(0.0f,0.4f,1.0f),new Color(0.0f,0.4f,1.0f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_EYES].Add(
			new ColorsSaveForEditor(new Color(0.373f,0.675f,0.326f),new Color(0.373f,0.675f,0.326f),new Color(0.373f,0.675f,0.326f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_EYES].Add(
			new ColorsSaveForEditor(new Color(0.4235f,0.2470f,0.1250f),new Color(0.4235f,0.2470f,0.1250f),new Color(0.4235f,0.2470f,0.1250f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_EYES].Add(
			new ColorsSaveForEditor(new Color(0.0f,0.0f,0.0f),new Color(0.0f,0.0f,0.0f),new Color(0.0f,0.0f,0.0f)) );
		
		m_colors_choice.Add(MEAvatarColorParts.MEAVAT_COLOR_HAIR ,new List<ColorsSaveForEditor>());
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_HAIR].Add(
			new ColorsSaveForEditor(new Color(0.145f,0.145f,0.145f),new Color(0.0784f, 0.0784f, 0.0784f),new Color(0.098f, 0.098f, 0.098f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_HAIR].Add(
			new ColorsSaveForEditor(new Color(0.91f,0.94f,0.93f),new Color(0.867f, 0.867f, 0.867f),new Color(0.8745f, 0.9841f, 0.89f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_HAIR].Add(
			new ColorsSaveForEditor(new Color(0.8f,0.2f,0.0f),new Color(0.82f, 0.145f, 0.0f),new Color(0.6745f, 0.1686f, 0.0f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_HAIR].Add(
			new ColorsSaveForEditor(new Color(0.486f,0.306f,0.106f),new Color(0.404f, 0.263f, 0.180f),new Color(0.4549f, 0.2745f, 0.1686f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_HAIR].Add(
			new ColorsSaveForEditor(new Color(1.0f,0.8f,0.2f),new Color(0.777f, 0.58f, 0.0f),new Color(0.8863f, 0.6902f, 0.098f)) );
		
		m_colors_choice.Add(MEAvatarColorParts.MEAVAT_COLOR_BEARD ,new List<ColorsSaveForEditor>());
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_BEARD].Add(
			new ColorsSaveForEditor(new Color(0.145f,0.145f,0.145f),new Color(0.0784f, 0.0784f, 0.0784f),new Color(0.098f, 0.098f, 0.098f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_BEARD].Add(
			new ColorsSaveForEditor(new Color(0.91f,0.94f,0.93f),new Color(0.867f, 0.867f, 0.867f),new Color(0.8745f, 0.9841f, 0.89f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_BEARD].Add(
			new ColorsSaveForEditor(new Color(0.8f,0.2f,0.0f),new Color(0.82f, 0.145f, 0.0f),new Color(0.6745f, 0.1686f, 0.0f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_BEARD].Add(
			new ColorsSaveForEditor(new Color(0.486f,0.306f,0.106f),new Color(0.404f, 0.263f, 0.180f),new Color(0.4549f, 0.2745f, 0.1686f)) );
		m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_BEARD].Add(
			new ColorsSaveForEditor(new Color(1.0f,0.8f,0.2f),new Color(0.777f, 0.58f, 0.0f),new Color(0.8863f, 0.6902f, 0.098f)) );

		m_colors_choosen = new Dictionary<MEAvatarColorParts, int>();
		m_colors_choosen.Add(MEAvatarColorParts.MEAVAT_COLOR_SKIN ,0);
		m_colors_choosen.Add(MEAvatarColorParts.MEAVAT_COLOR_EYES ,0);
		m_colors_choosen.Add(MEAvatarColorParts.MEAVAT_COLOR_HAIR ,0);
		m_colors_choosen.Add(MEAvatarColorParts.MEAVAT_COLOR_BEARD , 0);
	}
	
	/// <summary>
	/// Returns the first colour of a palette entry; an out-of-range index falls back to entry 0, so
	/// index 7 for the four eye entries gives eye entry 0.
	/// </summary>
	public Color getColorForPart(MEAvatarColorParts a_colored_part,int a_index){
		if(m_pixels_of_parts_editor_0 == null){
			return MEAvatar.m_base_color_0;
		}
		if((m_colors_choice[a_colored_part].Count) > a_index 
			&& a_index >= 0
		){
			return m_colors_choice[a_colored_part][a_index].m_color_0;
		}
		return m_colors_choice[a_colored_part][0].m_color_0;
	}
	
	public void incrementColor(MEAvatarColorParts a_colored_part){

		
	}
	
	/// <summary>
	/// Only HAIR, BEARD, EYES and HEAD have a colour part; for any other selected part every colour
	/// part gives false.
	/// </summary>
	public bool colorCanBeShowForType(MEAvatarColorParts a_colored_part){
		switch(m_current_parts_changed){
		case MEAvatarParts.MEAVAT_HAIR:
				return a_colored_part == MEAvatarColorParts.MEAVAT_COLOR_HAIR;
		case MEAvatarParts.MEAVAT_BEARD:
				return a_colored_part == MEAvatarColorParts.MEAVAT_COLOR_BEARD;
		case MEAvatarParts.MEAVAT_EYES:
				return a_colored_part == MEAvatarColorParts.MEAVAT_COLOR_EYES;
		case MEAvatarParts.MEAVAT_HEAD:
				return a_colored_part == MEAvatarColorParts.MEAVAT_COLOR_SKIN;
		}
		return false;
	}
	
	/// <summary>
	/// Stores the index and repaints the parts that use that palette; an out-of-range index leaves
	/// both the stored index and the avatar unchanged.
	/// </summary>
	public void applyColor(MEAvatarColorParts a_colored_part,int a_index){
		
			
		if((m_colors_choice[a_colored_part].Count) > a_index 
			&& a_index >= 0
		){						
			m_colors_choosen[a_colored_part] = a_index;
			switch(a_colored_part){
					
			case MEAvatarColorParts.MEAVAT_COLOR_SKIN:
				
				ColorsSaveForEditor l_cse = m_colors_choice
					[MEAvatarColorParts.MEAVAT_COLOR_SKIN][m_colors_choosen[a_colored_part]];
				// Skin entry paints HEAD, HEADACCESSORY, NOSE, MOUTH, BODY and LEGS with its three
				// colours.
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_HEAD,l_cse.m_color_0,l_cse.m_color_1,l_cse.m_color_2);
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_HEADACCESSORY,l_cse.m_color_0,l_cse.m_color_1,l_cse.m_color_2);
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_NOSE,l_cse.m_color_0,l_cse.m_color_1,l_cse.m_color_2);
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_MOUTH,l_cse.m_color_0,l_cse.m_color_1,l_cse.m_color_2);
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_BODY,l_cse.m_color_0,l_cse.m_color_1,l_cse.m_color_2);
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_LEGS,l_cse.m_color_0,l_cse.m_color_1,l_cse.m_color_2);
				
				ColorsSaveForEditor l_cse_0 = m_colors_choice
					[MEAvatarColorParts.MEAVAT_COLOR_HAIR][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_HAIR]];
				ColorsSaveForEditor l_cse_1 = m_colors_choice
					[MEAvatarColorParts.MEAVAT_COLOR_EYES][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_EYES]];
				// EYES mixes palettes: the eye entry's first colour, the skin entry's third and
				// the hair entry's first, so a skin, hair or eye change each repaints EYES.
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_EYES,l_cse_1.m_color_0,l_cse.m_color_2,l_cse_0.m_color_0);
				break;
					
			case MEAvatarColorParts.MEAVAT_COLOR_HAIR:
				ColorsSaveForEditor l_cse_2 = m_colors_choice
					[MEAvatarColorParts.MEAVAT_COLOR_HAIR][m_colors_choosen[a_colored_part]];
				// The hair palette also colours HAT.
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_HAT,l_cse_2.m_color_0,l_cse_2.m_color_1,l_cse_2.m_color_2);
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_HAIR,l_cse_2.m_color_0,l_cse_2.m_color_1,l_cse_2.m_color_2);
					
				ColorsSaveForEditor l_cse_3 = m_colors_choice
					[MEAvatarColorParts.MEAVAT_COLOR_EYES][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_EYES]];
				ColorsSaveForEditor l_cse_4 = m_colors_choice
					[MEAvatarColorParts.MEAVAT_COLOR_SKIN][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_SKIN]];
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_EYES,l_cse_3.m_color_0,l_cse_4.m_color_2,l_cse_2.m_color_0);
				break;
			case MEAvatarColorParts.MEAVAT_COLOR_BEARD:
				ColorsSaveForEditor l_cse_5 = m_colors_choice
					[MEAvatarColorParts.MEAVAT_COLOR_BEARD][m_colors_choosen[a_colored_part]];
				// The beard palette colours only BEARD and is not used on EYES.
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_BEARD,l_cse_5.m_color_0,l_cse_5.m_color_1,l_cse_5.m_color_2);
				break;
			case MEAvatarColorParts.MEAVAT_COLOR_EYES:
				ColorsSaveForEditor l_cse_6 = m_colors_choice
					[MEAvatarColorParts.MEAVAT_COLOR_HAIR][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_HAIR]];
				ColorsSaveForEditor l_cse_7 = m_colors_choice
					[MEAvatarColorParts.MEAVAT_COLOR_SKIN][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_SKIN]];
				ColorsSaveForEditor l_cse_8 = m_colors_choice
					[MEAvatarColorParts.MEAVAT_COLOR_EYES][m_colors_choosen[a_colored_part]];
				
				m_Avatar.setColorOfPart(MEAvatarParts.MEAVAT_EYES,l_cse_8.m_color_0,l_cse_7.m_color_2,l_cse_6.m_color_0);
				break;
			}
		}
	}
	
	/// <summary>
	/// Dresses the avatar for display from m_parts_name_asset; with no name dictionary yet it
	/// returns and Update retries next frame.
	/// </summary>
	private void endOfAvatarLoadDetected() {
		if(m_parts_name_asset == null){
			return;
		}
		
		if(!loadSpecific){
			// When neither server nor profile gave parts, names come from the bundle: fixed
			// defaults if it has no ctrbdl asset, otherwise ctrbdl's first listed asset for each
			// part of the current sex.
			TextAsset bdl_ctr = m_bundle.Load("ctrbdl", typeof(TextAsset)) as TextAsset;
			if(bdl_ctr == null){
				
				m_parts_name_asset[MEAvatarParts.MEAVAT_BODY] = "body_test_asset0";
				m_parts_name_asset[MEAvatarParts.MEAVAT_EYES] = "eye0";
				m_parts_name_asset[MEAvatarParts.MEAVAT_HAIR] = "hair0";
				m_parts_name_asset[MEAvatarParts.MEAVAT_HAT] = "hat0";
				m_parts_name_asset[MEAvatarParts.MEAVAT_HEAD] = "head0";
				m_parts_name_asset[MEAvatarParts.MEAVAT_LEGS] = "legs_test0";
				m_parts_name_asset[MEAvatarParts.MEAVAT_MOUTH] = "mouth0";
				m_parts_name_asset[MEAvatarParts.MEAVAT_NOSE] = "Nose0";
				m_parts_name_asset[MEAvatarParts.MEAVAT_NECKLACE] = "Plane01";
			}else{
				// Each line reads "sex;part;name[;more names]"; lines with fewer than three fields
				// or another sex are skipped, and a later line for the same part overwrites an
				// earlier one.
				string[] l_conteintbdlctr = bdl_ctr.text.Split('\n');
				foreach(string l_imporote_string in l_conteintbdlctr){
					string[] l_asset_desc = l_imporote_string.Split(';');
					if(l_asset_desc.Length < 3){
						continue;
					}
					MEAvatarSex l_sexe_index = (MEAvatarSex)(int.Parse(l_asset_desc[0]));
					
					if(l_sexe_index != m_current_sex){
						continue;
					}
					
					MEAvatarParts l_asset_type = (MEAvatarParts)(int.Parse(l_asset_desc[1]));
					
					m_parts_name_asset[l_asset_type] = l_asset_desc[2];
				}
				// Colours in MEAvatarColorParts enum order, the order _getPrefs reads them in.
				String l_avatar_save = "" + (int)m_current_sex;
				l_avatar_save += "," + m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_SKIN];
				l_avatar_save += "," + m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_EYES];
				l_avatar_save += "," + m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_HAIR];
				l_avatar_save += "," + m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_BEARD];
				
				// Then one ";part,name" per entry; a sex of 1 with skin 0, eyes 2, hair 1 and
				// beard 3 begins "1,0,2,1,3".
				foreach(KeyValuePair<MEAvatarParts, string> l_part_name in m_parts_name_asset){
					l_avatar_save += ";";
					l_avatar_save += (int)l_part_name.Key;
					l_avatar_save += ",";
					l_avatar_save += l_part_name.Value;
				}
				MEProfile.Avatar = l_avatar_save;
				MEProfile.Save();
			}	
		}
		
		// Current palette entries are looked up once and reused for every part below.
		ColorsSaveForEditor cse_hair = m_colors_choice
			[MEAvatarColorParts.MEAVAT_COLOR_HAIR][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_HAIR]];
		ColorsSaveForEditor cse_skin = m_colors_choice
			[MEAvatarColorParts.MEAVAT_COLOR_SKIN][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_SKIN]];
		ColorsSaveForEditor cse_beard = m_colors_choice
			[MEAvatarColorParts.MEAVAT_COLOR_BEARD][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_BEARD]];
		ColorsSaveForEditor cse_eyes = m_colors_choice
			[MEAvatarColorParts.MEAVAT_COLOR_EYES][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_EYES]];
		
		m_Avatar.m_current_sexe = m_current_sex;
		
		// An empty name passes a null texture, so the part shows no asset; colours follow the same
		// split as applyColor, with every part other than HAT, HAIR, EYES and BEARD taking skin.
		foreach(KeyValuePair<MEAvatarParts, string> l_part_name in m_parts_name_asset){
			Texture l_asset = null;
			if(l_part_name.Value != string.Empty){
				l_asset = m_bundle.Load(l_part_name.Value, typeof(Texture)) as Texture;
			}
			m_Avatar.initOneSet(l_part_name.Key,l_asset);
			switch(l_part_name.Key){
			case MEAvatarParts.MEAVAT_HAT:
			case MEAvatarParts.MEAVAT_HAIR:
				m_Avatar.setColorOfPart(l_part_name.Key,
						cse_hair.m_color_0,cse_hair.m_color_1,cse_hair.m_color_2);
				break;
			case MEAvatarParts.MEAVAT_EYES:
				m_Avatar.setColorOfPart(l_part_name.Key,
						cse_eyes.m_color_0,cse_skin.m_color_2,cse_hair.m_color_0);
				break;
			case MEAvatarParts.MEAVAT_BEARD:
				m_Avatar.setColorOfPart(l_part_name.Key,
						cse_beard.m_color_0,cse_beard.m_color_1,cse_beard.m_color_2);
				break;
			default:
				m_Avatar.setColorOfPart(l_part_name.Key,
						cse_skin.m_color_0,cse_skin.m_color_1,cse_skin.m_color_2);
				break;
			}
		}
		
		// Parts with no name entry at all are logged and cleared.
		foreach(MEAvatarParts l_avatar_part in Enum.GetValues(typeof(MEAvatarParts))){		
			if(!m_parts_name_asset.ContainsKey(l_avatar_part)){
				Debug.Log("Missing " + l_avatar_part.ToString());
				m_Avatar.initOneSet(l_avatar_part,null);
			}
		}
		
		m_AvatarCreationState = MEAvatarCState.MEAVATC_LOADED;
		
		m_Avatar.displayAvatar();
					
		// Display placement and scale; endOfEditorLoadDetected uses its own values.
		m_Avatar.transform.position = new Vector3(0.0f,-1.0f,0.0f);
		m_Avatar.transform.localScale = new Vector3(1.3f,1.3f,1.0f);
	
		
		// Only a user-started load closes the loading popup and returns to the previous page.
		if(!loadOnConnection){
			MEMenu.RemovePopup(METext.GetText("_Loading"),true);
			MEMenu.GoBackPage();
		}
		loadOnConnection = false;
	}
	
	/// <summary>
	/// Builds the editor catalogue for MAN and WOMAN from ctrbdl, then dresses the avatar in the
	/// current sex using the saved names to pick starting positions. Without ctrbdl it sets the
	/// ERROR state and stops, so Update stops calling it.
	/// </summary>
	private void endOfEditorLoadDetected() {
		
		m_all_assets_to_build = new Dictionary<
			MEAvatarSex,Dictionary<MEAvatarParts,
			Dictionary<int,AvatarMCRessources>>>();
		
		m_all_assets_to_build.Add(MEAvatarSex.MEAVAT_MAN,
			new Dictionary<MEAvatarParts,Dictionary<int,AvatarMCRessources>>());
		m_all_assets_to_build.Add(MEAvatarSex.MEAVAT_WOMAN,
			new Dictionary<MEAvatarParts,Dictionary<int,AvatarMCRessources>>());
		
		TextAsset bdl_ctr = m_bundle.Load("ctrbdl", typeof(TextAsset)) as TextAsset;
			
		if(bdl_ctr == null){
			m_AvatarCreationState = MEAvatarCState.MEAVATC_ERROR;
			MEConsole.Log("Avatar Bundle Load Error",true);
			return;
		}
		
		// Lines read "sex;part;asset;asset;...", where only the text before the first comma of an
		// asset field is used as the texture name.
		string[] l_conteintbdlctr = bdl_ctr.text.Split('\n');
		
		m_Avatar.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			
		ColorsSaveForEditor cse_hair = m_colors_choice
			[MEAvatarColorParts.MEAVAT_COLOR_HAIR][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_HAIR]];
		ColorsSaveForEditor cse_skin = m_colors_choice
			[MEAvatarColorParts.MEAVAT_COLOR_SKIN][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_SKIN]];
		ColorsSaveForEditor cse_beard = m_colors_choice
			[MEAvatarColorParts.MEAVAT_COLOR_BEARD][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_BEARD]];
		ColorsSaveForEditor cse_eyes = m_colors_choice
			[MEAvatarColorParts.MEAVAT_COLOR_EYES][m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_EYES]];
		
		foreach(string l_imporote_string in l_conteintbdlctr){
			
			string[] l_asset_desc = l_imporote_string.Split(';');
			if(l_asset_desc.Length < 3){
				continue;
			}
			MEAvatarSex l_sexe_index = (MEAvatarSex)(int.Parse(l_asset_desc[0]));
			MEAvatarParts l_asset_type = (MEAvatarParts)(int.Parse(l_asset_desc[1]));
			
			// l_asset_index numbers the assets on this line from 0; l_base is the starting
			// position and stays 0 unless a rule below changes it.
			int l_asset_index = 0;
			int l_base = 0;
			for(int i=2;i<l_asset_desc.Length;++i){
				// The inner dictionary for this sex and part is created on first use.
				if(!m_all_assets_to_build[l_sexe_index].ContainsKey(l_asset_type)){
					m_all_assets_to_build[l_sexe_index].Add(l_asset_type,new Dictionary<int, AvatarMCRessources>());
				}else{
					if(m_all_assets_to_build[l_sexe_index][l_asset_type] == null){
						m_all_assets_to_build[l_sexe_index][l_asset_type] = new Dictionary<int, AvatarMCRessources>();
					}
				}
					
				string[] l_all_asset_desc = (l_asset_desc[i]).Split(',');

				AvatarMCRessources l_as = new AvatarMCRessources();
				l_as.m_texture = null;
				
				if(l_all_asset_desc.Length > 0){
					// A name the bundle lacks still gets an entry, with a null texture.
					l_as.m_texture = m_bundle.Load(l_all_asset_desc[0],typeof(Texture)) as Texture;
					

					m_all_assets_to_build[l_sexe_index][l_asset_type].Add(l_asset_index,l_as);
				}

				if(m_current_sex == l_sexe_index){

					if(m_parts_name_asset.ContainsKey(l_asset_type) && 
						m_parts_name_asset[l_asset_type] != string.Empty){
						// For a HAIR line listing hair0, hair1 and hair2 and a saved name "hair2",
						// l_base becomes 2.
						if( m_parts_name_asset[l_asset_type].CompareTo(l_all_asset_desc[0]) == 0 ){
							l_base = l_asset_index;
						}
					}else{
						// With no saved name, a part that may be left out (ROBE and the nullable ones)
						// starts at Length-2, the asset count: its empty slot. Required parts start at 0.
						if((l_asset_type == MEAvatarParts.MEAVAT_ROBE || m_part_can_be_null.Contains(l_asset_type))
							&& (!m_parts_name_asset.ContainsKey(l_asset_type) || m_parts_name_asset[l_asset_type] == string.Empty)){
							// With three asset fields the line has Length 5, so l_base is 3, one
							// past the last asset, which the check further down treats as empty.
							l_base = l_asset_desc.Length-2;				
						}
					}
				}
				++l_asset_index;	
			}
			 
			// Positions are stored for the current sex; for the other sex a part only gets
			// position 0 if it has none yet.
			if(m_current_sex == l_sexe_index){
				if(!m_asset_pos.ContainsKey(l_asset_type)){
					m_asset_pos.Add(l_asset_type, l_base);	
				}else{
					m_asset_pos[l_asset_type] = l_base;
				}
				
				
				// A position past the last asset clears the part, otherwise its texture is set and
				// coloured with the same palette split as the display load.
				if(l_base < m_all_assets_to_build[m_current_sex][l_asset_type].Count){
					AvatarMCRessources l_as_set = m_all_assets_to_build[m_current_sex][l_asset_type][m_asset_pos[l_asset_type]];
					
					
					m_Avatar.initOneSet(l_asset_type,l_as_set.m_texture);
					switch(l_asset_type){
					
					case MEAvatarParts.MEAVAT_HAT:
						m_Avatar.setColorOfPart(l_asset_type,
							cse_hair.m_color_0,cse_hair.m_color_1,cse_hair.m_color_2);
						break;
					
					case MEAvatarParts.MEAVAT_HAIR:
						m_Avatar.setColorOfPart(l_asset_type,
							cse_hair.m_color_0,cse_hair.m_color_1,cse_hair.m_color_2);
						break;
					
					case MEAvatarParts.MEAVAT_EYES:
						m_Avatar.setColorOfPart(l_asset_type,
							cse_eyes.m_color_0,cse_skin.m_color_2,cse_hair.m_color_0);
						break;
						
					case MEAvatarParts.MEAVAT_BEARD:
						m_Avatar.setColorOfPart(l_asset_type,
							cse_beard.m_color_0,cse_beard.m_color_1,cse_beard.m_color_2);
						break;
						
					default:
						m_Avatar.setColorOfPart(l_asset_type,
							cse_skin.m_color_0,cse_skin.m_color_1,cse_skin.m_color_2);
						break;	
					}
				}else{
					m_Avatar.initOneSet(l_asset_type,null);
				}
			}else if(!m_asset_pos.ContainsKey(l_asset_type)){
				m_asset_pos.Add(l_asset_type, l_base);	
			}
			
		}

		// Parts with no ctrbdl line for the current sex are cleared.
		foreach(MEAvatarParts l_avatar_part in Enum.GetValues(typeof(MEAvatarParts))){		
			if(!m_all_assets_to_build[m_current_sex].ContainsKey(l_avatar_part)){
				m_Avatar.initOneSet(l_avatar_part,null);
			}
		}
		
		// Repaints every coloured part through applyColor with the stored indices, reaching parts
		// such as HEADACCESSORY and MOUTH that were given plain skin colours above.
		_initAssets();
		
		m_AvatarCreationState = MEAvatarCState.MEAVATC_EDITLOADED;
		m_Avatar.displayAvatar();
		
		// Editor placement and scale, differing from the display view.
		m_Avatar.transform.position = new Vector3(-2.0f,-0.75f,0.0f);
		m_Avatar.transform.localScale = new Vector3(2.0f,2.0f,2.0f);
		
		MEMenu.RemovePopup(METext.GetText("_Loading"),true);
	}
	
	/// <summary>
	/// Reads the profile string "sex,colour,...;part,name;..." with colours in MEAvatarColorParts
	/// order. It replaces the name dictionary and erases the avatar first, and returns true only if
	/// at least one part name was read, so a short or empty string leaves an empty dictionary and
	/// returns false.
	/// </summary>
	private bool _getPrefs(){
			
		m_parts_name_asset = new Dictionary<MEAvatarParts, string>();
		m_current_sex = MEAvatarSex.MEAVAT_MAN;
		
		if(m_Avatar != null){
			m_Avatar.eraseAllComponents();
		}
		
		String l_avatar_string = MEProfile.GetValue(MEProfile.PROFILE_DATA_t.AVATAR);
		
		if(l_avatar_string.Length > 0){
			string[] l_gender_parse = l_avatar_string.Split(';');
			
			int l_index_disp = 0;
			foreach(string l_gender in l_gender_parse){
				if(l_index_disp == 0){
					
					string[] l_all_color_and_gender = l_gender.Split(',');
					// A header with fewer than five comma fields stops parsing; no parts are read.
					if(l_all_color_and_gender.Length < 5){
						break;
					}
					
					m_current_sex = (MEAvatarSex)(int.Parse(l_all_color_and_gender[0]));
					// A stored sex of 0 is read as MAN.
					if((int)m_current_sex == 0){
						m_current_sex = MEAvatarSex.MEAVAT_MAN;
					}
					int l_index = 1;
					foreach(MEAvatarColorParts a in Enum.GetValues(typeof(MEAvatarColorParts))){
				
						// One field per enum value from field 1 on, each clamped to its palette's
						// top index.
						m_colors_choosen[a] = Mathf.Min(int.Parse(l_all_color_and_gender[l_index]),m_colors_choice[a].Count-1);
					
						++l_index;
					}
					
				}else{
					string[] l_avatar = l_gender.Split(',');
					// Entries that are not exactly "part,name" are logged and skipped, including
					// any name that contains a comma.
					if(l_avatar.Length != 2){
						Debug.LogWarning("Error reloading avatar parts");
						continue;
					}
					
					MEAvatarParts l_avatar_part = (MEAvatarParts)(int.Parse(l_avatar[0]));
					
					m_parts_name_asset[l_avatar_part] = l_avatar[1];
				}
				++l_index_disp;
			}
			if(m_parts_name_asset.Count > 0){
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Reapplies all four stored colour indices, skin first; each applyColor call repaints EYES
	/// with the current mix.
	/// </summary>
	void _initAssets(){
		if(m_Avatar == null){
			return;
		}
		
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_SKIN,
			m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_SKIN]);
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_HAIR,
			m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_HAIR]);
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_BEARD,
			m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_BEARD]);
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_EYES,
			m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_EYES]);
		

	}
	
	/// <summary>
	/// Only acts while the bundle is loaded. Unless cancel is true it saves the edited avatar to
	/// the profile and the server; either way it then erases the avatar, unloads the bundle and
	/// waits to redisplay through endOfAvatarLoadDetected.
	/// </summary>
	public void buildAvatar(bool cancel = false) {
		
		if(m_bundle != null){
			
			MEMenu.AddPopup(
				METext.GetText("_Loading"),
				METext.GetText("_BuildingAvatar"),
				MEPopupType.Load,
				null,
				Resources.Load("Textures/logo128",typeof(Texture)) as Texture
			);
			
			if(!cancel){
				m_parts_name_asset = new Dictionary<MEAvatarParts, string>();
				
				// Parts at their empty position, or without catalogue entries, get no name; the
				// saved name is the bundle texture's own name.
				foreach(MEAvatarParts l_avatar_part in Enum.GetValues(typeof(MEAvatarParts))){
					if(!m_all_assets_to_build[m_current_sex].ContainsKey(l_avatar_part)
						|| !m_all_assets_to_build[m_current_sex][l_avatar_part].ContainsKey(m_asset_pos[l_avatar_part])
					){
						continue;
					}
					
					m_parts_name_asset[l_avatar_part] = m_all_assets_to_build[m_current_sex][l_avatar_part][m_asset_pos[l_avatar_part]].m_texture.name;
				}


				//get the picture of the avatar's face
				if(Camera.mainCamera.pixelHeight >= 256f && Camera.mainCamera.pixelWidth >= 256f){
					Transform[] transforms = MEAvatar.m_avatar_3d_asset.GetComponentsInChildren<Transform>();
					Bounds head_bounds = new Bounds();
					Transform headTransform = null;
					bool found = false;
					foreach (Transform child in transforms) {
						if (child.name == "tete") {
							found = true;
							head_bounds = child.GetComponent<MeshFilter>().mesh.bounds;
							headTransform = child;
							break;
						}
					}
					if (found) {
						Rect Boundingbox = BoundsToScreenRect(head_bounds);


						// The capture is three times the head box plus 10 pixels: a 40 by 50 box
						// gives a 130 by 160 image, centred on the head raised by 0.5 world units.
						int image_width = (int)Boundingbox.width * 3 + 10;

						int image_height = (int)Boundingbox.height * 3 + 10;
						
						Texture2D screenshot = new Texture2D(image_width, image_height, TextureFormat.RGB24, true);
						Vector3 world_head_position = headTransform.position;
						world_head_position.y = world_head_position.y + 0.5f;
						
						Vector3 target_cible = Camera.main.WorldToScreenPoint(world_head_position);
						
						screenshot.ReadPixels(new Rect(target_cible.x - image_width/2, target_cible.y - image_height/2,image_width,image_height), 0, 0);
						screenshot.Apply();
						
						// The texture is destroyed once encoded; only the PNG bytes are posted as
						// "avatar_png".
						byte[] bytes = screenshot.EncodeToPNG();
						Destroy(screenshot);
						
						Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
						form.Add("avatar_png", bytes);	
						
						MEServerDialog.Instance.computeCommand(
							"update_avatar_picture",null,null,null,form
						);
						
					}
				}


				// Written in the format _getPrefs reads back, colours in enum order.
				string l_avatar_save = "" + (int)m_current_sex;
				foreach(MEAvatarColorParts a in Enum.GetValues(typeof(MEAvatarColorParts))){
					l_avatar_save += "," + m_colors_choosen[a];
				}
				 
				foreach(KeyValuePair<MEAvatarParts, string> l_save_avatar in m_parts_name_asset){
					l_avatar_save += ";" + (int)l_save_avatar.Key + "," + l_save_avatar.Value;
				}
				MEProfile.Avatar = l_avatar_save;
				MEProfile.Save();
				// Sent with no callbacks, so requestBack only refreshes the money display.
				SendAvatarInfosRequest();
			}
			
			if(m_Avatar != null){
				m_Avatar.eraseAllComponents();
			}
			
			MEBundleManager.UnloadBundle(m_bundleName, true);
			m_bundle = null;
		
			
			// Update calls endOfAvatarLoadDetected once MEBundleManager returns the bundle again.
			m_AvatarCreationState = MEAvatarCState.MEAVATC_WAITINGAVATLOAD;
		}
	}

	/// <summary>
	/// Sends gender, the four colour indices and the part names as "stats_avatar". HAT,
	/// HEADACCESSORY, BEARD, NECKLACE and ROBE are sent empty when absent; the other parts are read
	/// directly and must be present in m_parts_name_asset. Replaces any stored callback list and
	/// returns true.
	/// </summary>
	public bool SendAvatarInfosRequest(List<Action<MEHttpConnection>> a_actions_callback = null){
		m_actions_callback = a_actions_callback;
		Dictionary<string, string> payload = new Dictionary<string, string>();

		payload.Add("avatar_gender",""+(int)m_current_sex);
		payload.Add("avatar_color_beard",""+m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_BEARD]);
		payload.Add("avatar_color_eyes",""+m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_EYES]);
		payload.Add("avatar_color_hair",""+m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_HAIR]);
		payload.Add("avatar_color_skin",""+m_colors_choosen[MEAvatarColorParts.MEAVAT_COLOR_SKIN]);
		if(m_parts_name_asset.ContainsKey(MEAvatarParts.MEAVAT_HAT))
			payload.Add("avatar_hat_id", m_parts_name_asset[MEAvatarParts.MEAVAT_HAT]);
		else
			payload.Add("avatar_hat_id", string.Empty);
		payload.Add("avatar_hair_id", m_parts_name_asset[MEAvatarParts.MEAVAT_HAIR]);
		if (m_parts_name_asset.ContainsKey(MEAvatarParts.MEAVAT_HEADACCESSORY))
			payload.Add("avatar_head_accessory_id", m_parts_name_asset[MEAvatarParts.MEAVAT_HEADACCESSORY]);
		else
			payload.Add("avatar_head_accessory_id", string.Empty);
		payload.Add("avatar_eyes_id", m_parts_name_asset[MEAvatarParts.MEAVAT_EYES]);
		payload.Add("avatar_nose_id", m_parts_name_asset[MEAvatarParts.MEAVAT_NOSE]);
		
		if(m_parts_name_asset.ContainsKey(MEAvatarParts.MEAVAT_BEARD))
			payload.Add("avatar_beard_id", m_parts_name_asset[MEAvatarParts.MEAVAT_BEARD]);
		else
			payload.Add("avatar_beard_id", string.Empty);

		if(m_parts_name_asset.ContainsKey(MEAvatarParts.MEAVAT_NECKLACE))
			payload.Add("avatar_necklace_id", m_parts_name_asset[MEAvatarParts.MEAVAT_NECKLACE]);
		else
			payload.Add("avatar_necklace_id", string.Empty);

		payload.Add("avatar_mouth_id", m_parts_name_asset[MEAvatarParts.MEAVAT_MOUTH]);

		payload.Add("avatar_head_id", m_parts_name_asset[MEAvatarParts.MEAVAT_HEAD]);
		payload.Add("avatar_body_id", m_parts_name_asset[MEAvatarParts.MEAVAT_BODY]);
		payload.Add("avatar_legs_id", m_parts_name_asset[MEAvatarParts.MEAVAT_LEGS]);
		if(m_parts_name_asset.ContainsKey(MEAvatarParts.MEAVAT_ROBE))
			payload.Add("avatar_robe_id", m_parts_name_asset[MEAvatarParts.MEAVAT_ROBE]);
		else
			payload.Add("avatar_robe_id", string.Empty);
			
		MEServerDialog.Instance.computeCommand(
			"stats_avatar",
			new Action<MEHttpConnection>(requestBack),
			payload
		);
			
		return true;
	}

	/// <summary>
	/// Runs whichever callback list was stored last, then refreshes the money display in every
	/// case.
	/// </summary>
	public void requestBack(MEHttpConnection a_conn){
		if(m_actions_callback != null){
			foreach(Action<MEHttpConnection> l_callback in m_actions_callback){
				l_callback(a_conn);
			}
		}

		MEMoney.Instance.updateMoney();
	}
	
	/// <summary>
	/// Projects the top-left and bottom-right corners at z 0 and flips y so the rect's origin is at
	/// the top of the screen.
	/// </summary>
	public Rect BoundsToScreenRect(Bounds bounds) {
		
		// Get mesh origin and farthest extent (this works best with simple convex meshes)
		Vector3 Origin = Camera.main.WorldToScreenPoint(new Vector3(bounds.min.x, bounds.max.y, 0));
		Vector3 Extent = Camera.main.WorldToScreenPoint(new Vector3(bounds.max.x, bounds.min.y, 0));
		
		// Create rect in screen space and return - does not account for camera perspective
		return new Rect(Origin.x, Screen.height - Origin.y, Extent.x - Origin.x, Origin.y - Extent.y);
	}
	
	public void changeSelectedPart(MEAvatarParts a_parts){
		m_current_parts_changed = a_parts;
	}
	
	public bool isCurrentPart(MEAvatarParts a_parts){
		return a_parts == m_current_parts_changed;
	}
	
	public bool isCurrentSex(MEAvatarSex a_sex){
		return a_sex == m_current_sex;
	}

	/// <summary>
	/// Steps the part chosen with changeSelectedPart by the given amount.
	/// </summary>
	public void changePart(int a_increment){
		_changePart(m_current_parts_changed,a_increment);	
	}
	
	/// <summary>
	/// Draws each part's position from (int)(Random.value*1000) modulo the slot count, which for
	/// nullable parts includes the empty slot: 0.537 gives 537, and with five hats plus the empty
	/// slot 537 % 6 = 3.
	/// </summary>
	public void randomAvatar(){
		
		foreach(MEAvatarParts l_avatar_part 
			in Enum.GetValues(typeof(MEAvatarParts))
		){			
			if(	!m_all_assets_to_build[m_current_sex]
				.ContainsKey(l_avatar_part)||
				!m_asset_pos
				.ContainsKey(l_avatar_part)
			){
				continue;		
			}
			int l_base_add = 0;
			if(m_part_can_be_null.Contains(l_avatar_part)){
				l_base_add = 1;
			}
			
			m_asset_pos[l_avatar_part] = (int)(UnityEngine.Random.value*1000.0f)
				%(m_all_assets_to_build[m_current_sex][l_avatar_part].Count+l_base_add) ;
			// A draw equal to the asset count is the empty slot and clears the part.
			if(m_asset_pos[l_avatar_part] < m_all_assets_to_build[m_current_sex][l_avatar_part].Count){
				m_Avatar.initOneSet(l_avatar_part,
					m_all_assets_to_build[m_current_sex][l_avatar_part][m_asset_pos[l_avatar_part]].m_texture);
			}else{
				m_Avatar.initOneSet(l_avatar_part,null);
			}
		}

		// Colours are drawn the same way over each palette's size and applied, which also stores
		// them.
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_SKIN,
			(int)(UnityEngine.Random.value*1000.0f)%m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_SKIN].Count);
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_HAIR,
			(int)(UnityEngine.Random.value*1000.0f)%m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_HAIR].Count);
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_EYES,
			(int)(UnityEngine.Random.value*1000.0f)%m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_EYES].Count);
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_BEARD,
			(int)(UnityEngine.Random.value*1000.0f)%m_colors_choice[MEAvatarColorParts.MEAVAT_COLOR_BEARD].Count);
	}
	
	/// <summary>
	/// Moves every catalogued part back to its first asset and every colour to palette entry 0.
	/// </summary>
	public void resetAvatar(){
		foreach(MEAvatarParts l_avatar_part 
			in Enum.GetValues(typeof(MEAvatarParts))
		){			
			if(!m_all_assets_to_build[m_current_sex].ContainsKey(l_avatar_part)||
				!m_asset_pos.ContainsKey(l_avatar_part)){
				continue;		
			}
			
			m_asset_pos[l_avatar_part] = 0;
			// Guards against a part whose asset list is empty, which is then cleared.
			if(m_asset_pos[l_avatar_part] < m_all_assets_to_build[m_current_sex][l_avatar_part].Count){
				AvatarMCRessources l_asset_apply = m_all_assets_to_build[m_current_sex][l_avatar_part][m_asset_pos[l_avatar_part]];
				m_Avatar.initOneSet(l_avatar_part,l_asset_apply.m_texture);
			}else{
				m_Avatar.initOneSet(l_avatar_part,null);
			}
		}
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_SKIN,0);
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_HAIR,0);
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_EYES,0);
		applyColor(MEAvatarColorParts.MEAVAT_COLOR_BEARD,0);	
	}
	
	/// <summary>
	/// Only in the EDITLOADED state. Moves a part's position by a_increment and wraps it over the
	/// asset count, plus one empty slot for nullable parts.
	/// </summary>
	private void _changePart(MEAvatarParts a_parts,int a_increment){
		if(
			m_Avatar != null &&
			m_AvatarCreationState == MEAvatarCState.MEAVATC_EDITLOADED &&
			m_all_assets_to_build != null &&
			m_asset_pos.ContainsKey(a_parts) &&
			m_all_assets_to_build[m_current_sex].ContainsKey(a_parts)
		){
			
			int l_base_add = 0;
			if(m_part_can_be_null.Contains(a_parts)){
				l_base_add = 1;
			}
			
			m_asset_pos[a_parts] += a_increment;		
			// C# % keeps the sign, so with three beards plus the empty slot (four slots), 3 + 1
			// gives 0 and 0 - 1 gives -1, which the next check turns into 3.
			m_asset_pos[a_parts] = m_asset_pos[a_parts]%(m_all_assets_to_build[m_current_sex][a_parts].Count+l_base_add);
			if(m_asset_pos[a_parts] < 0){
				m_asset_pos[a_parts] = m_all_assets_to_build[m_current_sex][a_parts].Count+l_base_add - 1;
			}
			
			// Position 3 of four slots equals the asset count, so the beard is cleared.
			if(m_asset_pos[a_parts] < m_all_assets_to_build[m_current_sex][a_parts].Count){
				m_Avatar.initOneSet(a_parts,
					m_all_assets_to_build[m_current_sex][a_parts][m_asset_pos[a_parts]].m_texture);
			}else{
				m_Avatar.initOneSet(a_parts,null);
			}
		}
	}
	
	/// <summary>
	/// Switches the editor to another sex while keeping each part's position when the new sex has
	/// an asset there.
	/// </summary>
	public void changeSex(MEAvatarSex a_sexe){

		if(m_Avatar != null && m_AvatarCreationState == MEAvatarCState.MEAVATC_EDITLOADED 
			&& m_all_assets_to_build != null){
			m_current_sex = a_sexe;
			
			foreach(MEAvatarParts l_avatar_part 
				in Enum.GetValues(typeof(MEAvatarParts))
			){
				if(	m_asset_pos.ContainsKey(l_avatar_part)
				    && m_all_assets_to_build[m_current_sex].ContainsKey(l_avatar_part) 
					&& m_asset_pos[l_avatar_part] < m_all_assets_to_build[m_current_sex][l_avatar_part].Count)
				{
					AvatarMCRessources l_as = m_all_assets_to_build[m_current_sex][l_avatar_part][m_asset_pos[l_avatar_part]];
					
					m_Avatar.initOneSet(l_avatar_part,l_as.m_texture);
				}else if(!m_part_can_be_null.Contains(l_avatar_part)  && m_all_assets_to_build[m_current_sex].ContainsKey(l_avatar_part)){
					AvatarMCRessources l_as = m_all_assets_to_build[m_current_sex][l_avatar_part][0];
					m_Avatar.initOneSet(l_avatar_part,l_as.m_texture);
					m_asset_pos[l_avatar_part] = 0;
				}else{
					m_Avatar.initOneSet(l_avatar_part,null);
				}
			}
		}
		
		//avoid messing up the null concept
		if(m_current_parts_changed == MEAvatarParts.MEAVAT_BEARD){
			m_current_parts_changed = MEAvatarParts.MEAVAT_NECKLACE;
		}else if(m_current_parts_changed == MEAvatarParts.MEAVAT_NECKLACE){
			m_current_parts_changed = MEAvatarParts.MEAVAT_BEARD;
		}
	}
	
}
