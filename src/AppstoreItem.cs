/*
 * Holds one store product with its purchase data and converts it to and from a string-keyed
 * dictionary. The dictionary constructor and ToDict use the same keys, with ID stored under "_id",
 * so reading back a ToDict result restores every field except the localized title, description and
 * price string, which neither side touches. A nested PaymentTransaction is written as its own
 * dictionary only when set, and reading sets it to null when that key holds no dictionary.
 */
using System;
using System.Collections.Generic;
using ObriTro;

public sealed class AppstoreItem
{
	public AppstoreItem()
	{
		
	}

	public AppstoreItem(int id, int productType, string productId,
		string itemId, string price, Consumable consumable,
		PaymentTransaction transaction = null, string token = "", string userId = "")
	{
		this.ID = id;
		this.itemId = itemId;
		this.productId = productId;
		this.productType = productType;
		float priceFloat;
		// Strips a dollar sign before parsing, so "$4.99" becomes 4.99f; a string that still does
		// not parse leaves priceFloat, and so price, at 0.
		float.TryParse(price.Replace("$", string.Empty), out priceFloat);
		this.price = priceFloat;
		// The enum is kept as its int value, the form ToDict writes and the dictionary constructor
		// reads back.
		this.consumable = (int)consumable;
		this.PaymentTransaction = transaction;
		this.token = token;
		this.userId = userId;
	}

	public AppstoreItem(DictionaryExtended dict)
	{
		this.ID = dict.Get<int>("_id");
		this.itemId = dict.Get<string>("itemId");
		this.productId = dict.Get<string>("productId");
		this.productType = dict.Get<int>("productType");
		this.consumable = dict.Get<int>("consumable");
		// Reads through object and Convert.ToSingle so a price stored as float, double or int all
		// become a float.
		this.price = Convert.ToSingle(dict.Get<object>("price"));
		this.token = dict.Get<string>("token");
		this.userId = dict.Get<string>("userId");
		this.currency = dict.Get<string>("currency");
		this.locale = dict.Get<string>("locale");

		Dictionary<string, object> tempDict = dict.Get<Dictionary<string, object>>("PaymentTransaction");
		if(tempDict != null) {
			this.PaymentTransaction =  new PaymentTransaction(new DictionaryExtended(tempDict));
		}else {
			this.PaymentTransaction = null;
		}
	}

	public int ID { set; get; }
	public string localizedTitle { set; get; }
	public string localizedDescription { set; get; }
	public string localizedPriceString { set; get; }
	public string currency { set; get; }
	public string locale { set; get; }
	public float price { set; get; }
	public string itemId { set; get; }
	public string productId { set; get; }
	public int productType { set; get; } //1 or 2 - product types
	public int consumable { set; get; } 		//-1 or 0 or 1 consumable

	public PaymentTransaction PaymentTransaction { set; get; }

	public string token { set; get; }
	public string userId { set; get; }

	public override string ToString()
	{
		return string.Format("[AppstoreItem: localizedTitle={0}, localizedDescription={1}, localizedPriceString={2}, currency={3}, locale={4}, price={5}, itemId={6}, productId={7}, productType={8}, consumable={9}, PaymentTransaction={10}, token={11}, userId={12}]", localizedTitle, localizedDescription, localizedPriceString, currency, locale, price, itemId, productId, productType, consumable, PaymentTransaction, token, userId);
	}

	public Dictionary<string, object> ToDict()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();

		dict.Add("_id", ID);
		dict.Add("itemId", itemId);
		dict.Add("productId", productId);
		dict.Add("productType", productType);
		dict.Add("price", price);
		dict.Add("consumable", consumable);
		dict.Add("token", token);
		dict.Add("userId", userId);
		dict.Add("currency", currency);
		dict.Add("locale", locale);

		if(PaymentTransaction != null) {
			dict.Add("PaymentTransaction", PaymentTransaction.ToDict());
		}

		return dict;
	}
}
