/*
 * Holds one store payment's fields and converts them to and from a dictionary with matching keys,
 * which AppstoreItem nests under its "PaymentTransaction" key.
 */
using System.Collections.Generic;
using ObriTro;

public sealed class PaymentTransaction
{
	public PaymentTransaction()
	{
		
	}

	/// <summary>
	/// Builds a transaction from a receipt alone; the other strings start empty rather than null
	/// and the state starts at 0.
	/// </summary>
	public PaymentTransaction(string transactionReceipt)
	{
		this.transactionIdentifier = string.Empty;
		this.transactionReceipt = transactionReceipt;
		this.transactionSignature = string.Empty;
		this.transactionDate = string.Empty;
		this.transactionState = 0;
	}

	public PaymentTransaction(DictionaryExtended dict)
	{
		this.transactionIdentifier = dict.Get<string>("transactionIdentifier"); ;
		this.transactionReceipt = dict.Get<string>("transactionReceipt");
		this.transactionSignature = dict.Get<string>("transactionSignature");
		this.transactionDate = dict.Get<string>("transactionDate");
		this.transactionState = dict.Get<int>("transactionState");
	}

	public string transactionIdentifier { set; get; }
	public string transactionReceipt { set; get; }
	public string transactionSignature { set; get; }
	public string transactionDate { set; get; }
	public int transactionState { set; get; }

	/// <summary>
	/// Keys must match those read by the dictionary constructor, or a saved transaction reads back
	/// with missing values.
	/// </summary>
	public Dictionary<string, object> ToDict()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();

		dict.Add("transactionIdentifier", transactionIdentifier);
		dict.Add("transactionReceipt", transactionReceipt);
		dict.Add("transactionSignature", transactionSignature);
		dict.Add("transactionDate", transactionDate);
		dict.Add("transactionState", transactionState);

		return dict;
	}
}
