/*
 * Drives Tapjoy banner ads on Android through the Java class com.tapjoy.TapjoyPluginActivity. Init
 * wraps that class in tapjoyBanner and calls its static Init. CreateBanner and DeleteBanner then
 * call static methods on the same object, and initTapJoy makes CreateBanner run Init first if it
 * has not run. The TJ methods only log their event, and the rest are empty or return a fixed
 * value.
 */
using UnityEngine;
using System.Collections;

 


public class Tapjoy : MonoBehaviour {

	public enum TAPJOY_TYPES_t
	{
		TAPJOY_BANNER = 0,
		TAPJOY_VIRTUALGOODS,
		TAPJOY_FEATURED_APPS,
		TAPJOY_OFFERS,
	}
	
	public static AndroidJavaObject tapjoyConnectInstance;
	public static AndroidJavaObject currentActivity;
	public static AndroidJavaClass tapjoyConnect = null;
	public static AndroidJavaObject tapjoyBanner;

	private static TAPJOY_TYPES_t m_tapjoy_type;
	private static bool initTapJoy = false;

  

	/// <summary>
	/// a_prefabTapjoyManager is only logged. Setting initTapJoy lets later CreateBanner calls skip
	/// setup.
	/// </summary>
	public static void Init (string appId, string secret_key, GameObject a_prefabTapjoyManager)
	{
		MEConsole.Log("[TapJoy] Android init "+appId+" ("+a_prefabTapjoyManager+")"); 
		tapjoyBanner = new AndroidJavaClass("com.tapjoy.TapjoyPluginActivity");
		tapjoyBanner.CallStatic("Init", appId, secret_key);
		initTapJoy = true ; 
	}

	public static void CreateBanner()
	{
		if(!initTapJoy)
		{
			// Runs Init with fixed strings and no prefab, so tapjoyBanner is set before
			// showBannerAd is called.
			Init("YOUR_TAPJOY_APP_ID","YOUR_TAPJOY_SECRET_KEY" , null); 
		}
		tapjoyBanner.CallStatic("showBannerAd");
		MEConsole.Log("[TapJoy] Android createBanner");
	}

	/// <summary>
	/// Needs Init or CreateBanner to have run first, since tapjoyBanner is assigned only in Init.
	/// </summary>
	public static void DeleteBanner()
	{
		MEConsole.Log("[TapJoy] Android DeleteBanner");
		tapjoyBanner.CallStatic("removeBannerAd");
	}

	public static void ShowOffers(){ 
	}
	
	public static void showFeaturedApp()
	{
	}
	
	public static void getTapPoints()
	{
	}
	
	/// <summary>
	/// Returns false in every case.
	/// </summary>
	public static bool isFeaturedAppReady()
	{
		return false;
	}
	
	
	public static void TJVirtualGoodsPurchased()
	{
		MEConsole.Log("[TapJoy] event VirtualGoodsPurchased");
	}
	
	public static void TJTapPointsReceived(int a_points)
	{
		MEConsole.Log("[TapJoy] event TapPointsReceived "+a_points);
	}
	
	public static void TJReceiveTapPointsFailed()
	{
		MEConsole.Log("[TapJoy] event ReceiveTapPointsFailed");
	}
	
	/// <summary>
	/// a_table must not be null, because ToString is called on it.
	/// </summary>
	public static void TJFeaturedAppDidLoadEvent(Hashtable a_table)
	{
		MEConsole.Log("[TapJoy] event FeaturedAppDidLoadEvent "+a_table.ToString());
	}
	
	public static void TJTapPointsSpent(int a_points)
	{
		MEConsole.Log("[TapJoy] event TapPointsSpent "+a_points);
	}
	
	public static void TJspendTapPointsFailed()
	{
		MEConsole.Log("[TapJoy] event spendTapPointsFailed");
	}
	
	public static void TJavailableItemsReceived(int a_items)
	{
		MEConsole.Log("[TapJoy] event availableItemsReceived "+a_items);
	}

	public static void TJgetAvailableItemsFailed()
	{
		MEConsole.Log("[TapJoy] event getAvailableItemsFailed");
	}
	
	public static void TJvirtualGoodDownloaded()
	{
		MEConsole.Log("[TapJoy] event virtualGoodDownloaded");
	}
	
	public static void TJvideoAdBegan()
	{
		MEConsole.Log("[TapJoy] event videoAdBegan");
	}
	
	public static void TJvideoAdClosedEvent()
	{
		MEConsole.Log("[TapJoy] event videoAdClosedEvent");
	}
	
	public static void TJviewClosedEvent()
	{
		MEConsole.Log("[TapJoy] event viewClosedEvent");
	}
	
	public static void TJtappointsEarnedEvent(int a_points)
	{
		MEConsole.Log("[TapJoy] event tappointsEarnedEvent "+a_points);
	}
	
	public static void TJdidReceivedAdEvent()
	{
		MEConsole.Log("[TapJoy] event didReceivedAdEvent");
	}
	
	public static void TJdidFailToReceiveAdEvent(string a_error)
	{
		MEConsole.Log("[TapJoy] event didFailToReceiveAdEvent "+a_error);
	}
}
