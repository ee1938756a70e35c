using UnityEngine;
using App.Data;
using App.Data.Purchase;
using App.Widget;

/// <summary>
/// Builders of the parts every scene shares: the loading overlay, the message box, the services,
/// the shop popup and the prefabs they use.
/// </summary>
public static partial class Startup
{
	/// <summary>
	/// Registers Prefabs/AudioSource (the shared sound player) and Prefabs/ShopItemView.
	/// </summary>
	private static void RegisterCommonPrefabs()
	{
		Resources.RegisterPrefab("Prefabs/AudioSource", () =>
		{
			GameObject go = new GameObject("AudioSource");
			AudioSourceManage manage = go.AddComponent<AudioSourceManage>();
			manage.bgmAudioSource = CommonParts.Child(go, "BGM").AddComponent<AudioSource>();
			manage.bgmAudioSource.loop = true;
			manage.bgmAudioSource.clip = new AudioClip { name = "bgm" };
			manage.seAudioSource = CommonParts.Child(go, "SE").AddComponent<AudioSource>();
			manage.seAudioSource.clip = new AudioClip { name = "button" };
			return go;
		});
		Resources.RegisterPrefab("Prefabs/ShopItemView", () =>
		{
			GameObject go = new GameObject("ShopItem");
			ShopItemView view = go.AddComponent<ShopItemView>();
			view.title = CommonParts.Label(go, "Title", string.Empty);
			view.price = CommonParts.Label(go, "Price", string.Empty);
			CommonParts.Button(go, "Buy", "購入", view, "OnBuy");
			return go;
		});
	}

	/// <summary>
	/// Every scene's parts: loading overlay, message box (a MessageBoxEx: it also shows START), API
	/// client, bundle loader, and the services kept across scenes unless a previous scene made them.
	/// </summary>
	internal static void AddCommon()
	{
		GameObject loading = new GameObject("Loading");
		loading.AddComponent<Loading>();
		CommonParts.Label(loading, "Label", "Now Loading");
		LoadingTween tween = loading.AddComponent<LoadingTween>();
		tween.dotObjects = new GameObject[3];
		for (int i = 0; i < tween.dotObjects.Length; i++)
		{
			tween.dotObjects[i] = CommonParts.Label(loading, "Dot" + (i + 1), "・").gameObject;
		}
		loading.SetActive(false);

		GameObject boxObject = new GameObject("MessageBox");
		MessageBoxEx box = boxObject.AddComponent<MessageBoxEx>();
		box.messageLabel = CommonParts.Label(boxObject, "Message", string.Empty);
		box.okButton = CommonParts.Button(boxObject, "OK", "OK", box, "OnOk");
		box.centerButtonLabel = box.okButton.GetComponentInChildren<UILabel>();
		box.yesButton = CommonParts.Button(boxObject, "Yes", "YES", box, "OnYes");
		box.noButton = CommonParts.Button(boxObject, "No", "NO", box, "OnNo");
		// Its full-screen background takes every touch outside the box.
		CommonParts.Child(boxObject, "Background").AddComponent<BoxCollider>().size = new Vector3(Screen.width, Screen.height);
		boxObject.SetActive(false);

		new GameObject("NorridorApi").AddComponent<NorridorApi>();
		new GameObject("NorridorAssetBundleLoader").AddComponent<NorridorAssetBundleLoader>();

		// These keep themselves across scene loads (DontDestroyOnLoad), so they are made once.
		if (Object.FindObjectOfType(typeof(NorridorInAppPurchase)) == null)
		{
			// Its InAppPurchaseManager comes with it (RequireComponent).
			new GameObject("NorridorInAppPurchase").AddComponent<NorridorInAppPurchase>();
		}
		if (Object.FindObjectOfType(typeof(StaminaManager)) == null)
		{
			new GameObject("StaminaManager").AddComponent<StaminaManager>();
		}
		if (Object.FindObjectOfType(typeof(EeafManager)) == null)
		{
			new GameObject("EeafManager").AddComponent<EeafManager>();
		}
	}

	/// <summary>
	/// The hidden shop popup "ShopPopup" under parent; a completed purchase sends OnBuyItemFinished
	/// to sceneController.
	/// </summary>
	private static GameObject AddShopPopup(GameObject parent, GameObject sceneController)
	{
		GameObject go = CommonParts.Child(parent, "ShopPopup");
		PopupController_shop popup = go.AddComponent<PopupController_shop>();
		popup.title = "SHOP";
		popup.sceenController = sceneController;
		popup.shopItemPrefab = (GameObject)Resources.Load("Prefabs/ShopItemView");
		CommonParts.Label(go, "Label(Title)", string.Empty);
		CommonParts.Label(go, "Label(Message)", string.Empty);
		popup.closeButton = CommonParts.Button(go, "Close", "×", popup, "Close");
		popup.grid = CommonParts.Child(go, "Grid").AddComponent<UIGrid>();
		go.SetActive(false);
		return go;
	}

	private static class CommonParts
	{
		internal static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
			}
			return go;
		}

		internal static UILabel Label(GameObject parent, string name, string text)
		{
			UILabel label = Child(parent, name).AddComponent<UILabel>();
			label.text = text;
			return label;
		}

		// A button object with its caption in a child "Label"; a click calls target's method.
		internal static GameObject Button(GameObject parent, string name, string caption, MonoBehaviour target, string method)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
			Label(go, "Label", caption);
			return go;
		}
	}
}
