/*
 * When a press is released, fills the popup with the controller's current character name,
 * description and image, then shows the popup.
 */
using UnityEngine;
using App.Controller;

public class ChangeOverlay_chracter : MonoBehaviour
{
	public CharacterSelectController controller;
	
	public GameObject popupObject;

	public UILabel nameLabel;

	public UILabel descriptionLabel;

	public App.Widget.ChracterItemViewInPopup itemViewPopup;

	private void OnPress(bool isDown)
	{
		if ( !isDown ) {
			
			App.Model.Character chracter = controller.GetChracter();
			
			this.nameLabel.text = chracter.character_name;
			// Turns literal backslash-n pairs in the description into real line breaks.
			this.descriptionLabel.text = chracter.description.Replace("\\n", "\n");
			this.itemViewPopup.LoadImage( chracter );
						
			popupObject.SetActive(true);
		}
	}
}
