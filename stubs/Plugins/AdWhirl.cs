// Stand-in for the AdWhirl SDK's C# plug-in: logs each call.
using UnityEngine;

public static class AdWhirl
{
	public static void Init(string a_publisherId)
	{
		Debug.Log("[AdWhirl] Init " + a_publisherId);
	}

	public static void Init(string a_publisherId, string a_jumptapPublisherId, string a_jumptapSiteId, string a_jumptapSpotId)
	{
		Debug.Log("[AdWhirl] Init " + a_publisherId + " jumptap " + a_jumptapPublisherId + " " + a_jumptapSiteId + " " + a_jumptapSpotId);
	}

	/// <summary>
	/// Only logs here; the AdWhirl plug-in would create an ad banner.
	/// </summary>
	public static void CreateBanner()
	{
		Debug.Log("[AdWhirl] CreateBanner");
	}

	public static void DeleteBanner()
	{
		Debug.Log("[AdWhirl] DeleteBanner");
	}
}
