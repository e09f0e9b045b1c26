// Stand-in for Prime31's Google in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). Billing is supported and answers unpaid: a purchase fails unless a test sets
// `paid`; a paid purchase is owned until consumed. Answers go to the GoogleIABManager object by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
		public string originalJson;
		public string signature;
	}

	public class GoogleSkuInfo
	{
		public string productId;
	}

	public static class GoogleIAB
	{
		/// <summary>Host side: only a test sets this; purchases fail while it is false.</summary>
		public static bool paid;

		static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();

		/// <summary>
		/// publicKey is ignored here; the real plug-in uses it to verify purchase signatures.
		/// </summary>
		public static void init(string publicKey)
		{
			Receiver.Send<GoogleIABManager>("billingSupported", string.Empty);
		}

		public static void queryInventory(string[] skus)
		{
			Receiver.Send<GoogleIABManager>("queryInventorySucceeded", JsonConvert.SerializeObject(new
			{
				purchases = owned.Values.ToList(),
				skus = skus.Select(s => new GoogleSkuInfo { productId = s }).ToList(),
			}));
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			if (!paid)
			{
				Receiver.Send<GoogleIABManager>("purchaseFailed", JsonConvert.SerializeObject(new { result = "Purchase not paid: " + sku, response = 1 }));
				return;
			}
			GooglePurchase purchase = new GooglePurchase { productId = sku };
			purchase.originalJson = JsonConvert.SerializeObject(new { productId = sku, purchaseToken = Guid.NewGuid().ToString("N"), developerPayload });
			// A plain hash of originalJson, not a signature from Google Play, so it fails
			// verification against the app's public key.
			purchase.signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(purchase.originalJson)));
			owned[sku] = purchase;
			Receiver.Send<GoogleIABManager>("purchaseSucceeded", JsonConvert.SerializeObject(purchase));
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase purchase;
			if (owned.TryGetValue(sku, out purchase) && owned.Remove(sku))
				Receiver.Send<GoogleIABManager>("consumePurchaseSucceeded", JsonConvert.SerializeObject(purchase));
			else
				Receiver.Send<GoogleIABManager>("consumePurchaseFailed", "Item not owned: " + sku);
		}
	}

	public class GoogleIABManager : MonoBehaviour
	{
		class Inventory { public List<GooglePurchase> purchases; public List<GoogleSkuInfo> skus; }
		class Failure { public string result; public int response; }

		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		public void billingSupported(string empty)
		{
			if (billingSupportedEvent != null) billingSupportedEvent();
		}

		public void queryInventorySucceeded(string json)
		{
			Inventory inventory = JsonConvert.DeserializeObject<Inventory>(json);
			if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory.purchases, inventory.skus);
		}

		public void purchaseSucceeded(string json)
		{
			if (purchaseSucceededEvent != null) purchaseSucceededEvent(JsonConvert.DeserializeObject<GooglePurchase>(json));
		}

		public void purchaseFailed(string json)
		{
			Failure failure = JsonConvert.DeserializeObject<Failure>(json);
			if (purchaseFailedEvent != null) purchaseFailedEvent(failure.result, failure.response);
		}

		public void consumePurchaseSucceeded(string json)
		{
			if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(JsonConvert.DeserializeObject<GooglePurchase>(json));
		}

		public void consumePurchaseFailed(string error)
		{
			if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
		}
	}
}
