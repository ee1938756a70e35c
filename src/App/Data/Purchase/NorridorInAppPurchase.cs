/*
 * Coordinates store purchases with the game server, using an InAppPurchaseManager on the same
 * object. Purchase loads the shop item list when none is given, asks the store for product data
 * and then starts the store purchase. The completion callback registered in Awake sends the
 * receipt to the server through BuyShopItem. The product is consumed and its receipt removed only
 * after the server answers. Unconsumed store transactions are replayed through the same server
 * path, and results reach callers through the two public Action fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using App.Model;

namespace App.Data.Purchase
{
	[RequireComponent(typeof(InAppPurchaseManager))]
	public class NorridorInAppPurchase : MonoBehaviour
	{
		/// <summary>
		/// Looks up the component once and keeps it in manager. RequireComponent makes Unity add it
		/// alongside this one.
		/// </summary>
		private InAppPurchaseManager IAPManager
		{
			get
			{
				InAppPurchaseManager result = null;
				if ((result = this.manager) == null)
				{
					result = (this.manager = base.GetComponent<InAppPurchaseManager>());
				}
				return result;
			}
		}

		public static NorridorInAppPurchase Instance
		{
			get
			{
				return SingletonHelper<NorridorInAppPurchase>.GetInstance(false, true);
			}
		}

		public bool IsBillingSupported
		{
			get
			{
				return this.IAPManager.IsBillingSupported;
			}
		}

		private void Awake()
		{
			// If DestroyIfAlreadyExists reports a duplicate, this instance stops here, before
			// DontDestroyOnLoad and before registering the store callbacks.
			if (SALib.GameObjectUtil.DestroyIfAlreadyExists<NorridorInAppPurchase>(base.gameObject))
			{
				return;
			}
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			this.IAPManager.RegisterInAppPurchaseCompletedCallback(delegate(ProductPurchaseResponse response)
			{
				this.OnInAppPurchaseCompleted(response);
			});
			this.IAPManager.RegisterProceedNotConsumedPurchasesCallback(delegate(Transaction t)
			{
				this.OnProceedNotConsumedPurchases(t);
			});
		}

		public void GetProductData(List<string> productIdentifiers, Manager.Callback<ProductListResponse> callback)
		{
			this.IAPManager.GetProductData(productIdentifiers, callback);
		}

		public void PurchaseFree(int itemId)
		{
			// Free items skip the store and go straight to the server; success and failure are
			// routed to the two public callbacks.
			NorridorApi.Instance.BuyFreeShopItem(delegate(APIResponse resp)
			{
				if (resp.Success)
				{
					this.buyItemCompletedCallback(new AsyncResult(resp));
				}
				else
				{
					this.errorMessageCallback(new AsyncResult(resp));
				}
			}, itemId, true);
		}

		public void Purchase(string productIdentifier, ShopItemList shopItemList_ = null)
		{
			// A shop list is needed before buying, because OnInAppPurchaseCompleted and
			// BuyShopItem map the store product ID to a shop item through shopItemList.
			if (shopItemList_ == null)
			{
				NorridorApi.Instance.GetShopItemList(delegate(APIResponse ret)
				{
					this.GetShopItemListCallback(ret, productIdentifier);
				}, false, false);
			}
			else
			{
				// A ShopItemList passed in is itself an APIResponse, so it goes through the same
				// handler as a fetched one.
				this.GetShopItemListCallback(shopItemList_, productIdentifier);
			}
		}

		private void GetShopItemListCallback(APIResponse response, string productIdentifier)
		{
			if (response.Success)
			{
				Debug.Log("GetProductData: id=" + productIdentifier);
				// Kept for the store completion callback, which arrives separately and needs this
				// list to find shop_item_id.
				this.shopItemList = (ShopItemList)response;
				List<string> list = new List<string>();
				list.Add(productIdentifier);
				// Product data is requested for this one product, and the store purchase starts
				// only if that request succeeds.
				this.IAPManager.GetProductData(list, delegate(ProductListResponse presp)
				{
					if (presp.Success)
					{
						Debug.Log("GetProductData succeeded. Start Purchase");
						this.IAPManager.Purchase(productIdentifier);
					}
					else
					{
						Debug.LogError("GetProductData failed");
						this.errorMessageCallback(new AsyncResult(ErrorCode.GetProductDataFailed, ErrorHandleType.Interruption, presp.Message));
					}
				});
			}
			else
			{
				Debug.Log("GetShopItemList error: " + response.Message);
				this.errorMessageCallback(new AsyncResult(response));
			}
		}

		private void OnInAppPurchaseCompleted(ProductPurchaseResponse response)
		{
			Debug.Log("***************** OnInAppPurchaseCompleted *********************");
			if (response.Success)
			{
				Transaction transaction = response.transaction;
				Debug.Log(string.Concat(new string[]
				{
					"purchase succeeded:\n  productId: ",
					transaction.ProductId,
					"\n  transactionId: ",
					transaction.TransactionId
				}));
				// The server call starts before the lookup below. BuyShopItem does its own lookup
				// and logs if the product is missing.
				this.BuyShopItem(transaction);
				ShopItem byProductId = this.shopItemList.GetByProductId(transaction.ProductId);
				if (byProductId == null)
				{
					Debug.LogError("OnInAppPurchaseCompleted:Item not found for productId: " + transaction.ProductId);
				}
                else
                {
                    // Fires only when the product is found in shopItemList, with the item price
                    // passed as a string.
                    eeafPlugin.CPA(Norridor.AppConfig.EeafCsid, "2", Session.Uid, byProductId.price.ToString());
                }
			}
			else
			{
				Debug.Log("InAppPurchaseCallback failed: " + response.Message);
				// A cancellation shows a localized message; any other failure passes the store's
				// own message through.
				if (response.Canceled)
				{
					string str = Localization.Get("cancel_purchase");
					this.errorMessageCallback(new AsyncResult(ErrorCode.InAppPurchaseCanceled, ErrorHandleType.Interruption, str));
				}
				else
				{
					this.errorMessageCallback(new AsyncResult(ErrorCode.InAppPurchaseFailed, ErrorHandleType.Interruption, response.Message));
				}
			}
		}

		/// <summary>
		/// Sends the transaction's receipt and signature for the matching shop item. If no item
		/// matches, nothing is sent and the transaction is not consumed here.
		/// </summary>
		private void BuyShopItem(Transaction t)
		{
			ShopItem byProductId = this.shopItemList.GetByProductId(t.ProductId);
			if (byProductId == null)
			{
				Debug.LogError("Item not found for productId: " + t.ProductId);
			}
			else
			{
				int shopItemId = byProductId.shop_item_id;
				NorridorApi.Instance.BuyShopItem(delegate(APIResponse resp)
				{
					this.BuyShopItemCallback(resp, shopItemId, t.TransactionId, t.ProductId);
				}, shopItemId, t.Receipt, t.Signature, true);
			}
		}

		private void BuyShopItemCallback(APIResponse response, int shopItemId, string transactionId, string productId)
		{
			// On success, the product is consumed and the receipt removed before the caller is
			// notified.
			if (response.Success)
			{
				Debug.Log("BuyBuyShopItem succeeded");
				this.IAPManager.ConsumeProduct(productId);
				this.IAPManager.RemoveReceipt(transactionId);
				this.buyItemCompletedCallback(new AsyncResult(response));
			}
			else
			{
				Debug.LogError("BuyCoinCallback failed: " + response.Message);
				// flag decides whether to drop the transaction. Retryable errors,
				// InternalServerError and UnderMaintenance keep the receipt and leave the product
				// unconsumed; any other failure removes and consumes it. For example,
				// UnderMaintenance with a non-retryable handle type still keeps it.
				bool flag = true;
				if (response.ErrorHandleType == ErrorHandleType.Retryable)
				{
					flag = false;
				}
				else if (response.ErrorCode == ErrorCode.InternalServerError || response.ErrorCode == ErrorCode.UnderMaintenance)
				{
					flag = false;
				}
				if (flag)
				{
					this.IAPManager.RemoveReceipt(transactionId);
					this.IAPManager.ConsumeProduct(productId);
				}
				this.errorMessageCallback(new AsyncResult(response));
			}
		}

		public void RetryUnfinishedBuyShopItem(ShopItemList shopItemList_)
		{
		}

		/// <summary>
		/// Requests product data for an empty list and then calls callback whatever the outcome;
		/// the response itself is ignored.
		/// </summary>
		public void RetryConsumeTransactions(Action callback)
		{
			this.IAPManager.GetProductData(new List<string>(), delegate(ProductListResponse p)
			{
				callback();
			});
		}

		private void OnProceedNotConsumedPurchases(Transaction t)
		{
			// shopItemList stays null until a list has been loaded, so an unconsumed transaction
			// fetches one first when it is missing.
			if (this.shopItemList == null)
			{
				NorridorApi.Instance.GetShopItemList(delegate(APIResponse resp)
				{
					if (resp.Success)
					{
						Debug.Log("OnProceedNotConsumedPurchases:GetShopItemList succeeded");
						this.shopItemList = (ShopItemList)resp;
						this.BuyShopItem(t);
					}
					else
					{
						Debug.LogError("OnProceedNotConsumedPurchases:GetShopItemList error: " + resp.Message);
						this.errorMessageCallback(new AsyncResult(resp));
					}
				}, false, false);
			}
			else
			{
				this.BuyShopItem(t);
			}
		}

		/// <summary>
		/// The default empty delegates let each result path invoke these without a null check;
		/// callers replace them to receive results.
		/// </summary>
		public Action<AsyncResult> buyItemCompletedCallback = delegate(AsyncResult a)
		{
		};

		public Action<AsyncResult> errorMessageCallback = delegate(AsyncResult a)
		{
		};

		private InAppPurchaseManager manager;

		/// <summary>
		/// The last shop list loaded; BuyShopItem and OnInAppPurchaseCompleted map product IDs
		/// through it.
		/// </summary>
		private ShopItemList shopItemList;
	}
}
