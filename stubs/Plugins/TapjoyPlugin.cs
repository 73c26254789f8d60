// Stand-in for the Tapjoy SDK's C# plug-in (TapjoyPlugin): logs each call; its events are raised only by a test or the host.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum TapjoyViewType { OFFERWALL, FULLSCREEN_AD, DISPLAY_AD }

public static class TapjoyPlugin
{
	// Plain delegate fields, so that a test or the host may raise them directly (e.g. TapjoyPlugin.viewClosed(TapjoyViewType.OFFERWALL)).
	public static Action connectCallSucceeded;
	public static Action connectCallFailed;
	public static Action<int> getTapPointsSucceeded;
	public static Action getTapPointsFailed;
	public static Action<int> spendTapPointsSucceeded;
	public static Action spendTapPointsFailed;
	public static Action awardTapPointsSucceeded;
	public static Action awardTapPointsFailed;
	public static Action<int> tapPointsEarned;
	public static Action getFullScreenAdSucceeded;
	public static Action getFullScreenAdFailed;
	public static Action getDisplayAdSucceeded;
	public static Action getDisplayAdFailed;
	public static Action videoAdStarted;
	public static Action videoAdFailed;
	public static Action videoAdCompleted;
	public static Action<TapjoyViewType> viewOpened;
	public static Action<TapjoyViewType> viewClosed;
	public static Action showOffersFailed;

	private static int m_tapPoints = 0;

	public static void RequestTapjoyConnect(string a_appId, string a_secretKey, Dictionary<string, object> a_flags)
	{
		List<string> l_flags = new List<string>();
		foreach (KeyValuePair<string, object> l_flag in a_flags)
		{
			l_flags.Add(l_flag.Key + "=" + l_flag.Value);
		}
		Debug.Log("[TapjoyPlugin] RequestTapjoyConnect " + a_appId + " " + a_secretKey + " {" + string.Join(", ", l_flags) + "}");
	}

	public static int QueryTapPoints()
	{
		Debug.Log("[TapjoyPlugin] QueryTapPoints = " + m_tapPoints);
		return m_tapPoints;
	}

	public static void GetTapPoints()
	{
		Debug.Log("[TapjoyPlugin] GetTapPoints");
	}

	public static void ShowOffers()
	{
		Debug.Log("[TapjoyPlugin] ShowOffers");
	}

	public static void ShowFullScreenAd()
	{
		Debug.Log("[TapjoyPlugin] ShowFullScreenAd");
	}

	public static void ShowDisplayAd()
	{
		Debug.Log("[TapjoyPlugin] ShowDisplayAd");
	}

	/// <summary>For a test or the host: the user earned points; they are held (QueryTapPoints) and tapPointsEarned is raised.</summary>
	public static void EarnTapPoints(int a_points)
	{
		m_tapPoints += a_points;
		Debug.Log("[TapjoyPlugin] EarnTapPoints " + a_points + ", total " + m_tapPoints);
		if (tapPointsEarned != null)
		{
			tapPointsEarned(a_points);
		}
	}
}
