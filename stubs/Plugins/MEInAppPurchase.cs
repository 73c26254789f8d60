// Stand-in for the in-app billing plug-in (MEInAppPurchase): no store; every purchase answers unpaid unless a test asks for a paid answer.
using System.Collections.Generic;
using UnityEngine;

public class InAppProductData
{
	public string m_product_id;
	public string m_name;
	/// <summary>The store's price; there is no store here, so it stays empty.</summary>
	public string m_price = string.Empty;

	public InAppProductData(MEInAppBuySystem a_system)
	{
		m_product_id = a_system.m_app_id;
		m_name = a_system.m_app_id;
	}
}

public static class MEInAppPurchase
{
	private static List<MEInAppBuySystem> m_buySystems = new List<MEInAppBuySystem>();
	private static bool m_payNextPurchase = false;

	public static void Register(MEInAppBuySystem a_system)
	{
		if (!m_buySystems.Contains(a_system))
		{
			m_buySystems.Add(a_system);
		}
	}

	public static void Unregister(MEInAppBuySystem a_system)
	{
		m_buySystems.Remove(a_system);
	}

	public static List<InAppProductData> getPaymentsDatas()
	{
		List<InAppProductData> l_datas = new List<InAppProductData>();
		foreach (MEInAppBuySystem l_system in m_buySystems)
		{
			l_datas.Add(new InAppProductData(l_system));
		}
		return l_datas;
	}

	public static void purchase(string a_productId)
	{
		MEInAppBuySystem l_system = m_buySystems.Find(a_system => a_system.m_app_id == a_productId);
		if (l_system == null)
		{
			Debug.Log("[MEInAppPurchase] purchase " + a_productId + ": unknown product");
			return;
		}

		bool l_paid = m_payNextPurchase;
		m_payNextPurchase = false;
		Debug.Log("[MEInAppPurchase] purchase " + a_productId + (l_paid ? ": paid" : ": unpaid"));
		if (l_paid)
		{
			l_system.onPurchasedOK(new InAppProductData(l_system));
		}
		else
		{
			l_system.onPurchasedCancel(new InAppProductData(l_system));
		}
	}

	/// <summary>For tests only: the next purchase answers paid (once).</summary>
	public static void PayNextPurchaseForTest()
	{
		m_payNextPurchase = true;
	}
}
