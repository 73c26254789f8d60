/*
 * Sets up the ad networks and shows their ads, choosing settings for the current device from one
 * of three MEAdsConfig profiles. Awake initialises each network the profile enables and binds this
 * instance's handlers to TapjoyPlugin's static events, which OnDestroy unbinds. The static display
 * methods share m_lastBannerRegie, so the banner shown last is removed before any other ad
 * appears. setBancoValue stores a code that CallFlurryAnalyticsFromNbPlayed sends with each game
 * event. The Tapjoy handlers log, refresh the points label, credit earned points to the player's
 * money and track open Tapjoy views so display ads wait until they close.
 */
using UnityEngine;
using System.Collections.Generic;



public class MEAds : MonoBehaviour {

	/// <summary>
	/// Selects the network that DisplayBanner, DeleteBanner and ShowForWinMoney act on; NONE means
	/// no banner is tracked.
	/// </summary>
	public enum ADS_REGIE_t
	{
		ADWHIRL = 0,
		CHARTBOOST,
		TAPJOY,
		FLURRY,
		NONE,
	}

	public MEAdsConfig m_iOsProfile;
	public MEAdsConfig m_androidProfile;
	public MEAdsConfig m_pcProfile;
	
	/// <summary>
	/// Evaluated again on every read from MEngine.DeviceType; any device type other than Android,
	/// iOs or PC gives null, and Awake dereferences the result, so it relies on one of those three.
	/// </summary>
	public MEAdsConfig Profile
	{
		get
		{
			switch (MEngine.DeviceType)
			{
			case MEDeviceType.Android:
				return m_androidProfile;
			case MEDeviceType.iOs:
				return m_iOsProfile;
			case MEDeviceType.PC:
				return m_pcProfile;
			default:
				return null;
			}
		}
	}

	public GameObject m_prefabTapjoyManager;
	public GameObject m_prefabChartboostManager;
	
	/// <summary>
	/// Set in Awake, so with several MEAds objects the last one to wake is kept.
	/// </summary>
	protected static MEAds m_instance;

	/// <summary>
	/// Network whose banner is up now; each display path deletes it first, and DeleteBanner resets
	/// it to NONE.
	/// </summary>
	protected static ADS_REGIE_t m_lastBannerRegie = ADS_REGIE_t.NONE;

	private static string ENABLE_LOGGING_IOS = "TJC_OPTION_ENABLE_LOGGING";
	private static string ENABLE_LOGGING_ANDROID = "enable_logging";

	/// <summary>
	/// Gate for DisplayChartBoost: while true, one call gets through and sets it false, and later
	/// calls do nothing until other code sets it true again.
	/// </summary>
	public static bool chartBoostHack = true;
	
	void Awake()
	{
		m_instance = this;
		MEConsole.Log("[MEAds] Initialization on "+name); 

		// Tapjoy connects first and its static events are then bound to this instance, so
		// callbacks reach the last MEAds to wake.
		if (Profile.m_enableTapjoy)
		{
			// init tapjoy
			MEConsole.Log("[MEAds] Init TapJoy"); 
			Dictionary<string, object> flags = new Dictionary<string, object>();

			// The flags carry one entry, the Android logging option set to true.
			flags.Add(ENABLE_LOGGING_ANDROID, true);
			
			// Request Tapjoy connection with App ID and secret key
			TapjoyPlugin.RequestTapjoyConnect(Profile.m_tapjoyAppId, Profile.m_tapjoySecretKey, flags);
			
			//-----------------------------------------------------------
			// Register event handlers for connection callbacks
			//-----------------------------------------------------------
			TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
			
			TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;
			
			//-----------------------------------------------------------
			// Register event handlers for Tap Points callbacks
			//-----------------------------------------------------------
			TapjoyPlugin.getTapPointsSucceeded += HandleGetTapPointsSucceeded;
			
			TapjoyPlugin.getTapPointsFailed += HandleGetTapPointsFailed;
			
			TapjoyPlugin.spendTapPointsSucceeded += HandleSpendTapPointsSucceeded;
			
			TapjoyPlugin.spendTapPointsFailed += HandleSpendTapPointsFailed;
			
			TapjoyPlugin.awardTapPointsSucceeded += HandleAwardTapPointsSucceeded;
			
			TapjoyPlugin.awardTapPointsFailed += HandleAwardTapPointsFailed;
			
			TapjoyPlugin.tapPointsEarned += HandleTapPointsEarned;
			
			//-----------------------------------------------------------
			// Register event handlers for Tapjoy's full screen ad callbacks
			//-----------------------------------------------------------
			TapjoyPlugin.getFullScreenAdSucceeded += HandleGetFullScreenAdSucceeded;
			
			TapjoyPlugin.getFullScreenAdFailed += HandleGetFullScreenAdFailed;
			
			//-----------------------------------------------------------
			// Register event handlers for Tapjoy's native display ad callbacks
			//-----------------------------------------------------------
			TapjoyPlugin.getDisplayAdSucceeded += HandleGetDisplayAdSucceeded;
			
			TapjoyPlugin.getDisplayAdFailed += HandleGetDisplayAdFailed;
			
			//-----------------------------------------------------------
			// Register event handlers for Tapjoy's video callbacks.
			//-----------------------------------------------------------
			
			TapjoyPlugin.videoAdStarted += HandleVideoAdStarted;
			
			TapjoyPlugin.videoAdFailed += HandleVideoAdFailed;
			
			TapjoyPlugin.videoAdCompleted += HandleVideoAdCompleted;
			
			//-----------------------------------------------------------
			// Register event handlers for views that have been opened or closed. 
			// This is helpful for game play suspension as the view takes over 
			// and you can reengage game play code when the views are closed.
			//-----------------------------------------------------------
			TapjoyPlugin.viewOpened += HandleViewOpened;
			
			TapjoyPlugin.viewClosed += HandleViewClosed;
			
			TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;
		}
		if (Profile.m_enableChartBoost)
		{
			MEConsole.Log("[MEAds] Init ChartBoost"); 
			ChartBoost.Init(Profile.m_chartboostAppId,Profile.m_chartboostAppSignature, m_prefabChartboostManager);
		} 
		if (Profile.m_enableFlurry)
		{
			MEConsole.Log("[MEAds] Init Flurry"); 
			FlurryAppCircle.Init(Profile.m_flurryAppId);
		}
		// AdWhirl gets the JumpTap publisher, site and spot ids only when m_enableAdWhirlJumpTap
		// is set too; otherwise it gets just the AdWhirl publisher id.
		if (Profile.m_enableAdWhirl)
		{
			if (Profile.m_enableAdWhirlJumpTap)
			{
				AdWhirl.Init(Profile.m_adwhirlPublisherId, Profile.m_adwhirlJumptapPublisherId, Profile.m_adwhirlJumptapSiteId, Profile.m_adwhirlJumptapSpotId);
				MEConsole.Log("[MEAds] Init AdWhirl with JumpTap");
			}
			else
			{
				AdWhirl.Init(Profile.m_adwhirlPublisherId);
				MEConsole.Log("[MEAds] Init AdWhirl without JumpTap");
			}
		}  
	}
	void Start()
	{		
	}

	// The Tapjoy events are static: a destroyed MEAds stops listening, or its handlers would still run.
	void OnDestroy()
	{
		// Runs whether or not Awake subscribed; removing a handler that was never added leaves a
		// C# event unchanged.
		TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed -= HandleTapjoyConnectFailed;
		TapjoyPlugin.getTapPointsSucceeded -= HandleGetTapPointsSucceeded;
		TapjoyPlugin.getTapPointsFailed -= HandleGetTapPointsFailed;
		TapjoyPlugin.spendTapPointsSucceeded -= HandleSpendTapPointsSucceeded;
		TapjoyPlugin.spendTapPointsFailed -= HandleSpendTapPointsFailed;
		TapjoyPlugin.awardTapPointsSucceeded -= HandleAwardTapPointsSucceeded;
		TapjoyPlugin.awardTapPointsFailed -= HandleAwardTapPointsFailed;
		TapjoyPlugin.tapPointsEarned -= HandleTapPointsEarned;
		TapjoyPlugin.getFullScreenAdSucceeded -= HandleGetFullScreenAdSucceeded;
		TapjoyPlugin.getFullScreenAdFailed -= HandleGetFullScreenAdFailed;
		TapjoyPlugin.getDisplayAdSucceeded -= HandleGetDisplayAdSucceeded;
		TapjoyPlugin.getDisplayAdFailed -= HandleGetDisplayAdFailed;
		TapjoyPlugin.videoAdStarted -= HandleVideoAdStarted;
		TapjoyPlugin.videoAdFailed -= HandleVideoAdFailed;
		TapjoyPlugin.videoAdCompleted -= HandleVideoAdCompleted;
		TapjoyPlugin.viewOpened -= HandleViewOpened;
		TapjoyPlugin.viewClosed -= HandleViewClosed;
		TapjoyPlugin.showOffersFailed -= HandleShowOffersFailed;
	}

	/// <summary>
	/// Removes any tracked banner before showing, but does not record CHARTBOOST, so
	/// m_lastBannerRegie stays NONE afterwards. A ChartBoostType other than Interstitial or
	/// MoreApps shows nothing, yet still spends the chartBoostHack gate.
	/// </summary>
	public static void DisplayChartBoost(ChartBoost.ChartBoostType a_type)
	{
		if (chartBoostHack)
		{
			chartBoostHack = false;
			MEConsole.Log("[MEAds] DisplayChartBoost "+a_type); 
			if(m_lastBannerRegie != ADS_REGIE_t.NONE)
			{
				DeleteBanner();
			}
			switch (a_type)
			{
			case ChartBoost.ChartBoostType.Interstitial:
				ChartBoost.showInterstitial();
				break;
			case ChartBoost.ChartBoostType.MoreApps:
				ChartBoost.showMoreApps();
				break;
			}
		}
	}

	/// <summary>
	/// True between Tapjoy's viewOpened and viewClosed events; HandleGetDisplayAdSucceeded shows no
	/// display ad while it is set.
	/// </summary>
	public bool viewIsShowing
	{
		get;
		set;
	}
	
	/// <summary>
	/// Deletes the previous banner, shows the new one and records a_regie so the next call can
	/// remove it. Example: ADWHIRL then TAPJOY runs AdWhirl.DeleteBanner before
	/// Tapjoy.CreateBanner. CHARTBOOST shows an interstitial, which DeleteBanner has nothing to
	/// remove for, and NONE only clears the current banner.
	/// </summary>
	public static void DisplayBanner(ADS_REGIE_t a_regie)
	{      
		MEConsole.Log("[MEAds] DisplayBanner "+a_regie); 

		if(m_lastBannerRegie != ADS_REGIE_t.NONE)
		{
			DeleteBanner();
		}
		switch (a_regie)
		{
		case ADS_REGIE_t.ADWHIRL:
			AdWhirl.CreateBanner();
			break;
		case ADS_REGIE_t.CHARTBOOST:
			ChartBoost.showInterstitial();
			break;
		case ADS_REGIE_t.FLURRY:
			FlurryAppCircle.showAd();
			break;
		case ADS_REGIE_t.TAPJOY:
			Tapjoy.CreateBanner();
			break;
		case ADS_REGIE_t.NONE:
			break;
		}
		m_lastBannerRegie = a_regie;
    }
	
	/// <summary>
	/// Removes the banner of the recorded network and then resets the record to NONE; with NONE
	/// recorded it does nothing.
	/// </summary>
	public static void DeleteBanner()
	{
		switch (m_lastBannerRegie)
		{
		case ADS_REGIE_t.ADWHIRL:
			AdWhirl.DeleteBanner();
			break;
		case ADS_REGIE_t.CHARTBOOST:
			break;
		case ADS_REGIE_t.FLURRY:
			FlurryAppCircle.removeAd();
			break;
		case ADS_REGIE_t.TAPJOY:
			Tapjoy.DeleteBanner();
			break;
		case ADS_REGIE_t.NONE:
			break;
		}
		m_lastBannerRegie = ADS_REGIE_t.NONE;
	}

	/// <summary>
	/// Clears any banner, then opens a Flurry full-screen ad or Tapjoy offers; any other value only
	/// clears the banner. It records no network, so m_lastBannerRegie is NONE afterwards.
	/// </summary>
	public static void ShowForWinMoney(ADS_REGIE_t a_regie)
	{      
		MEConsole.Log("[MEAds] ShowForWinMoney "+a_regie); 

		if(m_lastBannerRegie != ADS_REGIE_t.NONE)
		{
			DeleteBanner();
		}
		switch (a_regie)
		{
		case ADS_REGIE_t.FLURRY:
			FlurryAppCircle.showFullScreenAd();
			break;
		case ADS_REGIE_t.TAPJOY:
			TapjoyPlugin.ShowOffers();
			break;
		};
    }	
	

	/// <summary>
	/// Code written by setBancoValue and sent as the Bingo parameter of each PARTIE_ event; it is 0
	/// until setBancoValue first runs.
	/// </summary>
	public static int m_flurryBancoValue = 0;

	/// <summary>
	/// A count of 0 logs COMPTE_CREE with the region. Any other count logs PARTIE_ followed by the
	/// count, with Bingo and Joueur payeur set to OUI or NON from CashPlayer.
	/// </summary>
	public static void CallFlurryAnalyticsFromNbPlayed (int nbPlayed, bool CashPlayer){
		Dictionary <string, string> analyticsParam = new Dictionary<string, string>(){};
		if (nbPlayed == 0){
			analyticsParam.Add("Région",MEProfile.Region);
			FlurryBinding.logEventWithParameters("COMPTE_CREE", analyticsParam, false);
		} 
		else {
			// The region goes only with counts up to 20, multiples of 5 up to 50 and multiples of
			// 10 up to 100: 17, 35 and 60 get it, 37, 55 and 150 do not.
			if ((nbPlayed <= 20) || (nbPlayed <= 50 && nbPlayed%5 == 0) || (nbPlayed <=100 && nbPlayed%10 == 0)){
				analyticsParam.Add("Région",MEProfile.Region);
            }
			analyticsParam.Add("Bingo",m_flurryBancoValue.ToString());
			analyticsParam.Add("Joueur payeur",CashPlayer?"OUI":"NON");
            FlurryBinding.logEventWithParameters("PARTIE_"+nbPlayed, analyticsParam, false);
		}
	}


	/// <summary>
	/// Only a_nextsequence 4 or -1 moves the code off 1. Example: (4,true) gives 3, (4,false) 2,
	/// (-1,true) 5, (-1,false) 4, (2,true) 1.
	/// </summary>
	public static void setBancoValue (int a_nextsequence, bool a_success){
		m_flurryBancoValue = 1;
		if (a_nextsequence == 4){
			if (a_success){
				m_flurryBancoValue = 3;
			} else
			{
				m_flurryBancoValue = 2;
			}          
		} 
		if (a_nextsequence == -1){
			if (a_success){
				m_flurryBancoValue = 5;
			} else
			{
				m_flurryBancoValue = 4;
			}
		}
	}
	/// <summary>
	/// Rebuilt from the QueryTapPoints total each time tap points are fetched, spent or awarded.
	/// </summary>
	private string tapPointsLabel;

	public void HandleTapjoyConnectSuccess()
	{
		MEConsole.Log("C#: HandleTapjoyConnectSuccess");	
	}
	
	public void HandleTapjoyConnectFailed()
	{
		MEConsole.Log("C#: HandleTapjoyConnectFailed");	
	}
	
	private void HandleGetTapPointsSucceeded(int points)
	{
		MEConsole.Log("C#: HandleGetTapPointsSucceeded: " + points);	
		
		tapPointsLabel = "Total TapPoints: " + TapjoyPlugin.QueryTapPoints();
	}
	
	public void HandleGetTapPointsFailed()
	{
		MEConsole.Log("C#: HandleGetTapPointsFailed");	
	}
	
	public void HandleSpendTapPointsSucceeded(int points)
	{
		MEConsole.Log("C#: HandleSpendTapPointsSucceeded: " + points);	
		
		tapPointsLabel = "Total TapPoints: " + TapjoyPlugin.QueryTapPoints();
	}
	
	public void HandleSpendTapPointsFailed()
	{
		MEConsole.Log("C#: HandleSpendTapPointsFailed");	
	}
	
	public void HandleAwardTapPointsSucceeded()
	{
		MEConsole.Log("C#: HandleAwardTapPointsSucceeded");	
		
		tapPointsLabel = "Total TapPoints: " + TapjoyPlugin.QueryTapPoints();
	}
	
	public void HandleAwardTapPointsFailed()
	{
		MEConsole.Log("C#: HandleAwardTapPointsFailed");	
	}
	
	public void HandleTapPointsEarned(int points)
	{
		MEConsole.Log("C#: CurrencyEarned: " + points);
		// Earned points are added to the player's money, with Main1000e.m_guestMode passed along,
		// and then a notification popup reports the amount.
		MEMoney.Instance.AddMoney(points, Main1000e.m_guestMode);
		MEMenu.AddPopup("Tapjoy", "Vous avez gagne "+points+" credits", MEPopupType.Notif); 
	}
	
	public void HandleGetFullScreenAdSucceeded()
	{
		MEConsole.Log("C#: HandleGetFullScreenAdSucceeded");	

		// A full-screen ad is shown as soon as it has been fetched.
		TapjoyPlugin.ShowFullScreenAd();
	}
	
	public void HandleGetFullScreenAdFailed()
	{
		MEConsole.Log("C#: HandleGetFullScreenAdFailed");	
	}
	
	public void HandleGetDisplayAdSucceeded()
	{
		MEConsole.Log("C#: HandleGetDisplayAdSucceeded");	
		
		// Holds the fetched display ad back while a Tapjoy view is open.
		if(!viewIsShowing)
		{
			TapjoyPlugin.ShowDisplayAd();
		}
	}
	
	public void HandleGetDisplayAdFailed()
	{
		MEConsole.Log("C#: HandleGetDisplayAdFailed");	
	}
	
	public void HandleVideoAdStarted()
	{
		MEConsole.Log("C#: HandleVideoAdStarted");	
	}
	
	public void HandleVideoAdFailed()
	{
		MEConsole.Log("C#: HandleVideoAdFailed");	
	}
	
	public void HandleVideoAdCompleted()
	{
		MEConsole.Log("C#: HandleVideoAdCompleted");	
	}
	
	public void HandleViewOpened(TapjoyViewType viewType)
	{
		MEConsole.Log("C#: HandleViewOpened");	
		
		viewIsShowing = true;
	}
	
	public void HandleViewClosed(TapjoyViewType viewType)
	{
		MEConsole.Log("C#: HandleViewClosed");	
		
		// Closing a view requests the point balance again, then clears viewIsShowing so display
		// ads may show.
		TapjoyPlugin.GetTapPoints();
		
		viewIsShowing = false;
	}
	
	public void HandleShowOffersFailed()
	{
		MEConsole.Log("C#: HandleShowOffersFailed");	
	}
}
