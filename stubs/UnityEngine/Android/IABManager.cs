// Stands in for the Java billing plug-in com.android.iab.unity.IABManager (the Google Play store), answering
// InAppPurchaseManager. Purchases stay in force: it answers unpaid (purchase fails, restore finds nothing)
// unless the host's own call sets Paid or PaidProducts.
using System;
using System.Collections.Generic;

namespace UnityEngine.Android
{
	[JavaClass("com.android.iab.unity.IABManager")]
	public class IABManager
	{
		public const string TargetObject = "InAppPurchaseManager";
		public const string DefaultLocale = "zh_HK";
		public const string DefaultCurrency = "HKD";
		public const string DefaultProductPrice = "38.00";

		/// <summary>The store's locale, as in "zh_HK".</summary>
		public static string Locale = DefaultLocale;
		/// <summary>The store's currency code, as in "HKD".</summary>
		public static string Currency = DefaultCurrency;
		/// <summary>The price of a product not in Prices: a plain number, as the app parses it.</summary>
		public static string DefaultPrice = DefaultProductPrice;
		/// <summary>Prices by product id.</summary>
		public static Dictionary<string, string> Prices = new Dictionary<string, string>();
		/// <summary>When true every purchase is paid.</summary>
		public static bool Paid;
		/// <summary>Products the account pays for: purchases of these are paid and restore finds them.</summary>
		public static HashSet<string> PaidProducts = new HashSet<string>();
		/// <summary>Receipts of the products owned, by product id: filled by paid purchases and restores.</summary>
		public static Dictionary<string, string> Owned = new Dictionary<string, string>();

		/// <summary>Puts the store back to unpaid, nothing owned, default locale, currency and prices.</summary>
		public static void Reset()
		{
			Locale = DefaultLocale;
			Currency = DefaultCurrency;
			DefaultPrice = DefaultProductPrice;
			Prices = new Dictionary<string, string>();
			Paid = false;
			PaidProducts = new HashSet<string>();
			Owned = new Dictionary<string, string>();
		}

		private static IABManager shared;

		public static IABManager instance(object activity)
		{
			if (shared == null)
			{
				shared = new IABManager();
			}
			return shared;
		}

		private readonly List<string> items = new List<string>();

		public void addItem(string productId)
		{
			if (!items.Contains(productId))
			{
				items.Add(productId);
			}
		}

		/// <summary>
		/// Answers didLoadInformationData for each product added,
		/// "pid:ID|title:ID|desc:ID|price:38.00|locale:zh_HK@currency=HKD", then didLoadInformationSuccess "1".
		/// </summary>
		public void getProductList(string type)
		{
			foreach (string id in items)
			{
				string price;
				if (!Prices.TryGetValue(id, out price))
				{
					price = DefaultPrice;
				}
				Send("didLoadInformationData",
					"pid:" + id + "|title:" + id + "|desc:" + id + "|price:" + price +
					"|locale:" + Locale + "@currency=" + Currency);
			}
			Send("didLoadInformationSuccess", "1");
		}

		/// <summary>Seconds the store's purchase dialog is open before the answer comes.</summary>
		public const float PurchaseDialogSeconds = 1f;

		/// <summary>
		/// Answers after the store's purchase dialog (PurchaseDialogSeconds). Unpaid: didPurchaseProductFailedWithError
		/// with the product id. Paid: didPurchaseProductSuccess with the receipt. Already owned:
		/// didPurchaseProductFailedWithError "Restore", as the store says so.
		/// </summary>
		public void purchaseItem(string productId)
		{
			if (Owned.ContainsKey(productId))
			{
				Host.Later(PurchaseDialogSeconds, () => Send("didPurchaseProductFailedWithError", "Restore"));
			}
			else if (Paid || PaidProducts.Contains(productId))
			{
				string receipt = Own(productId);
				Host.Later(PurchaseDialogSeconds, () => Send("didPurchaseProductSuccess", receipt));
			}
			else
			{
				Host.Later(PurchaseDialogSeconds, () => Send("didPurchaseProductFailedWithError", productId));
			}
		}

		public void restorePurchase()
		{
			Restore();
		}

		public void restorePurchase(string type)
		{
			Restore();
		}

		/// <summary>
		/// didRestoreProductSuccess with the receipt of each product owned or paid for, then
		/// didRestoreProductFinished with their count ("0" when nothing is found).
		/// </summary>
		private void Restore()
		{
			List<string> ids = new List<string>(Owned.Keys);
			foreach (string id in PaidProducts)
			{
				if (!ids.Contains(id))
				{
					ids.Add(id);
				}
			}
			ids.Sort(StringComparer.Ordinal);
			foreach (string id in ids)
			{
				Send("didRestoreProductSuccess", Own(id));
			}
			Send("didRestoreProductFinished", ids.Count.ToString());
		}

		/// <summary>
		/// The receipt of a product, made once and kept: the store's purchase data,
		/// {"orderId":"STANDIN.<32 hex>","productId":"ID","purchaseState":0,"purchaseToken":"<32 hex>"}.
		/// </summary>
		private static string Own(string productId)
		{
			string receipt;
			if (!Owned.TryGetValue(productId, out receipt))
			{
				receipt = "{\"orderId\":\"STANDIN." + Guid.NewGuid().ToString("N") + "\",\"productId\":\"" + productId +
					"\",\"purchaseState\":0,\"purchaseToken\":\"" + Guid.NewGuid().ToString("N") + "\"}";
				Owned[productId] = receipt;
			}
			return receipt;
		}

		private static void Send(string method, string message)
		{
			UnityPlayer.UnitySendMessage(TargetObject, method, message);
		}
	}
}
