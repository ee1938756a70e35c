/*
 * After the base toggle, maps the popup kind set in the inspector to the matching item kind and
 * sends SetUpDisp with it to the popup object.
 */
using UnityEngine;
using App.Model;

public class ChangeOverlay_shop : ChangeOverlay {
	public enum kPopupItemKind {
		Cherry = 0,
		MiracleFruit,
		StarFruit,
	}

	public GameObject popupObject;
	public kPopupItemKind popupItemKind;
	
	// Override the virtual method
	public override void OnClick ()
	{
		base.OnClick();

		// Cherry is used for any kind not matched below.
		kItemKind itemKind = kItemKind.Cherry;
		if (popupItemKind == kPopupItemKind.MiracleFruit) {
			itemKind = kItemKind.MiracleFruit;
		} else if (popupItemKind == kPopupItemKind.StarFruit) {
			itemKind = kItemKind.StarFruit;
		}

		popupObject.SendMessage("SetUpDisp", itemKind);
	}
}
