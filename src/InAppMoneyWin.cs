/*
 * On a successful purchase, adds m_money to the player's money through MEMoney, passing the
 * guest-mode flag. The other purchase callbacks do nothing.
 */
using UnityEngine;

[System.Serializable]
public class InAppMoneyWin : MEInAppBuySystem
{
    [ExecuteInEditMode]
    public int m_money = 0;

    public override void onPurchasedOK(InAppProductData a_product)
    {
        // m_money is filled in by InAppMoneyWinLoader from the server's product list.
        MEMoney.Instance.AddMoney(m_money, Main1000e.m_guestMode);
    }

    public override void onPurchasedError(InAppProductData a_product)
    {
    }
    
    public override void onPurchasedCancel(InAppProductData a_product)
    {
    }

    public override void onRefundOK(InAppProductData a_product)
    {
    }

    public override void onVerrifiedSignatureOK(InAppProductData a_product)
    {
    }
}
