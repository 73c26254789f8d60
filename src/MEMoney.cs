/*
 * Keeps the player's credit balance in step between the local profile and the server. In guest
 * mode, spending changes MEProfile.Money directly and saves it. Otherwise each change is sent as a
 * server command, and the reply reaches onUpdateMoney, which writes the returned balance into the
 * profile and saves it. OnGUIBuyMoney draws one buy button for each in-app product.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class MECreditsPrice
{
	public int credits; 
	public int price;
}

public class MEMoney : MonoBehaviour
{
	#region Fields
	protected static MEMoney		m_instance						= null;
	#endregion

	////////////////////
	// ACCESSORS
	////////////////////
	#region Accessors
	public static MEMoney Instance
	{
		get	
		{
			// Reuses a component already on the MEngine object and adds a new one only when none
			// is found.
			if (m_instance == null)
			{
				m_instance = MEngine.Instance.GetComponent<MEMoney>();
			}
			if (m_instance == null)
			{
				m_instance = MEngine.Instance.gameObject.AddComponent<MEMoney>();
			}
			return m_instance;
		}
	}
	#endregion

	////////////////////
	// PUBLIC METHODS
	////////////////////

	void OnEnable()
	{
		// Only the first enabled instance is kept; later ones do not replace it.
		if (m_instance == null)
		{
			m_instance = this;
		}
	}

	public void	updateMoney ()
	{
		if (!Main1000e.m_guestMode)
		{
			MEServerDialog.Instance.computeCommand("get_money", onUpdateMoney);
		}
	}

	public void spendMoney (int a_value)
	{
		if (Main1000e.m_guestMode)
		{
			MEProfile.Money -= a_value;
			MEProfile.Save ();
		}
		else
		{
			Dictionary<string,string>	l_params = new Dictionary<string, string>();
			l_params.Add ("spend", a_value.ToString());
			MEServerDialog.Instance.computeCommand("spend_money", spendMoneyCB, l_params);
		}
	}

	public void onBuyMoney (MEHttpConnection a_conn_return)
	{
		MELogs.Log ("APPIN_PURCHASE_BUYCREDITS");
		onUpdateMoney(a_conn_return);
	}

	public void onUpdateMoney(MEHttpConnection a_conn_return)
	{
		// An empty result or a non-empty connection error leaves the stored balance untouched.
		if (a_conn_return.m_result != string.Empty)
		{
			if (a_conn_return.connexionError == null || a_conn_return.connexionError == string.Empty)
			{
				int		new_val = 0;
				try
				{
					new_val = int.Parse (a_conn_return.m_result);
				}
				catch(Exception e)
				{
					// After a parse failure new_val is still 0, so the balance is set to 0 and
					// saved.
					MEConsole.Log ("wrong_value" + e.ToString());
				}
				MEProfile.Money = new_val;
				MEProfile.Save ();
			}
		}
	}

	public void	spendMoneyCB (MEHttpConnection a_connexion)
	{
		// The spend reply itself is not read; a fresh get_money request supplies the new balance.
		updateMoney ();
	}

	public void CancelLastBuy (int a_value)
	{
		MEConsole.Log ("Error detected, canceling last spend_money action", true);

		Dictionary<string,string>	l_params = new Dictionary<string, string>();
		l_params.Add ("value", a_value.ToString());
		MEServerDialog.Instance.computeCommand ("cancel_spend_money", onUpdateMoney, l_params);
	}

	public static int getMoney()
	{
		return MEProfile.Money;
	}
	
	public static string getMoneyWithSuffix(string a_sufix)
	{
		return MEProfile.Money.ToString() + " " + a_sufix;
	}

	public void AddMoney(int a_value, bool a_guestMode=false)
	{
		// Guest mode comes from the argument here, not from Main1000e.m_guestMode as in
		// spendMoney.
		if (a_guestMode)
		{
			MEProfile.Money += a_value;
			MEProfile.Save ();
		}
		else
		{
			Dictionary<string,string>	l_params = new Dictionary<string, string>();
			l_params.Add("value", a_value.ToString());

			// The reply goes through onBuyMoney, so every server-side add is also logged as a
			// credit purchase before the balance update.
			MEServerDialog.Instance.computeCommand("add_money", onBuyMoney, l_params);
		}
	}

	public Rect OnGUIBuyMoney (Rect a_rect)
	{
		Rect	local_rect = new Rect(0,0,a_rect.width,90);
		GUIStyle	buttonBuyMoneyStyle = MEMenu.GUISkin.GetStyle("Money_BuyButton");
		GUIStyle	buttonPriceStyle = MEMenu.GUISkin.GetStyle("Money_Price");

		if (buttonBuyMoneyStyle.normal.background != null)
		{
			// Scales the row height to keep the button texture's aspect ratio: a 400-wide rect
			// with a 200x100 texture gives 400*100/200 = 200.
			local_rect.height = (local_rect.width * buttonBuyMoneyStyle.normal.background.height) / buttonBuyMoneyStyle.normal.background.width;
		}

		List<InAppProductData>		datas = MEInAppPurchase.getPaymentsDatas();

		if (datas == null || datas.Count == 0)
		{
			GUI.Label(local_rect, "Aucun produit disponible", buttonBuyMoneyStyle);
		}
		else
		{
			foreach(InAppProductData data in datas)
			{
				// A press while MEInput reports dragging starts no purchase.
				if (GUI.Button (local_rect, new GUIContent(data.m_name), buttonBuyMoneyStyle) && !MEInput.IsDragging)
				{
					MEInAppPurchase.purchase (data.m_product_id);
				}
				GUI.Label (local_rect, data.m_price + " €", buttonPriceStyle);

				// Rows stack with a 10-unit gap, and the final y becomes the returned height, so
				// three 90-high rows give 3*(90+10) = 300. With no products, y stays 0.
				local_rect.y += local_rect.height + 10;
			}
		}

		a_rect.height = local_rect.y;
		return a_rect;
	}
}
