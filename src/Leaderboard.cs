/*
 * Fetches three leaderboards (by region, by friends and global) from the game server and draws
 * them with Unity's immediate-mode GUI. setLeaderBoard picks the board and starts its load. Each
 * load sends a server command whose callback splits the reply into player records, fills that
 * board's collection and sets its STATE_LEADERBOARD value, which OnGUIShowLeaderBoard reads on
 * each GUI pass to choose between a loading label and the table. The region board loads as a
 * chain: each reply triggers the request for the next region until REGION_RHONE_ALPES, building
 * one flat list of three rows per region. The friend board sends the ids from MEFacebook's
 * friendListWithApp, the global board only a row limit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Load progress of one board. NONE means not requested, refused (a limit below 1, or no valid
/// session for friends) or answered with wrong_params; WAIT_LOAD means a request is out; LOADED
/// means a reply was handled. The drawing code treats NONE like WAIT_LOAD and shows the loading
/// label for both.
/// </summary>
public enum STATE_LEADERBOARD {
	NONE,
	WAIT_LOAD,
	LOADED,
	DONE,
}

/// <summary>
/// Which board setLeaderBoard last chose; OnGUIShowLeaderBoard draws only that one.
/// </summary>
public enum STATE_CURRENT_LEADERBOARD {
	LEADERBOARD_REGION,
	LEADERBOARD_FRIENDS,
	LEADERBOARD_GLOBAL
}

public class Leaderboard : MonoBehaviour 
{
	/// <summary>
	/// Region of the latest region request, then overwritten by the region number at the head of
	/// its reply; changeRegion steps from it and getCurrentRegion returns it as an int.
	/// </summary>
	protected FranceRegion									m_region;

	protected STATE_CURRENT_LEADERBOARD						m_current_state;
	protected STATE_LEADERBOARD								m_state_leaderboard_region;
	protected STATE_LEADERBOARD								m_state_leaderboard_friends;
	protected STATE_LEADERBOARD								m_state_leaderboard_global;
	/// <summary>
	/// Flat list for all regions in load order; the rows of a region with value r start at 3 * r,
	/// as the trim in onLeaderboardRegionAnswer assumes.
	/// </summary>
	protected List<LeaderBoardPlayer> 						m_leaderboard_region;
	/// <summary>
	/// Region names fetched from FranceRegionMap by getCurrentNameOfRegion and kept; stays null
	/// until that map exists.
	/// </summary>
	protected List<string>									m_region_names;
	
	/// <summary>
	/// Shared by all three loaders.
	/// </summary>
	protected int											m_limit									= 20;
	/// <summary>
	/// Friend and global rows keyed 0, 1, 2 and so on by their order in the reply; each non-empty,
	/// accepted reply replaces the whole list, and the keys are the ranks printed on screen.
	/// </summary>
	protected SortedList<int, LeaderBoardPlayer>				m_leaderboard_friends					= new SortedList<int, LeaderBoardPlayer>();
	protected SortedList<int, LeaderBoardPlayer>				m_leaderboard_global					= new SortedList<int, LeaderBoardPlayer>();
	
	public Leaderboard()
	{
	}
	
	/* COMPUTE LEADERBOARD */
	private void loadLeaderBoardByRegion(int a_limit, FranceRegion a_region)
	{
		// Reset first so that a refused call (a_limit below 1) leaves the board in NONE rather
		// than a stale LOADED.
		m_state_leaderboard_region = STATE_LEADERBOARD.NONE;
		
		if (a_limit < 1)
			return ;
		
		m_limit										= a_limit;
		// Stored before the request because the callback reads m_region to decide where the list
		// restarts or is trimmed.
		m_region									= a_region;
				
		Dictionary<string, string>	data									= new Dictionary<string, string>();
		// The region goes to the server as its enum's integer value, so a region whose value is 4
		// is sent as "4".
		data.Add("region", ((int)m_region).ToString());
		data.Add("limit", m_limit.ToString());
		
		// Each link of the chain sets WAIT_LOAD again, so the region table shows the loading label
		// until the last reply sets LOADED.
		m_state_leaderboard_region = STATE_LEADERBOARD.WAIT_LOAD;
		// onLeaderboardRegionAnswer receives the reply through this callback.
		MEServerDialog.Instance.computeCommand("leaderboard_region", onLeaderboardRegionAnswer, data, null, null);
	}
	
	private void onLeaderboardRegionAnswer(MEHttpConnection a_connect)
	{
		// Records are separated by the character with code 2 and fields within a record by the
		// character with code 1.
		byte	separator 								= 2;
		byte	separator2 								= 1;
		
		char	sep_1									= (char)separator;
		char	sep_2									= (char)separator2;
	
		if (a_connect.m_result == null || a_connect.m_result == String.Empty)
		{
			m_state_leaderboard_region = STATE_LEADERBOARD.LOADED;
			return ;
		}
		
		// wrong_params puts the board back to NONE, which the drawing code shows as still loading;
		// the chain stops here too.
		if (a_connect.m_result == "wrong_params") 
		{
			m_state_leaderboard_region	= STATE_LEADERBOARD.NONE;
			return ;
		}
		
		// A load that begins at the first region starts the list afresh, one that begins at a later
		// region drops the rows from that region on; the chain then appends each next region. The
		// drawing code reads it by position, three rows per region.
		if (m_leaderboard_region == null || m_region == FranceRegion.REGION_ALSACE)
			m_leaderboard_region = new List<LeaderBoardPlayer>();
		else if (m_leaderboard_region.Count > 3 * (int)m_region)
			m_leaderboard_region.RemoveRange(3 * (int)m_region, m_leaderboard_region.Count - 3 * (int)m_region);
		
		// The first record holds the region number; every later record is one player.
		string[]	results										= a_connect.m_result.Split(sep_1);
		bool first = true;
		int k = 0;
		foreach (string res in results) 
		{
			if (first) {
				// m_region is replaced by the server's region number, and that value, not the
				// requested one, decides the next link of the chain below.
				m_region = (FranceRegion)(int.Parse(res));
				MEConsole.Log("Region " + m_region, true);
				first = false ;
			} else {
				string[]	playerDatas									= res.Split(sep_2);			
				// Records with fewer than eight fields add no row.
				if (playerDatas.Length < 8) 
				{
					MEConsole.Log("playerDatas not enough " + playerDatas.Length, true) ;
					continue ;
				}
				// An id of 0 marks an empty slot; it keeps its row so that each region has three.
				LeaderBoardPlayer	newPlayer							= new LeaderBoardPlayer();
				
				// Fields 0, 4 and 6 must parse as int and fields 5 and 7 as UInt64; Parse throws
				// on anything else, which ends the callback with the board still in WAIT_LOAD.
				newPlayer.m_id											= int.Parse(playerDatas[0]);
				newPlayer.m_fb_id										= playerDatas[1];
				// The display name is fields 2 and 3 joined by one space.
				newPlayer.m_name										= playerDatas[2] + " " + playerDatas[3];
				newPlayer.m_maxscore									= int.Parse(playerDatas[4]);
				newPlayer.m_maxtime										= UInt64.Parse(playerDatas[5]);
				
				int		cumul_credits									= int.Parse(playerDatas[6]);
				UInt64	cumul_time										= UInt64.Parse(playerDatas[7]);
				
				newPlayer.m_cumulscore									= cumul_credits;
				newPlayer.m_cumultime									= cumul_time;
				
				// Times arrive as whole seconds; these TimeSpan copies are what the table formats.
				newPlayer.m_formmatedcumultime							= TimeSpan.FromSeconds(newPlayer.m_cumultime);
				newPlayer.m_formmatedmaxtime							= TimeSpan.FromSeconds(newPlayer.m_maxtime);
				
				m_leaderboard_region.Add(newPlayer);
				MEConsole.Log("playerDatas " + newPlayer.m_id + " " + newPlayer.m_name + " "+ k, true);
				k++;
			}
		}

		// Each link asks for three rows of the next region by enum value, so a reply for region
		// value 5 requests value 6; REGION_RHONE_ALPES ends the chain and marks the board LOADED.
		if (m_region != FranceRegion.REGION_RHONE_ALPES) {
			Debug.Log( (FranceRegion)((int)m_region+1));
			loadLeaderBoardByRegion(3, (FranceRegion)((int)m_region+1));
		} else
			m_state_leaderboard_region = STATE_LEADERBOARD.LOADED;
	}



	private void loadLeaderBoardByFriends(int a_limit)
	{
		// Reset first; without a valid session the board stays NONE and the table keeps showing
		// the loading label.
		m_state_leaderboard_friends = STATE_LEADERBOARD.NONE;
		
		if (a_limit < 1)
			return ;
		
		m_limit										= a_limit;
		
		if (MEFacebook.Instance.isSessionValid)
		{
			m_state_leaderboard_friends = STATE_LEADERBOARD.WAIT_LOAD;
			// Called directly, not as a callback, so it reads whatever friend list MEFacebook
			// holds at this moment.
			onReturnOfFriendList();
		}
	}
	
	private void onReturnOfFriendList()
	{
		List<MEFacebookFriend>	friendList										= MEFacebook.Instance.friendListWithApp;
		string					allIds											= String.Empty;
		
		// Builds a comma-separated id list, e.g. ids 12, 34 and 56 give "12,34,56"; with no
		// friends an empty string is sent.
		foreach (MEFacebookFriend friend in friendList)
		{
			if (allIds != String.Empty)
				allIds									+= ",";
			
			allIds										+= friend.id;
		}
		
		Dictionary<string, string>	data									= new Dictionary<string, string>();
		data.Add("friends", allIds);
		data.Add("limit", m_limit.ToString());

		MEServerDialog.Instance.computeCommand("leaderboard_friends", onLeaderboardFriendsAnswer, data, null, null);
	}
	
	private void onLeaderboardFriendsAnswer(MEHttpConnection a_connect)
	{
		// Same record and field separators as the region reply.
		byte	separator 								= 2;
		byte	separator2 								= 1;
		
		char	sep_1									= (char)separator;
		char	sep_2									= (char)separator2;
	
		// An empty reply marks the board LOADED and keeps the previous rows.
		if (a_connect.m_result == null || a_connect.m_result == String.Empty)
		{
			m_state_leaderboard_friends = STATE_LEADERBOARD.LOADED;
			return ;
		}
		
		if (a_connect.m_result == "wrong_params") 
		{
			m_state_leaderboard_friends						= STATE_LEADERBOARD.NONE;
			return ;
		}
		
		// The old list is replaced only once the reply has passed both checks above.
		m_leaderboard_friends								= new SortedList<int, LeaderBoardPlayer>();
		
		string[]	results									= a_connect.m_result.Split(sep_1);
		
		int			k										= 0;
		
		foreach (string res in results)
		{
			string[]	playerDatas							= res.Split(sep_2);
			
			if (playerDatas.Length < 8)
				continue ;
			
			LeaderBoardPlayer	newPlayer					= new LeaderBoardPlayer();
			
			newPlayer.m_id									= int.Parse(playerDatas[0]);
			newPlayer.m_fb_id								= playerDatas[1];
			newPlayer.m_name								= playerDatas[2] + " " + playerDatas[3];
			newPlayer.m_maxscore							= int.Parse(playerDatas[4]);
			newPlayer.m_maxtime								= UInt64.Parse(playerDatas[5]);
			
			int		cumul_credits							= int.Parse(playerDatas[6]);
			UInt64	cumul_time								= UInt64.Parse(playerDatas[7]);
			
			newPlayer.m_cumulscore							= cumul_credits;
			newPlayer.m_cumultime							= cumul_time;
			
			newPlayer.m_formmatedcumultime					= TimeSpan.FromSeconds(newPlayer.m_cumultime);
			newPlayer.m_formmatedmaxtime					= TimeSpan.FromSeconds(newPlayer.m_maxtime);
			
			// Keys follow the order of accepted records, so a skipped short record leaves no gap
			// in the keys.
			m_leaderboard_friends.Add(k++, newPlayer);
		}

		m_state_leaderboard_friends							= STATE_LEADERBOARD.LOADED;
	}
	
	private void loadLeaderBoardGlobal(int a_limit)
	{
		// Like the other loaders it resets to NONE and returns for a limit below 1; the limit is
		// the only parameter sent.
		m_state_leaderboard_global = STATE_LEADERBOARD.NONE;
		
		if (a_limit < 1)
			return ;
				
		m_state_leaderboard_global = STATE_LEADERBOARD.WAIT_LOAD;
		m_limit = a_limit;
		
		
		Dictionary<string, string>	data								= new Dictionary<string, string>();
		data.Add("limit", m_limit.ToString());
		
		MEServerDialog.Instance.computeCommand("leaderboard_global", onLeaderboardGlobalAnswer, data, null, null);
	}
	
	/// <summary>
	/// Wraps around at both ends. A value below 0 goes to REGION_RHONE_ALPES, and a value above it
	/// goes to REGION_ALSACE. Only a single overshoot is corrected.
	/// </summary>
	public void changeRegion(int a_pas) 
	{
		m_region = m_region + a_pas;
		if (m_region < 0)
			m_region = FranceRegion.REGION_RHONE_ALPES;
		if (m_region > FranceRegion.REGION_RHONE_ALPES)
			m_region = FranceRegion.REGION_ALSACE;
		
		// Reloads from the new region, which trims the list to the earlier regions' rows and
		// chains on to REGION_RHONE_ALPES; m_current_state is left unchanged.
		loadLeaderBoardByRegion(3, m_region);
	}
	
	public int getCurrentRegion() 
	{
		// The value follows the latest request or reply, so it moves while the region chain is
		// still running.
		return (int)m_region;
		
	}
	
	public string getCurrentNameOfRegion() 
	{
		// Asks FranceRegionMap once its instance exists and caches the list; returns an empty
		// string when there is no list or the region value falls outside it.
		if (m_region_names == null && FranceRegionMap.m_instance != null)
			m_region_names = FranceRegionMap.m_instance.getListOfRegion();
		if (m_region_names == null || (int)m_region >= m_region_names.Count || (int)m_region < 0)
			return string.Empty;
		return m_region_names[(int)m_region];
		
	}
	
	private void onLeaderboardGlobalAnswer(MEHttpConnection a_connect)
	{
		// Same record and field separators as the region reply.
		byte	separator 								= 2;
		byte	separator2 								= 1;
		
		char	sep_1									= (char)separator;
		char	sep_2									= (char)separator2;
	
		// An empty reply marks the board LOADED and keeps the previous rows.
		if (a_connect.m_result == null || a_connect.m_result == String.Empty)
		{
			m_state_leaderboard_global = STATE_LEADERBOARD.LOADED;
			return ;
		}
		
		if (a_connect.m_result == "wrong_params") 
		{
			m_state_leaderboard_global						= STATE_LEADERBOARD.NONE;
			return ;
		}
		
		// Replaced only after the reply has passed both checks above.
		m_leaderboard_global								= new SortedList<int, LeaderBoardPlayer>();
		
		string[]	results									= a_connect.m_result.Split(sep_1);
		
		int			k										= 0;
		
		foreach (string res in results)
		{
			string[]	playerDatas							= res.Split(sep_2);
			
			if (playerDatas.Length < 8)
				continue ;
			
			LeaderBoardPlayer	newPlayer					= new LeaderBoardPlayer();
			
			newPlayer.m_id									= int.Parse(playerDatas[0]);
			newPlayer.m_fb_id								= playerDatas[1];
			newPlayer.m_name								= playerDatas[2] + " " + playerDatas[3];
			newPlayer.m_maxscore							= int.Parse(playerDatas[4]);
			newPlayer.m_maxtime								= UInt64.Parse(playerDatas[5]);
			
			int		cumul_credits							= int.Parse(playerDatas[6]);
			UInt64	cumul_time								= UInt64.Parse(playerDatas[7]);
			
			newPlayer.m_cumulscore							= cumul_credits;
			newPlayer.m_cumultime							= cumul_time;
			
			newPlayer.m_formmatedcumultime					= TimeSpan.FromSeconds(newPlayer.m_cumultime);
			newPlayer.m_formmatedmaxtime					= TimeSpan.FromSeconds(newPlayer.m_maxtime);
			
			m_leaderboard_global.Add(k++, newPlayer);
		}

		m_state_leaderboard_global							= STATE_LEADERBOARD.LOADED;
	}
	
		
	public void setLeaderBoard(STATE_CURRENT_LEADERBOARD a_board) 
	{
		// Only the chosen board is reloaded; the others keep their rows and states.
		m_current_state = a_board;
		switch (m_current_state) 
		{
		// The region board always starts from REGION_ALSACE with three rows per region, which
		// resets its list; friends and global ask for 20 rows.
		case STATE_CURRENT_LEADERBOARD.LEADERBOARD_REGION : loadLeaderBoardByRegion(3, FranceRegion.REGION_ALSACE); break;
		case STATE_CURRENT_LEADERBOARD.LEADERBOARD_FRIENDS : loadLeaderBoardByFriends(20); break;
		case STATE_CURRENT_LEADERBOARD.LEADERBOARD_GLOBAL : loadLeaderBoardGlobal(20); break;
		}
	}
	
	public bool canShowFriendLeaderboard()
	{
		// Depends only on the Facebook session, not on whether the friend board has loaded.
		return MEFacebook.Instance.isSessionValid;
	}
	
	public bool canShowRegionLeaderboard()
	{
		return m_current_state == STATE_CURRENT_LEADERBOARD.LEADERBOARD_REGION;
	}
	
	/// <summary>
	/// Draws the current board inside the caller's GUILayout area and returns a_rect with its
	/// height set to cur_rect.yMax, a running estimate of the drawn height; while loading, the rect
	/// comes back unchanged.
	/// </summary>
	public Rect OnGUIShowLeaderBoard(Rect a_rect)
	{
		#region REGION LEADERBOARD
		if (m_current_state == STATE_CURRENT_LEADERBOARD.LEADERBOARD_REGION)
		{
			
			if (m_state_leaderboard_region == STATE_LEADERBOARD.WAIT_LOAD || m_state_leaderboard_region == STATE_LEADERBOARD.NONE)
			{
				GUILayout.Label(METext.GetText("_Loading"));
			}
			else
			{
				// cur_rect supplies column widths and a running y; it is not passed to any draw
				// call as a position. Rows are 55 units high, scaled by MEMenu.GlobalRatio.
				Rect	cur_rect															= new Rect(0, 0, a_rect.width, 55 * MEMenu.GlobalRatio);
								
				/* BEGIN HEADER */
				GUILayout.BeginVertical();

				int l_rowIndex = 0;
				int l_nameIndex = 0;
				// Takes three rows from m_leaderboard_region for each region, in the order they were
				// loaded, under the region's name; the overseas regions share one name. The regions past
				// the rows loaded (an empty reply ends the chain) are not drawn.
				foreach (FranceRegion l_region in Enum.GetValues(typeof(FranceRegion)))
				{
					// Stops at the first region lacking three rows, so a short list is never
					// indexed past its end.
					if (m_leaderboard_region == null || l_rowIndex + 3 > m_leaderboard_region.Count)
						break;
					bool l_overseas = l_region == FranceRegion.REGION_GUADELOUPE || l_region == FranceRegion.REGION_GUYANE
						|| l_region == FranceRegion.REGION_MARTINIQUE || l_region == FranceRegion.REGION_MAYOTTE || l_region == FranceRegion.REGION_REUNION;
					// Regions outside the overseas group take the next name by position; every
					// overseas region uses entry 9, and only Guadeloupe advances the index, so the
					// whole group uses up one name slot.
					string name = FranceRegionMap.m_instance.getListOfRegion()[l_overseas ? 9 : l_nameIndex];
					if (!l_overseas || l_region == FranceRegion.REGION_GUADELOUPE)
						l_nameIndex++;
					 GUILayout.BeginHorizontal();
                    GUILayout.Label(METext.GetText(name), MEMenu.GUISkin.GetStyle("Classement_Table_Header"), GUILayout.Width(cur_rect.width));
                    GUILayout.EndHorizontal();
					// Headers advance y by 0.7 of a row height, player rows by a full height.
					cur_rect.y								+= (cur_rect.height * 0.7f);


				LeaderBoardPlayer firstPlayer = null;

				int k = 0;
				
				// j is the rank printed beside the name, 1 to 3; empty slots keep their number, so
				// a region with only its second slot filled shows "2-" before that name.
				for (int j = 1; j < 4; j++) 
				{
					LeaderBoardPlayer player = m_leaderboard_region[l_rowIndex];
					l_rowIndex++;

					if (player == null) {
						MEConsole.Log("NULL PLAYER" + player + " " + firstPlayer,false);
						continue ;
					}
					// Empty slots (id 0) keep their place in the list but draw nothing and do not
					// count toward k.
					if (player.m_id == 0) 
					{
						continue ;
					}
					k++;

					if (firstPlayer != null && player.m_id == firstPlayer.m_id) 
						firstPlayer = null;

					cur_rect.y							+= cur_rect.height;

					GUILayout.BeginHorizontal(MEMenu.GUISkin.GetStyle("Classement_Table_Row"));
					
					GUILayout.Label(j.ToString() + "-" + player.m_name, MEMenu.GUISkin.GetStyle("Classement_Table_Row_txt"));
					
					GUILayout.EndHorizontal();
				}
				// No filled slot in this region, so one placeholder row is drawn instead.
				if (k == 0) 
				{
					cur_rect.y += cur_rect.height;
					GUILayout.BeginHorizontal(MEMenu.GUISkin.GetStyle("Classement_Table_Row"));
					GUILayout.Label("Soyez le premier", MEMenu.GUISkin.GetStyle("Classement_Table_Row_txt"));
					GUILayout.EndHorizontal();
				}
				// Il n'y a pas de firstplayer je vois pas ce test
				if (firstPlayer != null)
				{
					cur_rect.y							+= cur_rect.height;

					GUILayout.BeginHorizontal(MEMenu.GUISkin.GetStyle("Classement_Table_Row"));
					GUILayout.Space(50.0f * MEMenu.GlobalRatio);
					GUILayout.Label(string.Empty, MEMenu.GUISkin.GetStyle("Classement_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.05f));
					GUILayout.Label(firstPlayer.m_name, MEMenu.GUISkin.GetStyle("Classement_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.4f));
					GUILayout.Label(firstPlayer.m_cumulscore.ToString() + "€", MEMenu.GUISkin.GetStyle("Classement_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.2f));
					GUILayout.Label(string.Format ("{0:D2}h:{1:D2}m:{2:D2}s", 
        												(int)firstPlayer.m_formmatedcumultime.TotalHours, 
        												firstPlayer.m_formmatedcumultime.Minutes,
        												firstPlayer.m_formmatedcumultime.Seconds), MEMenu.GUISkin.GetStyle("Classement_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.25f));
					GUILayout.EndHorizontal();
				}
				}
				GUILayout.EndVertical();
				/* END HEADER */
				
				a_rect.height															= cur_rect.yMax;
			}
		}
		#endregion
		#region FRIEND LEADERBOARD
		else if (m_current_state == STATE_CURRENT_LEADERBOARD.LEADERBOARD_FRIENDS)
		{
			
			if (m_state_leaderboard_friends == STATE_LEADERBOARD.WAIT_LOAD || m_state_leaderboard_friends == STATE_LEADERBOARD.NONE)
			{
				GUILayout.Label(METext.GetText("_Loading"));
			}
			else
			{
				// Friend and global rows are 50 units high, scaled by MEMenu.GlobalRatio.
				Rect	cur_rect															= new Rect(0, 0, a_rect.width, 50 * MEMenu.GlobalRatio);
								
				/* BEGIN HEADER */
				GUILayout.BeginVertical();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(METext.GetText("_LeaderBoard"), MEMenu.GUISkin.GetStyle("Questions_Table_Header"), GUILayout.Width(cur_rect.width));
				GUILayout.EndHorizontal();

				// Column widths are 5, 40, 20 and 25 percent of the width after a 50-unit indent,
				// the same for the header row and every player row.
				cur_rect.y																+= cur_rect.height;
				GUILayout.BeginHorizontal(MEMenu.GUISkin.GetStyle("Questions_Table_Row"));
				GUILayout.Space(50.0f * MEMenu.GlobalRatio);
				GUILayout.Label(string.Empty, MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.05f));
				GUILayout.Label(METext.GetText("_Form_Name"), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.4f));
				GUILayout.Label(METext.GetText("_Credits_Global"), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.2f));
				GUILayout.Label(METext.GetText("_Game_Time"), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.25f));
				GUILayout.EndHorizontal();

				LeaderBoardPlayer		firstPlayer									= null;
				
				int						k											= 0;
				
				foreach (KeyValuePair<int, LeaderBoardPlayer> pair in m_leaderboard_friends)
				{
					// Key 0, the first record of the reply, is held back as firstPlayer and drawn
					// last, under the others; if the same id turns up again later it is drawn in
					// place and the bottom row is dropped.
					if (pair.Key == 0 && pair.Value != null && pair.Value.m_id != 0)
					{
						firstPlayer													= pair.Value;
						continue ;
					}
					if (pair.Value == null)
					{
						MEConsole.Log("NULL PLAYER" + pair.Value + " " + firstPlayer, false);
						continue ;
					}
					if (pair.Value.m_id == 0) 
					{
						continue ;
					}
					// k counts the rows drawn here, not including the held-back first one.
					k																+= 1;
										
					if (firstPlayer != null && pair.Value.m_id == firstPlayer.m_id)
						firstPlayer												= null;
					
					cur_rect.y													+= cur_rect.height;
					GUILayout.BeginHorizontal(MEMenu.GUISkin.GetStyle("Questions_Table_Row"));
					GUILayout.Space(50.0f * MEMenu.GlobalRatio);
					// The rank printed is the key, so the visible list starts at 1 when key 0 was
					// held back.
					GUILayout.Label(pair.Key.ToString(), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.05f));
					GUILayout.Label(pair.Value.m_name, MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.4f));
					GUILayout.Label(pair.Value.m_cumulscore.ToString() + "€", MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.2f));
					GUILayout.Label(string.Format ("{0:D2}h:{1:D2}m:{2:D2}s", 
        												(int)pair.Value.m_formmatedcumultime.TotalHours, 
        												pair.Value.m_formmatedcumultime.Minutes,
        												pair.Value.m_formmatedcumultime.Seconds), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.25f));
					GUILayout.EndHorizontal();
				}
				// When no other friend row was drawn, a placeholder row appears, using the region
				// table's styles, before any held-back first row.
				if (k == 0) 
				{
					cur_rect.y += cur_rect.height * 1.2f;
					GUILayout.BeginHorizontal(MEMenu.GUISkin.GetStyle("Classement_Table_Row"));
					GUILayout.Label("Soyez le premier", MEMenu.GUISkin.GetStyle("Classement_Table_Row_txt"));
					GUILayout.EndHorizontal();
				}
				if (firstPlayer != null)
				{
					cur_rect.y													+= cur_rect.height;
					GUILayout.BeginHorizontal(MEMenu.GUISkin.GetStyle("Questions_Table_Row"));
					GUILayout.Space(50.0f * MEMenu.GlobalRatio);
					GUILayout.Label(string.Empty, MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.05f));
					GUILayout.Label(firstPlayer.m_name, MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.4f));
					GUILayout.Label(firstPlayer.m_cumulscore.ToString() + "€", MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.2f));
					// Hours are the whole hours of the total time, days included. For example,
					// 90000 s shows as 25h:00m:00s.
					GUILayout.Label(string.Format ("{0:D2}h:{1:D2}m:{2:D2}s", 
        												(int)firstPlayer.m_formmatedcumultime.TotalHours, 
        												firstPlayer.m_formmatedcumultime.Minutes,
        												firstPlayer.m_formmatedcumultime.Seconds), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.25f));
					GUILayout.EndHorizontal();
				}
				GUILayout.EndVertical();
				/* END HEADER */
				
				a_rect.height															= cur_rect.yMax;
			}
		}
		#endregion
		#region GLOBAL LEADERBOARD
		else if (m_current_state == STATE_CURRENT_LEADERBOARD.LEADERBOARD_GLOBAL)
		{
			
			if (m_state_leaderboard_global == STATE_LEADERBOARD.WAIT_LOAD || m_state_leaderboard_global == STATE_LEADERBOARD.NONE)
			{
				GUILayout.Label(METext.GetText("_Loading"));
			}
			else
			{
				Rect	cur_rect															= new Rect(0, 0, a_rect.width, 50 * MEMenu.GlobalRatio);
								
				/* BEGIN HEADER */
				GUILayout.BeginVertical();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(METext.GetText("_LeaderBoard"), MEMenu.GUISkin.GetStyle("Questions_Table_Header"), GUILayout.Width(cur_rect.width));
				GUILayout.EndHorizontal();

				LeaderBoardPlayer		firstPlayer									= null;


				cur_rect.y																+= cur_rect.height;
				GUILayout.BeginHorizontal(MEMenu.GUISkin.GetStyle("Questions_Table_Row"));
				GUILayout.Space(50.0f * MEMenu.GlobalRatio);
				GUILayout.Label(string.Empty, MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.05f));
				GUILayout.Label(METext.GetText("_Form_Name"), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.4f));
				GUILayout.Label(METext.GetText("_Credits_Global"), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.2f));
				GUILayout.Label(METext.GetText("_Game_Time"), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.25f));
				GUILayout.EndHorizontal();

				// Same key 0 handling as the friend table, but with no placeholder row, so a reply
				// with no other players draws only the header rows and the held-back row.
				foreach (KeyValuePair<int, LeaderBoardPlayer> pair in m_leaderboard_global)
				{
					if (pair.Key == 0 && pair.Value != null && pair.Value.m_id != 0)
					{
						firstPlayer													= pair.Value;
						continue ;
					}

					if (pair.Value == null)
					{
						MEConsole.Log("NULL PLAYER" + pair.Value + " " + firstPlayer, false);
						continue ;
					}
					
					if (pair.Value.m_id == 0) 
					{
						continue ;
					}

					if (firstPlayer != null && pair.Value.m_id == firstPlayer.m_id)
						firstPlayer												= null;
					
					cur_rect.y													+= cur_rect.height;
					GUILayout.BeginHorizontal(MEMenu.GUISkin.GetStyle("Questions_Table_Row"));
					GUILayout.Space(50.0f * MEMenu.GlobalRatio);
					GUILayout.Label(pair.Key.ToString(), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.05f));
					GUILayout.Label(pair.Value.m_name, MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.4f));
					GUILayout.Label(pair.Value.m_cumulscore.ToString() + "€", MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.2f));
					GUILayout.Label(string.Format ("{0:D2}h:{1:D2}m:{2:D2}s", 
        												(int)pair.Value.m_formmatedcumultime.TotalHours, 
        												pair.Value.m_formmatedcumultime.Minutes,
        												pair.Value.m_formmatedcumultime.Seconds), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.25f));
					GUILayout.EndHorizontal();
				}
				// A "..." row separates the held-back first record from the ranked rows above it.
				if (firstPlayer != null)
				{
					cur_rect.y													+= cur_rect.height;
					GUILayout.BeginHorizontal(MEMenu.GUISkin.GetStyle("Questions_Table_Row"));
					GUILayout.Space(50.0f * MEMenu.GlobalRatio);
					GUILayout.Label("...", MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width));
					GUILayout.EndHorizontal();

					cur_rect.y													+= cur_rect.height;
					// The held-back row repeats the table's columns without a rank.
					GUILayout.BeginHorizontal(MEMenu.GUISkin.GetStyle("Questions_Table_Row"));
					GUILayout.Space(50.0f * MEMenu.GlobalRatio);
					GUILayout.Label(string.Empty, MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.05f));
					GUILayout.Label(firstPlayer.m_name, MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.4f));
					GUILayout.Label(firstPlayer.m_cumulscore.ToString() + "€", MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.2f));
					GUILayout.Label(string.Format ("{0:D2}h:{1:D2}m:{2:D2}s", 
        												(int)firstPlayer.m_formmatedcumultime.TotalHours, 
        												firstPlayer.m_formmatedcumultime.Minutes,
        												firstPlayer.m_formmatedcumultime.Seconds), MEMenu.GUISkin.GetStyle("Questions_Table_Row_txt"), GUILayout.Width(cur_rect.width * 0.25f));
					GUILayout.EndHorizontal();
				}
				GUILayout.EndVertical();
				/* END HEADER */
				
				a_rect.height															= cur_rect.yMax;
			}
		}
		#endregion
		
		// Rect is a struct passed by value, so the caller sees the new height only through this
		// return value.
		return (a_rect);
	}
}
