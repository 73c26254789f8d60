using UnityEngine;

/// <summary>
/// A product sold in-app: known to MEInAppPurchase while enabled, which answers its purchases
/// through these callbacks.
/// </summary>
public abstract class MEInAppBuySystem : MonoBehaviour
{
	public string	m_app_id = string.Empty;

	protected void OnEnable()
	{
		MEInAppPurchase.Register(this);
	}

	protected void OnDisable()
	{
		MEInAppPurchase.Unregister(this);
	}

	public abstract void onPurchasedOK(InAppProductData a_product);
	public abstract void onPurchasedError(InAppProductData a_product);
	public abstract void onPurchasedCancel(InAppProductData a_product);
	public abstract void onRefundOK(InAppProductData a_product);
	public abstract void onVerrifiedSignatureOK(InAppProductData a_product);
}
