using System.Collections.Generic;
using ObriTro;

/// <summary>
/// A store purchase waiting for the server's check, kept in the game data until it is processed.
/// </summary>
public class IAPReceiptData
{
    public string productid;
    public string receiptdata;
    public string signature;

    public Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("productid", productid);
        dict.Add("receiptdata", receiptdata);
        dict.Add("signature", signature);
        return dict;
    }

    public void FromDict(DictionaryExtended info)
    {
        productid = info.Get<string>("productid");
        receiptdata = info.Get<string>("receiptdata");
        signature = info.Get<string>("signature");
    }
}
