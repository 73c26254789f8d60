/*
 * Checks purchases, ad calls, analytics events and the Facebook login path by the lines the SDK
 * bindings print. SdkCalls captures standard output while a callback runs and keeps only lines
 * with a known SDK prefix, so each case compares an exact, ordered list of calls. The purchase
 * case runs a game server with a logged-in player and follows money from the buy list, paid
 * purchases and earned points into both the profile and the server's record.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PurchaseAdsTests
{
	/// <summary>
	/// The SDK stand-ins' lines written to standard output while a_calls run.
	/// </summary>
	static string[] SdkCalls(Action a_calls)
	{
		string[] l_sdks = { "[AdWhirl]", "[ChartBoost]", "[FlurryAppCircle]", "[FlurryBinding]", "[TapjoyPlugin]", "AndroidJavaObject" };
		// Output is split on Environment.NewLine, and any matching line that contains Init
		// anywhere is dropped.
		return TestGame.StandardOutput(a_calls).Split(Environment.NewLine).Where(a_line => l_sdks.Any(a_line.StartsWith) && !a_line.Contains("Init")).ToArray();
	}

	[Fact]
	public void CatalogueListedThenPurchasesAndTapjoyPointsCreditMoney()
	{
		TestGame.Reset();
		// An Android device: MEAds takes that device's settings.
		EngineLoop.Platform = RuntimePlatform.Android;
		// Emptied before the game starts so that only handlers attached during this case receive
		// earned points.
		TapjoyPlugin.tapPointsEarned = null;
		GameServer l_server = TestGame.StartServer();
		try
		{
			l_server.Catalogue.Add(new System.Collections.Generic.KeyValuePair<string, int>("", 50));
			GameServer.Player l_player = TestGame.AddPlayer(l_server);
			TestGame.Start(l_server);
			TestGame.LogIn();
			InAppMoneyWin[] l_products = GameObject.Find("InAppMoneyWinLoader").GetComponents<InAppMoneyWin>();
			Assert.Equal(new[] { "credits_100 100", "credits_500 500", "credits_1200 1200" }, l_products.Select(a_product => a_product.m_app_id + " " + a_product.m_money));

			AchievementsTests.GuiProbe.Draw(() => MEMoney.Instance.OnGUIBuyMoney(new Rect(0, 0, 300, 600)));
			Assert.True(EngineLoop.FindControl("credits_100").Rect.y < EngineLoop.FindControl("credits_500").Rect.y);
			Assert.Equal(100, MEProfile.Money);
			TestGame.Click("credits_500");
			EngineLoop.Frames(2);
			// Without PayNextPurchaseForTest the purchase is not paid, so the money stays at 100
			// after two frames.
			Assert.Equal(100, MEProfile.Money);

			MEInAppPurchase.PayNextPurchaseForTest();
			TestGame.Click("credits_500");
			// 100 + 500 = 600, both on the device and for the server's player, which is read under
			// the server's lock.
			Assert.True(EngineLoop.RunUntil(() => MEProfile.Money == 600));
			lock (l_server)
			{
				Assert.Equal(600, l_player.Money);
			}

			// 600 + 25 = 625, announced in a popup titled Tapjoy.
			TapjoyPlugin.EarnTapPoints(25);
			Assert.True(EngineLoop.RunUntil(() => MEProfile.Money == 625));
			Assert.Equal("Vous avez gagne 25 credits", MEMenu.GetPopup("Tapjoy").text.text);
			// MEAds made again (a scene reload): the points are credited once, by the new one.
			GameObject l_ads = GameObject.Find("MEAds");
			UnityEngine.Object.Instantiate(l_ads);
			UnityEngine.Object.Destroy(l_ads);
			EngineLoop.Frame();
			TapjoyPlugin.EarnTapPoints(25);
			EngineLoop.Frames(3);
			// 625 + 25 = 650; crediting the points twice would have given 675.
			Assert.Equal(650, MEProfile.Money);

			// A guest's paid credits and points are kept on the device.
			MEAbstractConnection.Logout(true);
			MEProfile.Money = 30;
			MEInAppPurchase.PayNextPurchaseForTest();
			TestGame.Click("credits_100");
			TapjoyPlugin.EarnTapPoints(15);
			EngineLoop.Frames(3);
			// After logout, 30 + 100 paid + 15 points = 145, all kept on the device.
			Assert.Equal(145, MEProfile.Money);
		}
		finally
		{
			l_server.Stop();
		}
	}

	[Fact]
	public void BuyListWithoutProducts()
	{
		TestGame.Reset();
		AchievementsTests.GuiProbe.Draw(() => MEMoney.Instance.OnGUIBuyMoney(new Rect(0, 0, 300, 600)));
		// With no products, the buy list shows its empty-list message.
		Assert.NotNull(EngineLoop.FindControl("Aucun produit disponible"));
	}

	[Fact]
	public void BannersPerNetworkChartBoostOnceAndWinMoneyOffers()
	{
		TestGame.Reset();
		// Cleared first, so the first DisplayBanner has no earlier banner to remove.
		MEAds.DeleteBanner();
		MEAds.chartBoostHack = true;
		string[] l_calls = SdkCalls(() =>
		{
			MEAds.DisplayBanner(MEAds.ADS_REGIE_t.ADWHIRL);
			MEAds.DisplayBanner(MEAds.ADS_REGIE_t.FLURRY);
			MEAds.DisplayBanner(MEAds.ADS_REGIE_t.TAPJOY);
			MEAds.DisplayChartBoost(ChartBoost.ChartBoostType.MoreApps);
			MEAds.DisplayChartBoost(ChartBoost.ChartBoostType.Interstitial);
			MEAds.DisplayBanner(MEAds.ADS_REGIE_t.CHARTBOOST);
			MEAds.ShowForWinMoney(MEAds.ADS_REGIE_t.FLURRY);
			MEAds.ShowForWinMoney(MEAds.ADS_REGIE_t.TAPJOY);
			MEAds.DeleteBanner();
		});
		// Each new banner removes the one before it, and the Tapjoy banner is removed by the time
		// the more-apps screen shows. DisplayBanner(CHARTBOOST) and the final DeleteBanner add no
		// line.
		Assert.Equal(new[] {
			"[AdWhirl] CreateBanner",
			"[AdWhirl] DeleteBanner", "[FlurryAppCircle] showAd",
			"[FlurryAppCircle] removeAd", "AndroidJavaObject com.tapjoy.TapjoyPluginActivity.showBannerAd()",
			"AndroidJavaObject com.tapjoy.TapjoyPluginActivity.removeBannerAd()", "[ChartBoost] showMoreApps",
			"[ChartBoost] showInterstitial",
			"[FlurryAppCircle] showFullScreenAd",
			"[TapjoyPlugin] ShowOffers" }, l_calls);
	}

	[Fact]
	public void FlurryEventsForAccountAndPlayedCounts()
	{
		TestGame.Reset();
		MEProfile.Region = "7";
		string[] l_calls = SdkCalls(() =>
		{
			MEAds.CallFlurryAnalyticsFromNbPlayed(0, false);
			MEAds.setBancoValue(4, true);
			MEAds.CallFlurryAnalyticsFromNbPlayed(35, true);
			MEAds.setBancoValue(-1, false);
			MEAds.CallFlurryAnalyticsFromNbPlayed(36, false);
			MEAds.setBancoValue(4, false);
			MEAds.CallFlurryAnalyticsFromNbPlayed(55, false);
			MEAds.setBancoValue(-1, true);
			MEAds.CallFlurryAnalyticsFromNbPlayed(60, true);
			MEAds.setBancoValue(2, true);
			MEAds.CallFlurryAnalyticsFromNbPlayed(110, false);
		});
		// A count of 0 logs COMPTE_CREE; other counts log PARTIE_n. Région and "Joueur payeur=OUI"
		// appear only when the call's flag is true.
		Assert.Equal(new[] {
			"COMPTE_CREE {Région=7}",
			"PARTIE_35 {Région=7, Bingo=3, Joueur payeur=OUI}",
			"PARTIE_36 {Bingo=4, Joueur payeur=NON}",
			"PARTIE_55 {Bingo=2, Joueur payeur=NON}",
			"PARTIE_60 {Région=7, Bingo=5, Joueur payeur=OUI}",
			"PARTIE_110 {Bingo=1, Joueur payeur=NON}" },
			l_calls.Select(a_line => a_line.Replace("[FlurryBinding] logEventWithParameters ", "").Replace(" timed=False", "")));
	}

	[Fact]
	public void FacebookLoginInfosAndPicture()
	{
		TestGame.Reset();
		GUITexture l_picture = new GameObject("Picture").AddComponent<GUITexture>();
		TestFB l_test = new GameObject("TestFB").AddComponent<TestFB>();
		l_test.profilGUITexture = l_picture;
		EngineLoop.Frames(2);
		// The first TestFB sets no picture until its Login button is clicked.
		Assert.Null(l_picture.texture);

		TestGame.Click("Login");
		Assert.NotNull(l_picture.texture);

		UnityEngine.Object.Destroy(l_test.gameObject);
		GUITexture l_again = new GameObject("Picture").AddComponent<GUITexture>();
		new GameObject("TestFB").AddComponent<TestFB>().profilGUITexture = l_again;
		EngineLoop.Frames(2);
		// A second TestFB, made after the first is destroyed, gets its picture within two frames
		// without a click and draws no Login.
		Assert.NotNull(l_again.texture);
		Assert.Null(EngineLoop.FindControl("Login"));
	}
}
