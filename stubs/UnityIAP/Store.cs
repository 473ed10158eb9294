// Stand-in for Unity IAP (UnityEngine.Purchasing): the store controller, its extensions and the frame clock that delivers the store's answers on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	internal class StoreController : IStoreController
	{
		readonly IStoreListener listener;
		readonly ProductCollection collection;
		Product pending;
		int transactions;

		internal StoreController(IStoreListener listener, List<ProductDefinition> definitions)
		{
			this.listener = listener;
			List<Product> list = new List<Product>();
			foreach (ProductDefinition definition in definitions)
			{
				// The metadata that Unity IAP's own fake store gives when no real store is reachable.
				list.Add(new Product(definition, new ProductMetadata("$0.01", "Fake description for " + definition.id)));
			}
			collection = new ProductCollection(list);
		}

		public ProductCollection products
		{
			get { return collection; }
		}

		public void InitiatePurchase(Product product)
		{
			if (product == null)
			{
				Debug.Log("[UnityIAP] purchase of a null product refused");
				Engine.Later(1, () => listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable));
				return;
			}
			if (pending != null)
			{
				Debug.Log("[UnityIAP] purchase of " + product.definition.id + " refused, " + pending.definition.id + " is still pending");
				Engine.Later(1, () => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
				return;
			}
			pending = product;
			bool paid = UnityPurchasing.TestPaysNextPurchase;
			UnityPurchasing.TestPaysNextPurchase = false;
			Debug.Log("[UnityIAP] purchase of " + product.definition.id + " started");
			Engine.Later(1, () =>
			{
				pending = null;
				if (!paid)
				{
					Debug.Log("[UnityIAP] purchase of " + product.definition.id + " failed, payment declined");
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				transactions++;
				string transactionId = "standin-" + transactions;
				product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
				Debug.Log("[UnityIAP] purchase of " + product.definition.id + " paid (transaction " + transactionId + ")");
				PurchaseProcessingResult result = listener.ProcessPurchase(new PurchaseEventArgs(product));
				Debug.Log("[UnityIAP] purchase of " + product.definition.id + " processed: " + result);
			});
		}
	}

	internal class ExtensionProvider : IExtensionProvider
	{
		readonly AppleExtensions apple = new AppleExtensions();

		public T GetExtension<T>()
		{
			if (apple is T)
			{
				return (T)(object)apple;
			}
			return default(T);
		}

		class AppleExtensions : IAppleExtensions
		{
			public void RestoreTransactions(Action<bool> callback)
			{
				Debug.Log("[UnityIAP] restoring transactions");
				Engine.Later(1, () =>
				{
					Debug.Log("[UnityIAP] restore finished, nothing to restore");
					if (callback != null)
					{
						callback(true);
					}
				});
			}
		}
	}

}
