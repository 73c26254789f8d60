using UnityEngine;
using System.Xml.Serialization;

public class InAppPurchase : MonoBehaviour
{
    protected string m_id;

#if UNITY_IPHONE
    
    private void succesfullTransactionCallback(string message) { MEConsole.Log("call succesfullTransactionCallback"+message, true); }
    private void successfullRestoreCallback(string message) { MEConsole.Log("call successfullRestoreCallback"+message, true); }
    private void errorTransactionCallback(string message) { MEConsole.Log("call errorTransactionCallback"+message, true); }
    private void cancelTransactionCallback(string message) { MEConsole.Log("call cancelTransactionCallback"+message, true); }
    private void abortedTransactionCallback(string message) { MEConsole.Log("call abortedTransactionCallback"+message, true); }
    private void cannotMakePaymentCallback(string message) { MEConsole.Log("call cannotMakePaymentCallback"+message, true); }
    private void noValidProductsCallback(string message) { MEConsole.Log("call noValidProductsCallback"+message, true); }
    private void validProductsCallback(string message) { MEConsole.Log("call validProductsCallback"+message, true); }
    
#endif

}
