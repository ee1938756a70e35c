/*
 * Toggles a named overlay under a named parent object on click and disables its own button while
 * the overlay is shown. Update re-enables the button as soon as the overlay is inactive, whatever
 * hid it.
 */
using UnityEngine;

public class ChangeOverlay : MonoBehaviour
{
	public string overlayObjName;

	public string highOrderObjName;

	private GameObject overlayObj;

	// Use this for initialization
	void Start ()
	{
		GameObject  highOrderObj = GameObject.Find( highOrderObjName);
		// Both objects must exist when Start runs; otherwise these lookups throw.
		this.overlayObj = highOrderObj.transform.FindChild( overlayObjName ).gameObject;
	}

	// Update is called once per frame
	void Update ()
	{
		UIButton button = this.transform.GetComponent<UIButton>();
		if (!button.isEnabled )
		{
			if( this.overlayObj.activeSelf == false )
			{
				button = this.transform.GetComponent<UIButton>();
				button.isEnabled = true;
			}
		}
	}

	//virtual
	public virtual void OnClick(){

		bool isActive = this.overlayObj.activeSelf;
		this.overlayObj.SetActive( !isActive );
		
		UIButton button = this.transform.GetComponent<UIButton>();
		// isActive holds the state before the toggle, so opening the overlay disables the button
		// and closing it enables the button.
		button.isEnabled = isActive;

	}
}
