/*
 * At Start, asks the server for the money products on sale. For each valid product it adds an
 * InAppMoneyWin component to this GameObject with the product id and money amount.
 */
using UnityEngine;

public class InAppMoneyWinLoader : MonoBehaviour
{
    void Start()
    {
        loadPaymentMoneyData();
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    private void loadPaymentMoneyData()
    {
        // Récupération de la liste des articles virtuels
        MEServerDialog.Instance.computeCommand("get_amount_payment", loadPaymentMoneyDataCallback);
    }
    private void loadPaymentMoneyDataCallback(MEHttpConnection a_conn)
    {
        // Nothing is added when the connection is null, or the result is empty or equals
        // internal_error.
        if (a_conn == null || a_conn.m_result == "internal_error" || a_conn.m_result == string.Empty)
        {
            return;
        }

        // Records are separated by character code 2, and each record's id and amount by code 1. A
        // record with fewer than two fields or an empty field is skipped. For example, id<1>150.7
        // gives 150, because the parsed float is truncated.
        string[] articleList = a_conn.m_result.Split((char)2);      

        for (int i = 0; i < articleList.Length; i++)
        {
            string[] archicleData = articleList[i].Split(new char[] { (char)1 });
            if (archicleData.Length < 2 ||
                archicleData[0].Length <= 0 ||
                archicleData[1].Length <= 0)
            {
                MEConsole.Log("product_data continue", true);
                continue;
            }

            InAppMoneyWin l_InAppMoneyWin = gameObject.AddComponent<InAppMoneyWin>();
            l_InAppMoneyWin.m_app_id = archicleData[0];
            l_InAppMoneyWin.m_money = (int)(float.Parse(archicleData[1]));
            MEConsole.Log("product_data " + l_InAppMoneyWin.m_app_id + " " + l_InAppMoneyWin.m_money, true);
        }
    }

}
