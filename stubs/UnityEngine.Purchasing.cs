// Stands in for Unity IAP (UnityEngine.Purchasing), the app store: Initialize answers on the next frame with the configured products; a purchase is always declined.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { NonConsumable }
	public enum InitializationFailureReason { }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }

	public interface IPurchasingModule { }

	public interface IExtensionProvider { }

	/// <summary>
	/// Unity's IStoreListener also declares OnInitializeFailed and ProcessPurchase. They are not
	/// part of it here, and this stub never calls them.
	/// </summary>
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public class ProductDefinition
	{
		public string id;
		public ProductType type;
	}

	public class Product
	{
		public ProductDefinition definition;
	}

	public class ProductCollection
	{
		public Product[] all;

		public Product WithID(string id) => all.FirstOrDefault(product => product.definition.id == id);
	}

	public class PurchaseEventArgs { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = new ProductCollection { all = builder.products.Select(definition => new Product { definition = definition }).ToArray() };
			// The store answers later, as the real one does, from an object kept across scenes.
			var store = new GameObject("Store");
			Object.DontDestroyOnLoad(store);
			// The extensions argument is null here, whereas Unity passes a provider.
			store.AddComponent<StoreConnection>().ready = () => listener.OnInitialized(new StoreController(listener, products), null);
		}

		private class StoreConnection : MonoBehaviour
		{
			public Action ready;

			void Update()
			{
				ready();
				Destroy(gameObject);
			}
		}

		private class StoreController : IStoreController
		{
			private readonly IStoreListener listener;

			public StoreController(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; }

			public void InitiatePurchase(string productId)
			{
				listener.OnPurchaseFailed(products.WithID(productId), PurchaseFailureReason.PaymentDeclined);
			}
		}
	}
}
