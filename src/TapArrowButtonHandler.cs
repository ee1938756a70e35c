/*
 * Handles a character-select arrow button: a click calls NextPage or PreviousPage on the
 * CharacterSelectPageScrollView found on scrollView in Start. The scroll view calls isShowArrow by
 * message to enable or disable this button.
 */
using UnityEngine;
using App.Controller;

public class TapArrowButtonHandler : MonoBehaviour
{
	public GameObject scrollView;
	public bool isNextButton;
	public CharacterSelectController controller;
	
	CharacterSelectPageScrollView pageScrollView;

	void Start() {
		if (pageScrollView == null) {
			pageScrollView = scrollView.GetComponent<CharacterSelectPageScrollView>();
		}
	}


	private void OnClick()
	{
		//次ボタン
		if(isNextButton){
			pageScrollView.NextPage();
		}
		//前ボタン
		else{
			pageScrollView.PreviousPage();
		}
	}

	void Update() {
	}

	/// <summary>
	/// The name must match the "isShowArrow" string that CharacterSelectPageScrollView sends, or
	/// the message finds no receiver.
	/// </summary>
	public void isShowArrow(bool isShow) {
		UIButton button = GetComponent<UIButton>();
		button.isEnabled = isShow;
	}
}
