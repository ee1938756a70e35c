using UnityEngine;
using SALib;
using App.Data;
using App.Data.Purchase;
using App.Model;
using App.Widget;

/// <summary>
/// Shop popup: lists the items of one shop and buys one, a free item from the server, a paid one
/// through billing. Purchase results are handled only while the popup is shown; a completed
/// purchase sends OnBuyItemFinished to sceenController.
/// </summary>
public class PopupController_shop : PopupController<PopupController_shop>
{
	public UIGrid grid;
	public GameObject shopItemPrefab;

	private kItemKind itemKind;
	private ShopItemList shopItemList;

	void OnEnable()
	{
		NorridorInAppPurchase purchase = NorridorInAppPurchase.Instance;
		if (purchase != null)
		{
			purchase.buyItemCompletedCallback += OnBuyItemCompleted;
			purchase.errorMessageCallback += OnBuyItemError;
		}
	}

	void OnDisable()
	{
		NorridorInAppPurchase purchase = NorridorInAppPurchase.Instance;
		if (purchase != null)
		{
			purchase.buyItemCompletedCallback -= OnBuyItemCompleted;
			purchase.errorMessageCallback -= OnBuyItemError;
		}
	}

	public void Show(kItemKind kind)
	{
		gameObject.SetActive(true);
		SetUpDisp(kind);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	// Sent by ChangeOverlay_shop once it has opened the popup.
	public void SetUpDisp(kItemKind kind)
	{
		itemKind = kind;
		NorridorApi.Instance.GetShopItemList(GetShopItemListCallback, false);
	}

	private void GetShopItemListCallback(APIResponse response)
	{
		Loading.Close();
		if (!ValidateResponse(response))
		{
			return;
		}
		shopItemList = (ShopItemList)response;

		ShopItem.ShopId shopId = ShopItem.ShopId.Cherry;
		if (itemKind == kItemKind.MiracleFruit)
		{
			shopId = ShopItem.ShopId.MiracleFruits;
		}
		else if (itemKind == kItemKind.StarFruit)
		{
			shopId = ShopItem.ShopId.StarFruits;
		}

		grid.transform.RemoveChildren();
		foreach (ShopItem item in shopItemList.SelectByShop(shopId))
		{
			GameObject go = (GameObject)Instantiate(shopItemPrefab);
			go.GetComponent<ShopItemView>().Initialize(item, Buy);
			grid.transform.AddChild(go);
		}
		grid.Reposition();
	}

	private void Buy(ShopItem item)
	{
		if (item.price == 0)
		{
			NorridorInAppPurchase.Instance.PurchaseFree(item.shop_item_id);
		}
		else
		{
			NorridorInAppPurchase.Instance.Purchase(item.product_id, shopItemList);
		}
	}

	private void OnBuyItemCompleted(AsyncResult result)
	{
		Loading.Close();
		sceenController.SendMessage("OnBuyItemFinished", SendMessageOptions.DontRequireReceiver);
	}

	private void OnBuyItemError(AsyncResult result)
	{
		Loading.Close();
		ShowErrorMessageBox(result);
	}
}
