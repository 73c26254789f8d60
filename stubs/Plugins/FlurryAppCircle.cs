// Stand-in for the Flurry SDK's AppCircle ads plug-in (FlurryAppCircle): logs each call.
using UnityEngine;

public static class FlurryAppCircle
{
	public static void Init(string a_appId)
	{
		Debug.Log("[FlurryAppCircle] Init " + a_appId);
	}

	public static void showAd()
	{
		Debug.Log("[FlurryAppCircle] showAd");
	}

	public static void removeAd()
	{
		Debug.Log("[FlurryAppCircle] removeAd");
	}

	public static void showFullScreenAd()
	{
		Debug.Log("[FlurryAppCircle] showFullScreenAd");
	}
}
