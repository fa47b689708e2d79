using System;
using RSG;
using UnityEngine.Purchasing;

/// <summary>
/// The game's link to the app store, which sells one product: the full game.
/// </summary>
public class StoreListener : IStoreListener
{
	private const string FullGameProductId = "full_game";

	private static StoreListener listener;
	private static Promise<StoreListener> initialization;

	public IStoreController controller;

	private Action<Exception> purchaseCallback;

	/// <summary>
	/// Resolved once the store has initialised; the first use starts it.
	/// </summary>
	public static IPromise<StoreListener> instance
	{
		get
		{
			if (initialization == null)
			{
				initialization = new Promise<StoreListener>();
				listener = new StoreListener();
				var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
				builder.AddProduct(FullGameProductId, ProductType.NonConsumable);
				UnityPurchasing.Initialize(listener, builder);
			}
			return initialization;
		}
	}

	public static bool isInitialized()
	{
		return listener != null && listener.controller != null;
	}

	/// <summary>
	/// Buys the full game; the callback gets null once it is paid, else the error.
	/// </summary>
	public static void DoPurchase(Action<Exception> callback)
	{
		if (!isInitialized())
		{
			callback(new Exception("the store is not initialized"));
			return;
		}
		listener.purchaseCallback = callback;
		listener.controller.InitiatePurchase(FullGameProductId);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;
		initialization.Resolve(this);
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		initialization.Reject(new Exception("store initialization failed: " + error));
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		GameData.saveGamePurchased(true);
		AnswerPurchase(null);
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		AnswerPurchase(new Exception("purchase failed: " + reason));
	}

	private void AnswerPurchase(Exception error)
	{
		var callback = purchaseCallback;
		purchaseCallback = null;
		if (callback != null) callback(error);
	}
}
