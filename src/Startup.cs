/*
 * Puts every prefab factory and every scene setup into the lookup tables that Resources.Load and
 * Scenes use. Register adds the shared prefabs, then the list-item prefabs, and then maps each
 * scene name to its setup delegate. The factories and setups build their objects in code from
 * CommonParts and SceneParts. Each part is a new GameObject, made a child of the given parent when
 * one is passed.
 */
using UnityEngine;
using App.Widget;

/// <summary>
/// The project's start: registers every scene in build order (News first, as
/// BaseConfig.StartSceneName says) and the prefabs the code instantiates. There are no scene
/// files here, so each scene's setup builds what its scripts look up.
/// </summary>
public static partial class Startup
{
	public static void Register()
	{
		// Both prefab batches are added ahead of any scene entry.
		RegisterCommonPrefabs();
		RegisterScenePrefabs();

		Scenes.Register(BaseConfig.StartSceneName, SetupNews);
		Scenes.Register("Introduction", SetupIntroduction);
		Scenes.Register("Agreement", SetupAgreement);
		Scenes.Register(BaseConfig.RegistrationSceneName, SetupRegistration);
		Scenes.Register("Top", SetupTop);
		Scenes.Register("CharacterSelect", SetupCharacterSelect);
		Scenes.Register("ItemStageSelect", SetupItemStageSelect);
		Scenes.Register("PazzleMain", SetupPazzleMain);
		Scenes.Register("GameResult", SetupGameResult);
		Scenes.Register("MessageDetail", SetupMessageDetail);
		Scenes.Register("WebView", SetupWebView);
		Scenes.Register("MyGallery", SetupMyGallery);
		// These two setups each build one object that carries the named component.
		Scenes.Register("ZDBExample", () => new GameObject("ZDBExample").AddComponent<ZDBExample>());
		Scenes.Register("MaxRecordTest", () => new GameObject("MaxRecordTest").AddComponent<MaxRecordTest>());
	}

	/// <summary>
	/// The list items the list views instantiate, and the character thumbnail.
	/// </summary>
	private static void RegisterScenePrefabs()
	{
		Resources.RegisterPrefab("Prefabs/CharacterThumbnail", () =>
		{
			GameObject go = new GameObject("CharacterThumbnail");
			ChracterListItemView view = go.AddComponent<ChracterListItemView>();
			view.image = SceneParts.Texture(go, "Image");
			// The image child starts inactive, and its UITexture has no mainTexture yet.
			view.image.gameObject.SetActive(false);
			return go;
		});
		Resources.RegisterPrefab("Prefabs/GameTitle", () =>
		{
			GameObject go = new GameObject("GameTitle");
			// The root holds the frame sprite and a UIButton whose onClick list is left empty
			// here; the picture lives in the "Image" child.
			go.AddComponent<UISprite>().spriteName = "title_frame";
			go.AddComponent<UIButton>();
			go.AddComponent<GameTitleListItemView>().image = SceneParts.Texture(go, "Image");
			return go;
		});
		Resources.RegisterPrefab("Prefabs/GenreItem", () =>
		{
			// A null parent makes a root object, because Child skips parenting. A null caption
			// adds no "Label" child, so "Title" is the only text.
			GenreListItemView view = SceneParts.Button<GenreListItemView>(null, "GenreItem", null);
			view.title = CommonParts.Label(view.gameObject, "Title", string.Empty);
			return view.gameObject;
		});
		Resources.RegisterPrefab("Prefabs/MessageItem", () =>
		{
			MessageListItemView view = SceneParts.Button<MessageListItemView>(null, "MessageItem", null);
			GameObject go = view.gameObject;
			view.messageIcon = SceneParts.Sprite(go, "Icon", "message_new");
			view.titleLabel = CommonParts.Label(go, "Title", string.Empty);
			view.bodyLabel = CommonParts.Label(go, "Body", string.Empty);
			view.dateLabel = CommonParts.Label(go, "Date", string.Empty);
			return go;
		});
		Resources.RegisterPrefab("Prefabs/StageItem", () =>
		{
			StageListItemView view = SceneParts.Button<StageListItemView>(null, "StageItem", null);
			GameObject go = view.gameObject;
			view.stageNumBg = SceneParts.Sprite(go, "NumberBg", "numberBg_normal");
			// The number and status labels sit under their backgrounds. Because IsHidden walks up
			// the parents, setting a background's alpha to 0 also hides its labels.
			view.stageNumberLabel = CommonParts.Label(view.stageNumBg.gameObject, "Number", string.Empty);
			view.statusBg = SceneParts.Sprite(go, "StatusBg", "titleBg_normal");
			view.statusLabel_en = CommonParts.Label(view.statusBg.gameObject, "Status_en", string.Empty);
			view.statusLabel_ja = CommonParts.Label(view.statusBg.gameObject, "Status_ja", string.Empty);
			view.textureImage = SceneParts.Texture(go, "Image");
			// Both overlays are children of the texture. The lock overlay starts visible and the
			// disabled overlay starts inactive.
			SceneParts.Sprite(view.textureImage.gameObject, "overlay_lock", "overlay_lock");
			SceneParts.Sprite(view.textureImage.gameObject, "overlay_desable", "overlay_desable").gameObject.SetActive(false);
			return go;
		});
	}

	/// <summary>
	/// Small builders for the scene setups (labels and method-calling buttons come from CommonParts).
	/// </summary>
	private static class SceneParts
	{
		internal static UISprite Sprite(GameObject parent, string name, string spriteName)
		{
			UISprite sprite = CommonParts.Child(parent, name).AddComponent<UISprite>();
			sprite.spriteName = spriteName;
			return sprite;
		}

		internal static UITexture Texture(GameObject parent, string name)
		{
			return CommonParts.Child(parent, name).AddComponent<UITexture>();
		}

		// A button whose click the added T handles, with its caption in a child "Label" (none for null).
		internal static T Button<T>(GameObject parent, string name, string caption) where T : Component
		{
			GameObject go = CommonParts.Child(parent, name);
			go.AddComponent<UIButton>();
			T handler = go.AddComponent<T>();
			// A caption of null skips the label; an empty string still adds a "Label" child with
			// no text.
			if (caption != null)
			{
				CommonParts.Label(go, "Label", caption);
			}
			return handler;
		}

		internal static GameObject At(GameObject go, float x, float y)
		{
			// Z is reset to 0, so any earlier depth is lost. For example, At(go, 100f, -50f)
			// places go at (100, -50, 0) and returns go for chaining.
			go.transform.localPosition = new Vector3(x, y, 0f);
			return go;
		}

		// The bar SceneController.SetNavigationTitle(_ja) fills, with an optional back button.
		internal static GameObject NavigationBar(GameObject parent, string title, MonoBehaviour back)
		{
			GameObject bar = CommonParts.Child(parent, "NavigationBar");
			// The "_jp" title label starts empty, while the other label gets the given title.
			CommonParts.Label(bar, "Label(title)_jp", string.Empty);
			CommonParts.Label(bar, "Label(title)", title);
			if (back != null)
			{
				// A click calls BackButtonHandler on back. EventDelegate also finds a private or
				// inherited method of that name; if it finds none, it only logs a warning.
				CommonParts.Button(bar, "BackButton", "戻る", back, "BackButtonHandler");
			}
			return bar;
		}
	}
}
