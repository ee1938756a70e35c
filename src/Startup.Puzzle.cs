/*
 * Builds the puzzle scene in code under one "UI Root": a GameController, a GamePlay with its four
 * labels and board, quit and debug buttons wired to the controller, and a continue box with
 * buttons, sounds and a shop popup.
 */
using UnityEngine;
using App.Controller;
using App.Widget;

/// <summary>
/// The PazzleMain scene: the GameController, the puzzle with its board, the continue box and the
/// quit and debug buttons.
/// </summary>
public static partial class Startup
{
	private static void SetupPazzleMain()
	{
		AddCommon();

		GameObject root = new GameObject("UI Root");
		GameController controller = CommonParts.Child(root, "GameController").AddComponent<GameController>();

		GameObject playObject = CommonParts.Child(root, "GamePlay");
		GamePlay play = playObject.AddComponent<GamePlay>();
		// The link is set both ways: GamePlay gets the controller here and the controller gets
		// GamePlay below.
		play.gameController = controller;
		play.goalLabel = CommonParts.Label(playObject, "Goal", string.Empty);
		play.scoreLabel = CommonParts.Label(playObject, "Score", string.Empty);
		play.limitLabel = CommonParts.Label(playObject, "Limit", string.Empty);
		play.progressLabel = CommonParts.Label(playObject, "Progress", string.Empty);
		play.board = CommonParts.Child(playObject, "Board").transform;
		controller.gamePlay = play;

		CommonParts.Button(root, "QuitButton", "やめる", controller, "OnQuit");
		CommonParts.Button(root, "DebugButton", "DEBUG", controller, "DebugButtonHandler");

		GameObject boxObject = CommonParts.Child(root, "ContinueBox");
		ContinueBox box = boxObject.AddComponent<ContinueBox>();
		CommonParts.Label(boxObject, "Message", "コンティニューしますか？");
		box.miracleFruitsLabel = CommonParts.Label(boxObject, "MiracleFruits", "000");
		CommonParts.Button(boxObject, "Continue", "コンティニュー", box, "UseMiracleFruits");
		CommonParts.Button(boxObject, "Shop", "+", box, "ShowShop");
		CommonParts.Button(boxObject, "Retire", "リタイア", box, "Retire");
		box.continueAudioSource = boxObject.AddComponent<AudioSource>();
		box.soundOnShow = new AudioClip { name = "continue_show" };
		box.soundOnContinue = new AudioClip { name = "continue" };
		box.shop = AddShopPopup(root, boxObject).GetComponent<PopupController_shop>();
		// Hidden only after all its children, sounds and the shop popup are attached; the
		// controller still receives it below.
		boxObject.SetActive(false);
		controller.continueBox = box;
	}
}
