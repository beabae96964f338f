/*
 * Keeps the store screen in step with purchase state by listening on the broker for purchase,
 * product-retrieval and store-update messages and forwarding them to the StoreView in viewMain.
 * Product ids that arrive as strings are mapped to StoreProduct values through StoreManager, and
 * localized prices come from InAppManager.
 */
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using System;
//StoreController = StoreView component
public class StoreController : MonoBehaviour
{
	//inspector references
	public StoreView viewMain;

	//private data members
	private CompositeDisposable disposables;

	private void OnEnable()
	{
		//Subscribe for Messages with ids 501, 502 and 504
		disposables = new CompositeDisposable();
		MessageBroker.Default.Receive<MessageBase>()
			.Where(msg => msg.id == MessageData.EVENT_STORE_PRODUCT_PURCHASED)
			.Subscribe(msg => OnMessage(msg))			
			.AddTo(disposables);

		MessageBroker.Default.Receive<MessageBase>()
			.Where(msg => msg.id == MessageData.EVENT_STORE_PRODUCTS_RETRIEVED)
			.Subscribe(msg => OnMessage(msg))			
			.AddTo(disposables);

		MessageBroker.Default.Receive<MessageBase>()
			.Where(msg => msg.id == MessageData.EVENT_UPDATE_STORE)
			.Subscribe(msg => OnMessage(msg))			
			.AddTo(disposables);
	}

	private void OnDisable()
	{
		disposables.Dispose();
	}

	private void OnMessage(MessageBase msg)
	{
		if (msg.id == MessageData.EVENT_STORE_PRODUCT_PURCHASED) {
			StoreProduct product = StoreManager.Instance.GetProductEnum((string)msg.data);
			viewMain.LockPurchase(product);
		}
		if (msg.id == MessageData.EVENT_STORE_PRODUCTS_RETRIEVED) {
			// data must be a List<string> of product ids, and every listed product is locked.
			foreach (string productID in (List<string>)msg.data) {
				StoreProduct product = StoreManager.Instance.GetProductEnum(productID);
				viewMain.LockPurchase(product);				
			}
		}
		if (msg.id == MessageData.EVENT_UPDATE_STORE) {
			// Availability is reset first because it unlocks products that are not owned;
			// DisableStore below must run after it so that a disconnected store stays locked.
			viewMain.SetPurchaseAvailability();
							
			foreach (StoreProduct product in Enum.GetValues(typeof(StoreProduct))) {
				if (product != StoreProduct.None) viewMain.SetLocalPrice(product, InAppManager.Instance.GetLocalizedProductPrice(StoreManager.Instance.GetProductID(product)));
			}

			if (!InAppManager.Instance.IsConnected()) {
				viewMain.DisableStore("StoreUnavailable");
			}

			// Both checks can fire, and the second DisableStore then replaces the warning text
			// with the internet message.
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				viewMain.DisableStore("CheckInternet");
			}			

		}
	}


}
