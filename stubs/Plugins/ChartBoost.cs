// Stand-in for the ChartBoost SDK's C# plug-in: logs each call.
using UnityEngine;

public static class ChartBoost
{
	public enum ChartBoostType { Interstitial, MoreApps }

	public static void Init(string a_appId, string a_appSignature, GameObject a_prefab)
	{
		Debug.Log("[ChartBoost] Init " + a_appId + " " + a_appSignature + " " + a_prefab);
	}

	public static void showInterstitial()
	{
		Debug.Log("[ChartBoost] showInterstitial");
	}

	public static void showMoreApps()
	{
		Debug.Log("[ChartBoost] showMoreApps");
	}
}
