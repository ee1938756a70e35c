/*
 * Fills a popup's title, message and button labels from inspector fields when it starts, showing
 * either a single center button or the left and right pair. The button handler methods do nothing
 * beyond a log line in the close handler.
 */
using UnityEngine;

public class PopupController<T> : App.Controller.AppController<T> where T : UnityEngine.MonoBehaviour {

	public bool isCloseButtonHidden;
	public string title = string.Empty;
	public string message = string.Empty;
	public string rightButtonTitle = "YES";
	public string leftButtonTitle = "NO";
	public string centerButtonTitle = string.Empty;
	public GameObject rightButton;
	public GameObject leftButton;
	public GameObject centerButton;
	public GameObject closeButton;
	public GameObject sceenController;



	// Use this for initialization
	public virtual void Start () {
		// Expects child objects named exactly "Label(Title)" and "Label(Message)", each carrying a
		// UILabel.
		transform.Find ("Label(Title)").GetComponent<UILabel> ().text = title;
		transform.Find ("Label(Message)").GetComponent<UILabel> ().text = message;
		closeButton.SetActive(!isCloseButtonHidden);
		// A non-empty center title switches to single-button mode; with the default empty string,
		// the right and left buttons keep their labels, "YES" and "NO" unless changed.
		if (centerButtonTitle.Length > 0) {
			rightButton.SetActive(false);
			leftButton.SetActive(false);
			centerButton.SetActive(true);
			centerButton.transform.Find ("Label").GetComponent<UILabel> ().text = centerButtonTitle;
		} else {
			// Each label is set only when that button is assigned.
			if(rightButton != null)	 rightButton.transform.Find ("Label").GetComponent<UILabel> ().text = rightButtonTitle;
			if(leftButton != null)   leftButton.transform.Find ("Label").GetComponent<UILabel> ().text = leftButtonTitle;

		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void RightButtonHandler(){

	}
	public void LeftButtonHandler(){
		
	}
	public void CenterButtonHandler(){
		
	}
	public void CloseButtonHandler(){
		Debug.Log("CloseButtonHandler");

	}
}
