/*
 * Plain data holder for one leaderboard player: identity, cumulative and best score and time.
 */
using UnityEngine;
using System;

public class LeaderBoardPlayer {
	
	public string m_name;
	public int m_id;
	public string m_fb_id;
	
	public int m_cumulscore;
	public UInt64 m_cumultime;
	
	public int m_maxscore;
	public UInt64 m_maxtime;

	public TimeSpan m_formmatedmaxtime;
	public TimeSpan m_formmatedcumultime;
}
