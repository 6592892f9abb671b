// Stand-in for the Prime31 Google in-app billing plug-in (not rebuilt): every purchase answers
// unpaid (purchase failed). Only a test's own call to AnswerPaidForTest makes it answer paid.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
		public string orderId;
		public string originalJson;
		public string signature;
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
	}

	public static class GoogleIABManager
	{
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;

		internal static void Answer(string sku, bool paid)
		{
			if (paid)
			{
				GooglePurchase purchase = new GooglePurchase();
				purchase.productId = sku;
				purchase.orderId = "order-" + sku;
				purchase.originalJson = "{\"productId\":\"" + sku + "\"}";
				purchase.signature = string.Empty;
				if (purchaseSucceededEvent != null)
				{
					purchaseSucceededEvent(purchase);
				}
			}
			else if (purchaseFailedEvent != null)
			{
				purchaseFailedEvent("Purchase not paid", 1);
			}
		}
	}

	public static class GoogleIAB
	{
		private static bool _paid;

		/// <summary>Products consumed after a verified payment, in order.</summary>
		public static readonly List<string> consumed = new List<string>();

		/// <summary>For tests only: the next purchases answer paid.</summary>
		public static void AnswerPaidForTest(bool paid)
		{
			_paid = paid;
		}

		public static void purchaseProduct(string sku)
		{
			GoogleIABManager.Answer(sku, _paid);
		}

		public static void consumeProduct(string sku)
		{
			consumed.Add(sku);
		}
	}
}
